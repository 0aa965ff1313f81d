/*
 * Stand-in of the Unity engine, not Unity itself: the object model that the project's scripts use.
 * GameObjects form a tree through their Transforms and hold components; a destroyed object
 * compares equal to null. MonoBehaviours get Awake/OnEnable when they first become active,
 * OnDisable/OnDestroy, and Start/Update and their coroutines from the frame loop in Host.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		internal bool m_destroyed;
		public virtual string name { get; set; }

		public static implicit operator bool(Object o) { return !ReferenceEquals(o, null) && !o.m_destroyed; }
		public static bool operator ==(Object a, Object b)
		{
			bool an = !a, bn = !b;
			return an || bn ? an && bn : ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public override bool Equals(object o) { return ReferenceEquals(this, o) || (o == null && m_destroyed); }
		public override int GetHashCode() { return base.GetHashCode(); }

		/// <summary>
		/// This stub destroys the object at once, inside the call. Unity defers the destruction
		/// until after the current frame's update loop.
		/// </summary>
		public static void Destroy(Object o)
		{
			if (o is GameObject)
				((GameObject)o).destroy();
			else if (o is Component && o)
				((Component)o).gameObject.removeComponent((Component)o);
			else if (o is Texture)
				o.m_destroyed = true;
		}
		public static Object Instantiate(Object original)
		{
			// Any Object other than a GameObject fails this cast here, whereas Unity clones any
			// Object. Field values changed on the prefab after loading are also lost, because only
			// its name=value settings are applied again.
			GameObject go = ((GameObject)original).copy();
			go.name = original.name + "(Clone)";
			go.awake();
			return go;
		}
	}

	public sealed class GameObject : Object
	{
		internal List<Component> m_components = new List<Component>();
		internal List<KeyValuePair<string, string>> m_props = new List<KeyValuePair<string, string>>();
		/// <summary>A prefab asset: it is outside the scene, and its scripts never run.</summary>
		internal bool m_asset;
		bool m_active = true;
		public Transform transform { get; private set; }

		public GameObject(string name) : this(name, false) { }
		internal GameObject(string name, bool asset)
		{
			this.name = name;
			m_asset = asset;
			transform = new Transform();
			transform.m_go = this;
			m_components.Add(transform);
			if (!asset)
				Host.s_objects.Add(this);
		}

		public bool activeSelf { get { return m_active; } }
		public bool activeInHierarchy
		{
			get { return !m_destroyed && !m_asset && m_active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
		}
		public void SetActive(bool value)
		{
			if (m_active != value)
				changeActivation(this, () => m_active = value);
		}

		/// <summary>
		/// Runs change, then wakes, enables or disables every script below root whose active state
		/// it changed; a script that goes inactive loses its coroutines, as in Unity.
		/// </summary>
		internal static void changeActivation(GameObject root, Action change)
		{
			List<GameObject> all = new List<GameObject>();
			root.collect(all);
			List<bool> was = all.ConvertAll(g => g.activeInHierarchy);
			change();
			for (int i = 0; i < all.Count; i++)
			{
				if (all[i].activeInHierarchy == was[i])
					continue;
				foreach (MonoBehaviour b in all[i].behaviours())
				{
					if (was[i])
					{
						b.m_coroutines.Clear();
						b.call("OnDisable", null);
					}
					else
						b.activate();
				}
			}
		}

		void collect(List<GameObject> all)
		{
			all.Add(this);
			foreach (Transform c in transform.m_children)
				c.gameObject.collect(all);
		}
		internal List<MonoBehaviour> behaviours()
		{
			return m_components.FindAll(c => c is MonoBehaviour).ConvertAll(c => (MonoBehaviour)c);
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		public Component AddComponent(Type type)
		{
			foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
				if (GetComponent(r.type) == null)
					AddComponent(r.type);
			Component c = (Component)Activator.CreateInstance(type, true);
			c.m_go = this;
			m_components.Add(c);
			if (c is MonoBehaviour && activeInHierarchy)
				((MonoBehaviour)c).activate();
			return c;
		}

		public Component GetComponent(Type type) { return m_components.Find(c => type.IsInstanceOfType(c)); }
		public T GetComponent<T>() where T : class { return GetComponent(typeof(T)) as T; }
		public T GetComponentInParent<T>() where T : class
		{
			for (Transform t = transform; t != null; t = t.parent)
			{
				T c = t.gameObject.GetComponent<T>();
				if (c != null)
					return c;
			}
			return null;
		}
		public T GetComponentInChildren<T>(bool includeInactive = false) where T : class
		{
			T[] all = GetComponentsInChildren<T>(includeInactive);
			return all.Length > 0 ? all[0] : null;
		}
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) where T : class
		{
			List<T> found = new List<T>();
			List<GameObject> all = new List<GameObject>();
			collect(all);
			foreach (GameObject g in all)
				if (includeInactive || g.activeInHierarchy || g.m_asset)
					foreach (Component c in g.m_components)
						if (c is T)
							found.Add(c as T);
			return found.ToArray();
		}

		/// <summary>Calls the named method on every script of this object that has it.</summary>
		public void SendMessage(string method, object value = null)
		{
			// A message that no component handles does nothing here, unlike Unity, whose default
			// SendMessage option logs an error when there is no receiver.
			foreach (Component c in m_components.ToArray())
				c.call(method, value);
		}
		public void SendMessageUpwards(string method, object value = null)
		{
			for (Transform t = transform; t != null; t = t.parent)
				t.gameObject.SendMessage(method, value);
		}

		internal void removeComponent(Component c)
		{
			if (c is MonoBehaviour && !m_asset)
				((MonoBehaviour)c).kill(activeInHierarchy);
			c.m_destroyed = true;
			m_components.Remove(c);
		}
		internal void destroy()
		{
			if (m_destroyed)
				return;
			bool active = activeInHierarchy;
			foreach (Transform c in transform.m_children.ToArray())
				c.gameObject.destroy();
			foreach (MonoBehaviour b in behaviours())
				b.kill(active);
			foreach (Component c in m_components)
				c.m_destroyed = true;
			transform.parent = null;
			m_destroyed = true;
			Host.s_objects.Remove(this);
		}

		/// <summary>
		/// Builds a scene copy of a prefab asset: the same tree, components of the same types and
		/// the asset's settings, with no script woken yet.
		/// </summary>
		internal GameObject copy()
		{
			GameObject go = new GameObject(name);
			go.m_active = m_active;
			foreach (Component c in m_components)
				if (!(c is Transform))
				{
					Component n = (Component)Activator.CreateInstance(c.GetType(), true);
					n.m_go = go;
					go.m_components.Add(n);
				}
			go.apply(m_props);
			foreach (Transform c in transform.m_children)
				c.gameObject.copy().transform.attach(go.transform);
			return go;
		}
		internal void awake()
		{
			List<GameObject> all = new List<GameObject>();
			collect(all);
			foreach (GameObject g in all)
				if (g.activeInHierarchy)
					foreach (MonoBehaviour b in g.behaviours())
						b.activate();
		}

		/// <summary>Sets each named value on the first component with a public field or property of that name.</summary>
		internal void apply(List<KeyValuePair<string, string>> props)
		{
			m_props = props;
			foreach (KeyValuePair<string, string> p in props)
			{
				if (p.Key == "active")
				{
					m_active = bool.Parse(p.Value);
					continue;
				}
				foreach (Component c in m_components)
				{
					MemberInfo[] m = c.GetType().GetMember(p.Key, BindingFlags.Public | BindingFlags.Instance);
					if (m.Length == 0)
						continue;
					if (m[0] is FieldInfo)
						((FieldInfo)m[0]).SetValue(c, Convert.ChangeType(p.Value, ((FieldInfo)m[0]).FieldType));
					else
						((PropertyInfo)m[0]).SetValue(c, Convert.ChangeType(p.Value, ((PropertyInfo)m[0]).PropertyType));
					break;
				}
			}
		}
	}

	public class Component : Object
	{
		internal GameObject m_go;
		public GameObject gameObject { get { return m_go; } }
		public Transform transform { get { return m_go.transform; } }
		public override string name { get { return m_go.name; } set { m_go.name = value; } }

		public T GetComponent<T>() where T : class { return m_go.GetComponent<T>(); }
		public T GetComponentInParent<T>() where T : class { return m_go.GetComponentInParent<T>(); }
		public T GetComponentInChildren<T>(bool includeInactive = false) where T : class { return m_go.GetComponentInChildren<T>(includeInactive); }
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) where T : class { return m_go.GetComponentsInChildren<T>(includeInactive); }

		static Dictionary<string, MethodInfo> s_methods = new Dictionary<string, MethodInfo>();
		/// <summary>The most derived instance method of that name, public or not, as Unity finds its messages.</summary>
		internal MethodInfo method(string name)
		{
			string key = GetType().FullName + ":" + name;
			MethodInfo m;
			if (!s_methods.TryGetValue(key, out m))
			{
				for (Type t = GetType(); m == null && t != typeof(Component); t = t.BaseType)
					m = t.GetMethod(name, BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
				s_methods[key] = m;
			}
			return m;
		}
		internal object call(string name, object value)
		{
			MethodInfo m = method(name);
			if (m == null)
				return null;
			object[] args = m.GetParameters().Length == 0 ? null : new object[] { value };
			// Exceptions from message methods such as Update reach the caller here and stop the
			// frame loop. Unity logs them and goes on.
			return m.Invoke(this, BindingFlags.DoNotWrapExceptions, null, args, null);
		}
	}

	public sealed class Transform : Component
	{
		internal Transform m_parent;
		internal List<Transform> m_children = new List<Transform>();
		public Vector3 localPosition { get; set; }
		public Vector3 localScale { get; set; } = new Vector3(1, 1, 1);

		public Transform parent
		{
			get { return m_parent; }
			// Reparenting here leaves localPosition unchanged. Unity's parent setter keeps the
			// world position instead.
			set { GameObject.changeActivation(gameObject, () => attach(value)); }
		}
		internal void attach(Transform p)
		{
			if (m_parent != null)
				m_parent.m_children.Remove(this);
			m_parent = p;
			if (p != null)
				p.m_children.Add(this);
		}
		public int childCount { get { return m_children.Count; } }
		public Transform GetChild(int i) { return m_children[i]; }
		/// <summary>
		/// Only direct children are matched by their whole name here. Unity's Find reads a name
		/// with slashes as a path.
		/// </summary>
		public Transform FindChild(string n) { return m_children.Find(c => c.name == n); }
		public bool IsChildOf(Transform p)
		{
			for (Transform t = this; t != null; t = t.m_parent)
				if (t == p)
					return true;
			return false;
		}
	}

	public class Behaviour : Component
	{
		/// <summary>
		/// Setting enabled here never calls OnEnable or OnDisable, as Unity does.
		/// </summary>
		public bool enabled { get; set; } = true;
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool m_awake, m_start;
		internal List<KeyValuePair<string, IEnumerator>> m_coroutines = new List<KeyValuePair<string, IEnumerator>>();

		internal void activate()
		{
			if (!m_awake)
			{
				m_awake = true;
				Host.s_behaviours.Add(this);
				call("Awake", null);
			}
			if (enabled && gameObject.activeInHierarchy)
				call("OnEnable", null);
		}
		internal void kill(bool active)
		{
			if (active)
				call("OnDisable", null);
			m_coroutines.Clear();
			if (m_awake)
				call("OnDestroy", null);
			Host.s_behaviours.Remove(this);
		}

		/// <summary>Runs the coroutine up to its first yield now, and one step a frame after that.</summary>
		public void StartCoroutine(IEnumerator routine) { startCoroutine(null, routine); }
		public void StartCoroutine(string methodName, object value = null)
		{
			startCoroutine(methodName, (IEnumerator)call(methodName, value));
		}
		void startCoroutine(string name, IEnumerator routine)
		{
			if (!gameObject.activeInHierarchy)
			{
				Debug.Log("Coroutine couldn't be started because " + name + " is inactive");
				return;
			}
			KeyValuePair<string, IEnumerator> c = new KeyValuePair<string, IEnumerator>(name, routine);
			m_coroutines.Add(c);
			if (!routine.MoveNext())
				m_coroutines.Remove(c);
		}
		public void StopCoroutine(string methodName) { m_coroutines.RemoveAll(c => c.Key == methodName); }
		public void StopCoroutine(IEnumerator routine) { m_coroutines.RemoveAll(c => c.Value == routine); }

		internal void stepCoroutines()
		{
			foreach (KeyValuePair<string, IEnumerator> c in m_coroutines.ToArray())
				if (m_coroutines.Contains(c) && !c.Value.MoveNext())
					m_coroutines.Remove(c);
		}
	}

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public class RequireComponent : Attribute
	{
		public Type type;
		public RequireComponent(Type type) { this.type = type; }
	}
}
