// Stand-in for the BepInEx loader (BepInEx, .Configuration, .Logging, .Bootstrap): plain, with a
// working config file and a log that prints to the console. The host does the loading itself.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using BepInEx.Configuration;
using BepInEx.Logging;
using UnityEngine;

namespace BepInEx
{
	[AttributeUsage(AttributeTargets.Class)]
	public class BepInPlugin : Attribute
	{
		/// <summary>
		/// The version argument is dropped and there is no Version property here, unlike BepInEx,
		/// which keeps the version on the attribute.
		/// </summary>
		public BepInPlugin(string GUID, string Name, string Version)
		{
			this.GUID = GUID;
			this.Name = Name;
		}

		public string GUID { get; }
		public string Name { get; }
	}

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public class BepInDependency : Attribute
	{
		/// <summary>
		/// Both arguments are dropped in this stub, unlike BepInEx, whose attribute keeps the
		/// dependency's GUID and flags.
		/// </summary>
		public BepInDependency(string DependencyGUID, DependencyFlags Flags = DependencyFlags.HardDependency)
		{
		}

		public enum DependencyFlags
		{
			HardDependency = 1,
			SoftDependency = 2
		}
	}

	public class PluginInfo
	{
	}

	public class BaseUnityPlugin : MonoBehaviour
	{
		protected BaseUnityPlugin()
		{
			var plugin = GetType().GetCustomAttribute<BepInPlugin>();
			Logger = new ManualLogSource(plugin.Name);
			Config = new ConfigFile(Path.Combine("BepInEx", "config", plugin.GUID + ".cfg"));
		}

		protected ManualLogSource Logger { get; }
		public ConfigFile Config { get; }
	}
}

namespace BepInEx.Bootstrap
{
	public static class Chainloader
	{
		// The loaded plug-ins by GUID, filled by the host.
		public static readonly Dictionary<string, PluginInfo> PluginInfos = new Dictionary<string, PluginInfo>();
	}
}

namespace BepInEx.Configuration
{
	public class ConfigFile
	{
		private readonly string _path;

		public ConfigFile(string path) => _path = path;

		// Reads `key = value` under [section]; where the file lacks it, the default is written there
		// with its description, for the user to edit before the next start.
		public ConfigEntry<T> Bind<T>(string section, string key, T defaultValue, string description)
		{
			var lines = new List<string>(File.Exists(_path) ? File.ReadAllLines(_path) : Array.Empty<string>());
			var start = lines.IndexOf($"[{section}]");
			if (start < 0)
			{
				lines.AddRange(new[] { "", $"[{section}]" });
				start = lines.Count - 1;
			}

			var end = lines.FindIndex(start + 1, line => line.StartsWith("["));
			end = end < 0 ? lines.Count : end;
			for (var i = start + 1; i < end; i++)
			{
				var pair = lines[i].Split('=', 2);
				if (pair.Length == 2 && pair[0].Trim() == key)
				{
					return new ConfigEntry<T>((T)Convert.ChangeType(pair[1].Trim(), typeof(T), CultureInfo.InvariantCulture));
				}
			}

			lines.InsertRange(end, new[] { $"## {description}", $"{key} = {defaultValue}", "" });
			Directory.CreateDirectory(Path.GetDirectoryName(_path));
			File.WriteAllLines(_path, lines);
			return new ConfigEntry<T>(defaultValue);
		}
	}

	public class ConfigEntry<T>
	{
		internal ConfigEntry(T value) => Value = value;

		/// <summary>
		/// Value is read-only in this stub, unlike BepInEx, where a config entry's value can also
		/// be set at run time.
		/// </summary>
		public T Value { get; }
	}
}

namespace BepInEx.Logging
{
	public class ManualLogSource
	{
		private readonly string _sourceName;

		public ManualLogSource(string sourceName) => _sourceName = sourceName;

		public void LogDebug(object data) => Log("Debug", data);

		public void LogError(object data) => Log("Error", data);

		public void LogFatal(object data) => Log("Fatal", data);

		public void LogInfo(object data) => Log("Info", data);

		public void LogMessage(object data) => Log("Message", data);

		public void LogWarning(object data) => Log("Warning", data);

		private void Log(string level, object data) => Console.WriteLine($"[{level}:{_sourceName}] {data}");
	}
}
