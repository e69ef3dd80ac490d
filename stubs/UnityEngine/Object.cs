// Stand-in for the Unity engine's object model (UnityEngine.Object, GameObject, Component, Behaviour,
// MonoBehaviour): the members this game calls. The frame loop that drives them is in Player.cs.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public enum HideFlags { None }

	[AttributeUsage(AttributeTargets.Field)] public class SerializeField : Attribute { }
	public class ExecuteInEditMode : Attribute { }
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public class RequireComponent : Attribute
	{
		public Type type;
		public RequireComponent(Type type) { this.type = type; }
	}

	public class Object
	{
		internal bool destroyed;
		public HideFlags hideFlags;
		public virtual string name { get; set; }

		// as in Unity, a destroyed object counts as null
		public static implicit operator bool(Object o) { return !(o is null) && !o.destroyed; }
		public static bool operator ==(Object a, Object b) { return a ? (object)a == (object)b : !b; }
		public static bool operator !=(Object a, Object b) { return !(a == b); }

		// copies a whole tree with its components; the copy is live and awake
		public static T Instantiate<T>(T original) where T : Object
		{
			// Only a GameObject can be copied here: a Component fails the cast, where Unity copies
			// its GameObject and returns the copy's matching component.
			GameObject go = ((GameObject)(Object)original).Clone(null);
			go.name += "(Clone)";
			go.Activate();
			return (T)(Object)go;
		}

		public static void Destroy(Object obj) { if (obj) Player.toDestroy.Add(obj); }

		public static void DestroyImmediate(Object obj)
		{
			if (obj is GameObject go)
				go.Kill();
			else if (obj is Component c && c)
			{
				c.gameObject.components.Remove(c);
				c.Kill();
			}
		}

		public static void DontDestroyOnLoad(Object target) { (target as GameObject ?? ((Component)target).gameObject).keep = true; }

		public static Object[] FindObjectsOfType(Type type)
		{
			// Only components are searched, so asking for GameObject gives an empty array here,
			// unlike Unity.
			var found = Player.live.Where(g => g.activeInHierarchy).SelectMany(g => g.components).Where(type.IsInstanceOfType).ToArray();
			var result = Array.CreateInstance(type, found.Length);
			Array.Copy(found, result, found.Length);
			return (Object[])result;
		}
	}

	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool live, keep;
		bool active = true;
		public int layer;
		public string tag = "Untagged";
		public Transform transform { get; private set; }

		public GameObject(string name = "New Game Object")
		{
			this.name = name;
			Attach(transform = new Transform());
			// what Resources builds is an asset, outside the scene
			live = !Resources.loading;
			if (live)
				Player.live.Add(this);
		}

		public bool activeSelf { get { return active; } }
		public bool activeInHierarchy { get { return active && (transform.parent is null || transform.parent.gameObject.activeInHierarchy); } }

		public void SetActive(bool value)
		{
			if (active == value)
				return;
			// No OnDisable is sent here, on deactivating, disabling or destroying; Unity sends it
			// in each case.
			active = value;
			if (value && activeInHierarchy)
				Activate();
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

		public Component AddComponent(Type type)
		{
			foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
				if (GetComponent(r.type) is null)
					AddComponent(r.type);
			Component c = (Component)Activator.CreateInstance(type);
			if (c is Transform t)
			{
				// a RectTransform takes the place of the plain Transform (done before the object is placed)
				components.Remove(transform);
				transform = t;
			}
			Attach(c);
			if (live && activeInHierarchy)
				c.Wake();
			return c;
		}

		void Attach(Component c)
		{
			c.gameObject = this;
			components.Add(c);
		}

		public T GetComponent<T>() { return components.OfType<T>().FirstOrDefault(); }
		public Component GetComponent(Type type) { return components.FirstOrDefault(type.IsInstanceOfType); }
		public T[] GetComponents<T>() { return components.OfType<T>().ToArray(); }

		public T[] GetComponentsInChildren<T>(bool includeInactive = false)
		{
			var list = new List<T>();
			if (includeInactive || activeInHierarchy)
			{
				list.AddRange(components.OfType<T>());
				foreach (Transform child in transform.children)
					list.AddRange(child.gameObject.GetComponentsInChildren<T>(includeInactive));
			}
			return list.ToArray();
		}

		// Awake (once) and OnEnable for what has just become active
		internal void Activate()
		{
			if (!live || !active)
				return;
			foreach (Component c in components.ToArray())
				c.Wake();
			foreach (Transform child in transform.children.ToArray())
				child.gameObject.Activate();
		}

		internal GameObject Clone(Transform parent)
		{
			var go = new GameObject(name) { layer = layer, tag = tag, active = active };
			go.components.Clear();
			foreach (Component c in components)
				go.Attach(c.Clone());
			go.transform = go.GetComponent<Transform>();
			go.transform.SetParent(parent);
			foreach (Transform child in transform.children)
				child.gameObject.Clone(go.transform);
			return go;
		}

		internal void Kill()
		{
			if (destroyed)
				return;
			foreach (Transform child in transform.children.ToArray())
				child.gameObject.Kill();
			foreach (Component c in components.ToArray())
				c.Kill();
			destroyed = true;
			transform.SetParent(null);
			Player.live.Remove(this);
		}
	}

	public class Component : Object
	{
		public GameObject gameObject { get; internal set; }
		public Transform transform { get { return gameObject.transform; } }
		public override string name { get { return gameObject.name; } set { gameObject.name = value; } }

		public T GetComponent<T>() { return gameObject.GetComponent<T>(); }
		public T[] GetComponents<T>() { return gameObject.GetComponents<T>(); }
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return gameObject.GetComponentsInChildren<T>(includeInactive); }

		/// <summary>
		/// A shallow copy: fields pointing at objects in the original tree still point there, where
		/// Unity's Instantiate redirects them into the copy.
		/// </summary>
		internal virtual Component Clone() { return (Component)MemberwiseClone(); }
		internal virtual void Wake() { }
		// the engine's own per-frame work (sound, particles)
		internal virtual void EngineUpdate(float deltaTime) { }
		internal virtual void Kill() { destroyed = true; }
	}

	public class Behaviour : Component
	{
		bool _enabled = true;
		public bool enabled
		{
			get { return _enabled; }
			set
			{
				if (_enabled == value)
					return;
				_enabled = value;
				if (value && gameObject.live && gameObject.activeInHierarchy)
					Wake();
			}
		}
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool awoken, started;
		static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();

		// calls a message method (Awake, Start, Update...) of any access, as Unity does
		internal void Send(string message)
		{
			var key = (GetType(), message);
			if (!messages.TryGetValue(key, out MethodInfo method))
			{
				// A message must return void here: an IEnumerator Start, which Unity runs as a
				// coroutine, fails when bound to Action.
				for (Type t = GetType(); method == null && t != typeof(MonoBehaviour); t = t.BaseType)
					method = t.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
				messages[key] = method;
			}
			if (method != null)
				((Action)method.CreateDelegate(typeof(Action), this))();
		}

		internal override void Wake()
		{
			if (!awoken)
			{
				awoken = true;
				Send("Awake");
			}
			if (enabled && gameObject.activeInHierarchy)
				Send("OnEnable");
		}

		internal override Component Clone()
		{
			var copy = (MonoBehaviour)base.Clone();
			copy.awoken = copy.started = false;
			return copy;
		}

		internal override void Kill()
		{
			if (awoken && !destroyed)
				Send("OnDestroy");
			base.Kill();
		}
	}
}
