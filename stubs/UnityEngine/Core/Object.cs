// Stand-in for the Unity engine's object model: Object, GameObject, Component, Behaviour (lifecycle, Instantiate, Destroy, blank filling).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	/// <summary>
	/// Objects, GameObjects and components are kept in lists that the engine owns, and their
	/// lifecycle calls (Wake, Enable, Activate, Destroy) are passed on to the engine instead of
	/// being run inside these classes. An object counts as null once it is destroyed, through the
	/// operator overloads. A GameObject adds a component of the requested type when
	/// GetComponent&lt;T&gt; finds none.
	/// </summary>
	public enum HideFlags { None = 0, HideInHierarchy = 1, HideInInspector = 2, DontSaveInEditor = 4, NotEditable = 8, DontSaveInBuild = 16, DontUnloadUnusedAsset = 32, DontSave = 52, HideAndDontSave = 61 }

	public class Object
	{
		static int nextId;
		int id = ++nextId;
		internal bool destroyed;
		string _name = "";
		public virtual string name { get { return _name; } set { _name = value ?? ""; } }
		public HideFlags hideFlags;

		internal Object ShallowCopy() { Object o = (Object)MemberwiseClone(); o.id = ++nextId; o.destroyed = false; return o; }
		public override int GetHashCode() { return id; }
		public override bool Equals(object o) { return ReferenceEquals(this, o) || (o == null && destroyed); }
		public override string ToString() { return name + " (" + GetType().FullName + ")"; }

		static bool Alive(Object o) { return !ReferenceEquals(o, null) && !o.destroyed; }
		public static implicit operator bool(Object o) { return Alive(o); }
		public static bool operator ==(Object a, Object b)
		{
			if (ReferenceEquals(a, b)) return true;
			if (ReferenceEquals(a, null)) return !Alive(b);
			if (ReferenceEquals(b, null)) return !Alive(a);
			return false;
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }

		public static T Instantiate<T>(T original) where T : Object { return (T)Engine.Clone(original, null, false); }
		public static T Instantiate<T>(T original, Transform parent) where T : Object { return (T)Engine.Clone(original, parent, false); }
		public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object { return (T)Engine.Clone(original, parent, worldPositionStays); }
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
		{
			T c = (T)Engine.Clone(original, null, false, true, position, rotation);
			return c;
		}
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object { return (T)Engine.Clone(original, parent, false, true, position, rotation); }
		public static Object Instantiate(Object original) { return Engine.Clone(original, null, false); }
		public static Object Instantiate(Object original, Transform parent) { return Engine.Clone(original, parent, false); }
		public static Object Instantiate(Object original, Transform parent, bool worldPositionStays) { return Engine.Clone(original, parent, worldPositionStays); }
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) { return Engine.Clone(original, null, false, true, position, rotation); }
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation, Transform parent) { return Engine.Clone(original, parent, false, true, position, rotation); }

		public static void Destroy(Object obj) { Destroy(obj, 0f); }
		public static void Destroy(Object obj, float t)
		{
			if (!Alive(obj)) return;
			Engine.destroyQueue.Add(new KeyValuePair<Object, float>(obj, Time.time + t));
		}
		public static void DestroyImmediate(Object obj) { Engine.DestroyNow(obj); }
		/// <summary>
		/// The allowDestroyingAssets flag is ignored, so anything is destroyed at once, whereas
		/// Unity refuses to destroy assets unless the flag is true.
		/// </summary>
		public static void DestroyImmediate(Object obj, bool allowDestroyingAssets) { Engine.DestroyNow(obj); }
		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject ?? (target as Component)?.gameObject;
			if (go == null) return;
			go.transform.root.gameObject.dontDestroy = true;
		}

		public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }
		public static T[] FindObjectsOfType<T>() where T : Object { return FindObjectsOfType(typeof(T)).Cast<T>().ToArray(); }
		public static Object FindObjectOfType(Type type) { return FindObjectsOfType(type).FirstOrDefault(); }
		public static Object[] FindObjectsOfType(Type type)
		{
			List<Object> res = new List<Object>();
			foreach (GameObject go in Engine.objects.ToArray())
			{
				if (go.destroyed || !go.activeInHierarchy) continue;
				if (type.IsAssignableFrom(typeof(GameObject))) res.Add(go);
				foreach (Component c in go.comps) if (!c.destroyed && type.IsInstanceOfType(c)) res.Add(c);
			}
			return res.ToArray();
		}
	}

	public sealed class GameObject : Object
	{
		internal readonly List<Component> comps = new List<Component>();
		internal RectTransform tr;
		internal bool activeSelfF = true;
		internal bool prefab;
		internal bool dontDestroy;
		internal bool constructing;
		/// <summary>
		/// Any string is accepted as a tag here, whereas Unity throws when the tag has not been
		/// defined in the project.
		/// </summary>
		public string tag = "Untagged";
		public int layer;

		public GameObject() : this("New Game Object") { }
		public GameObject(string name) : this(name, false) { }
		public GameObject(string name, params Type[] components) : this(name, false)
		{
			foreach (Type t in components) AddComponent(t);
		}
		internal GameObject(string name, bool isPrefab)
		{
			this.name = name;
			prefab = isPrefab;
			tr = new RectTransform();
			tr.go = this;
			comps.Add(tr);
			if (!isPrefab) Engine.objects.Add(this);
		}

		public Transform transform { get { return tr; } }
		public GameObject gameObject { get { return this; } }
		public bool activeSelf { get { return activeSelfF; } }
		public bool activeInHierarchy
		{
			get
			{
				if (destroyed || !activeSelfF || constructing) return false;
				Transform p = tr.parentT;
				if (p != null) return p.go.activeInHierarchy;
				return !prefab;
			}
		}
		/// <summary>
		/// This always reports the active scene, whereas Unity gives the scene the object actually
		/// belongs to, such as the separate scene for objects kept with DontDestroyOnLoad.
		/// </summary>
		public Scene scene { get { return SceneManager.GetActiveScene(); } }

		public void SetActive(bool value)
		{
			if (activeSelfF == value) return;
			bool was = activeInHierarchy;
			activeSelfF = value;
			bool now = activeInHierarchy;
			if (!was && now) Engine.Activate(this);
			else if (was && !now) Engine.Deactivate(this);
		}
		public bool CompareTag(string t) { return tag == t; }

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		public Component AddComponent(Type type)
		{
			if (typeof(Transform).IsAssignableFrom(type)) return tr;
			Component c = (Component)Activator.CreateInstance(type, true);
			c.go = this;
			comps.Add(c);
			if (c is MonoBehaviour mb) Engine.behaviours.Add(mb);
			if (c is Animator an) Engine.animators.Add(an);
			foreach (RequireComponent rc in type.GetCustomAttributes(typeof(RequireComponent), true))
				if (rc.m_Type0 != null && !rc.m_Type0.IsAbstract && GetComponentNoAdd(rc.m_Type0) == null) AddComponent(rc.m_Type0);
			if (activeInHierarchy) Engine.Wake(c);
			return c;
		}

		internal Component GetComponentNoAdd(Type type)
		{
			foreach (Component c in comps) if (!c.destroyed && type.IsInstanceOfType(c)) return c;
			return null;
		}
		/// <summary>
		/// When no live component of T is found, this stub adds a new one, unless T is abstract or
		/// an interface or the object is destroyed, whereas Unity returns null. GetComponent(Type)
		/// below does not add one.
		/// </summary>
		public T GetComponent<T>()
		{
			Component c = GetComponentNoAdd(typeof(T));
			if (c == null && typeof(Component).IsAssignableFrom(typeof(T)) && !typeof(T).IsAbstract && !typeof(T).IsInterface && !destroyed)
				c = AddComponent(typeof(T));
			return c == null ? default(T) : (T)(object)c;
		}
		public Component GetComponent(Type type) { return GetComponentNoAdd(type); }
		public T[] GetComponents<T>() { return comps.Where(c => !c.destroyed && c is T).Cast<T>().ToArray(); }
		public Component[] GetComponents(Type type) { return comps.Where(c => !c.destroyed && type.IsInstanceOfType(c)).ToArray(); }
		public T GetComponentInChildren<T>() { return tr.GetComponentInChildren<T>(); }
		public T GetComponentInChildren<T>(bool includeInactive) { return tr.GetComponentInChildren<T>(includeInactive); }
		public T[] GetComponentsInChildren<T>() { return tr.GetComponentsInChildren<T>(); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) { return tr.GetComponentsInChildren<T>(includeInactive); }
		public T GetComponentInParent<T>() { return tr.GetComponentInParent<T>(); }

		public static GameObject Find(string name)
		{
			if (name.Contains("/"))
			{
				string[] parts = name.TrimStart('/').Split(new[] { '/' }, 2);
				foreach (GameObject g in Engine.objects.ToArray())
					if (!g.destroyed && g.tr.parentT == null && g.name == parts[0] && g.activeInHierarchy)
					{
						Transform t = g.tr.FindExisting(parts[1]);
						if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
					}
				return null;
			}
			return Engine.objects.FirstOrDefault(g => !g.destroyed && g.name == name && g.activeInHierarchy);
		}
	}


	public class Component : Object
	{
		internal GameObject go;
		internal bool awoken;
		public GameObject gameObject { get { return go; } }
		public Transform transform { get { return go?.tr; } }
		public override string name { get { return go != null ? go.name : base.name; } set { if (go != null) go.name = value; else base.name = value; } }
		public string tag { get { return go.tag; } set { go.tag = value; } }
		public bool CompareTag(string t) { return go.tag == t; }

		public T GetComponent<T>() { return go.GetComponent<T>(); }
		public Component GetComponent(Type type) { return go.GetComponent(type); }
		public T[] GetComponents<T>() { return go.GetComponents<T>(); }
		public Component[] GetComponents(Type type) { return go.GetComponents(type); }
		public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }
		public T GetComponentInChildren<T>(bool includeInactive)
		{
			T[] all = GetComponentsInChildren<T>(includeInactive);
			return all.Length > 0 ? all[0] : default(T);
		}
		public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			List<T> res = new List<T>();
			Collect(go.tr, includeInactive, res);
			return res.ToArray();
		}
		static void Collect<T>(Transform t, bool includeInactive, List<T> res)
		{
			if (!includeInactive && !t.go.activeInHierarchy && !t.go.prefab) return;
			foreach (Component c in t.go.comps) if (!c.destroyed && c is T x) res.Add(x);
			foreach (Transform ch in t.children.ToArray()) Collect(ch, includeInactive, res);
		}
		public T GetComponentInParent<T>()
		{
			for (Transform t = go.tr; t != null; t = t.parentT)
				foreach (Component c in t.go.comps) if (!c.destroyed && c is T x) return x;
			return default(T);
		}
	}

	public class Behaviour : Component
	{
		bool _enabled = true;
		internal bool enableCalled;
		public bool enabled
		{
			get { return _enabled; }
			set
			{
				if (_enabled == value) return;
				_enabled = value;
				if (go == null || !go.activeInHierarchy || !awoken) return;
				if (value) Engine.Enable(this); else Engine.Disable(this);
			}
		}
		internal void SetEnabledRaw(bool v) { _enabled = v; }
		public bool isActiveAndEnabled { get { return _enabled && go != null && go.activeInHierarchy; } }
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool started;

		public Coroutine StartCoroutine(IEnumerator routine) { return Engine.StartCoroutine(this, routine); }
		public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }
		public Coroutine StartCoroutine(string methodName, object value)
		{
			MethodInfo m = Engine.FindMethod(GetType(), methodName);
			if (m == null) { Debug.LogError("Coroutine '" + methodName + "' couldn't be started!"); return null; }
			object r = m.Invoke(this, m.GetParameters().Length == 0 ? null : new[] { value });
			return r is IEnumerator e ? Engine.StartCoroutine(this, e, methodName) : null;
		}

		public void Invoke(string methodName, float time) { Engine.AddInvoke(this, methodName, time, -1f); }
		public void InvokeRepeating(string methodName, float time, float repeatRate) { Engine.AddInvoke(this, methodName, time, repeatRate); }
		public void CancelInvoke() { Engine.invokes.RemoveAll(i => i.owner == this); }
		public void CancelInvoke(string methodName) { Engine.invokes.RemoveAll(i => i.owner == this && i.method == methodName); }
	}
}
