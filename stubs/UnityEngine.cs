// Stand-in for the Unity engine (UnityEngine, UnityEngine.AddressableAssets): plain objects with the
// members that the plug-in and its host call. There is no scene, renderer or asset bundle behind them.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Object
	{
		public string name;

		public static T Instantiate<T>(T original) where T : Object => (T)original.Clone();

		internal virtual Object Clone() => (Object)MemberwiseClone();
	}

	public class GameObject : Object
	{
		private readonly List<Component> _components = new List<Component>();

		public GameObject(string name) => this.name = name;

		public T AddComponent<T>() where T : Component, new()
		{
			var component = new T { gameObject = this };
			_components.Add(component);
			return component;
		}

		public bool TryGetComponent<T>(out T component)
		{
			component = _components.OfType<T>().FirstOrDefault();
			return component != null;
		}

		public T GetComponentInChildren<T>(bool includeInactive) => _components.OfType<T>().FirstOrDefault();

		// The copy gets copies of the components, so changing it leaves the original as it was.
		internal override Object Clone()
		{
			var copy = new GameObject(name);
			foreach (var component in _components)
			{
				var componentCopy = (Component)component.Clone();
				componentCopy.gameObject = copy;
				copy._components.Add(componentCopy);
			}
			return copy;
		}
	}

	public class Component : Object
	{
		public GameObject gameObject { get; internal set; }

		public bool TryGetComponent<T>(out T component) => gameObject.TryGetComponent(out component);
	}

	public class MonoBehaviour : Component
	{
	}

	public class ScriptableObject : Object
	{
		public static T CreateInstance<T>() where T : ScriptableObject, new() => new T();
	}

	public class Texture : Object
	{
	}

	public class Material : Object
	{
		private readonly Dictionary<string, Texture> _textures;

		public Material() => _textures = new Dictionary<string, Texture>();

		public Material(Material source) => _textures = new Dictionary<string, Texture>(source._textures);

		public void SetTexture(string name, Texture value) => _textures[name] = value;

		public Texture GetTexture(string name) => _textures.GetValueOrDefault(name);
	}

	public class SkinnedMeshRenderer : Component
	{
		public Material[] sharedMaterials;
	}

	public struct Color32
	{
	}
}

namespace UnityEngine.AddressableAssets
{
	public static class Addressables
	{
		// The game's asset under that key, loaded at once.
		public static Handle<T> LoadAssetAsync<T>(string key) where T : Object => new Handle<T>((T)RoR2.BaseGameAssets.All[key]);

		public readonly struct Handle<T>
		{
			private readonly T _asset;

			public Handle(T asset) => _asset = asset;

			public T WaitForCompletion() => _asset;
		}
	}
}
