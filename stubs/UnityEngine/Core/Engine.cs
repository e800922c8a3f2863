// Stand-in for the Unity engine's player loop: one static world of objects, lifecycle messages, coroutines, invokes, destroy queue, scene loads.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	internal interface IPending { Task Task { get; } void Finish(); }

	internal class InvokeEntry { public MonoBehaviour owner; public string method; public float due; public float repeat; }

	internal static class Engine
	{
		internal static List<GameObject> objects = new List<GameObject>();
		internal static List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		internal static List<Animator> animators = new List<Animator>();
		internal static List<KeyValuePair<Object, float>> destroyQueue = new List<KeyValuePair<Object, float>>();
		internal static List<Coroutine> coroutines = new List<Coroutine>();
		internal static List<InvokeEntry> invokes = new List<InvokeEntry>();
		internal static List<IPending> pending = new List<IPending>();
		internal static Dictionary<string, Action> scenes = new Dictionary<string, Action>();
		internal static string activeScene = "";
		internal static string pendingScene;
		internal static AsyncOperation pendingSceneOp;
		static int fillDepth;
		static readonly Dictionary<(Type, string), MethodInfo> methodCache = new Dictionary<(Type, string), MethodInfo>();
		static readonly Assembly engineAsm = typeof(Object).Assembly;

		internal static void Reset()
		{
			foreach (GameObject g in objects)
			{
				if (g.tr.root.go.prefab) continue;
				g.destroyed = true;
				foreach (Component c in g.comps) c.destroyed = true;
			}
			objects.Clear(); behaviours.Clear(); animators.Clear(); destroyQueue.Clear(); coroutines.Clear(); invokes.Clear(); pending.Clear();
			activeScene = ""; pendingScene = null; pendingSceneOp = null; fillDepth = 0;
			Time.ResetClock();
			Resources.ClearCache();
			PlayerPrefs.Unload();
		}

		// ---- messages ----
		internal static MethodInfo FindMethod(Type t, string name)
		{
			if (methodCache.TryGetValue((t, name), out MethodInfo m)) return m;
			for (Type x = t; x != null && x != typeof(MonoBehaviour) && m == null; x = x.BaseType)
			{
				MethodInfo[] ms = x.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					.Where(mi => mi.Name == name && mi.GetParameters().Length <= 1 && !mi.IsGenericMethodDefinition).OrderBy(mi => mi.GetParameters().Length).ToArray();
				if (ms.Length > 0) m = ms[0];
			}
			methodCache[(t, name)] = m;
			return m;
		}

		internal static object Call(MonoBehaviour mb, string name, object arg = null)
		{
			MethodInfo m = FindMethod(mb.GetType(), name);
			if (m == null) return null;
			return Run(mb, m, arg);
		}

		static object Run(MonoBehaviour mb, MethodInfo m, object arg)
		{
			try
			{
				ParameterInfo[] ps = m.GetParameters();
				return m.Invoke(mb, ps.Length == 0 ? null : new[] { Convert(arg, ps[0].ParameterType) });
			}
			catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
			catch (Exception e) { Debug.LogException(e); }
			return null;
		}

		static object Convert(object arg, Type t)
		{
			if (arg == null) return t.IsValueType ? Activator.CreateInstance(t) : null;
			if (t.IsInstanceOfType(arg)) return arg;
			if (t.IsEnum) return Enum.Parse(t, arg.ToString());
			try { return System.Convert.ChangeType(arg, t, System.Globalization.CultureInfo.InvariantCulture); }
			catch { return t.IsValueType ? Activator.CreateInstance(t) : null; }
		}

		internal static bool CallByName(MonoBehaviour mb, string name, object arg)
		{
			MethodInfo m = FindMethod(mb.GetType(), name);
			if (m == null) return false;
			Run(mb, m, arg);
			return true;
		}

		// ---- lifecycle ----
		internal static void Activate(GameObject g)
		{
			if (!g.activeInHierarchy) return;
			foreach (Component c in g.comps.ToArray())
			{
				if (c.destroyed || !g.activeInHierarchy) continue;
				Wake(c);
			}
			foreach (Transform ch in g.tr.children.ToArray())
				if (!ch.go.destroyed && ch.go.activeSelf) Activate(ch.go);
		}

		internal static void Wake(Component c)
		{
			if (!c.awoken)
			{
				c.awoken = true;
				if (!(c is Transform)) FillBlanks(c, c.GetType(), c, c.go, c.GetType().Assembly == engineAsm);
				if (c is MonoBehaviour mb) Call(mb, "Awake");
			}
			if (c is Behaviour b && b.enabled && c.go.activeInHierarchy && !c.destroyed) Enable(b);
		}

		internal static void Enable(Behaviour b)
		{
			if (b.enableCalled) return;
			b.enableCalled = true;
			if (b is Animator an) an.Rebind();
			if (b is MonoBehaviour mb) Call(mb, "OnEnable");
		}

		internal static void Disable(Behaviour b)
		{
			if (!b.enableCalled) return;
			b.enableCalled = false;
			if (b is MonoBehaviour mb) Call(mb, "OnDisable");
		}

		internal static void Deactivate(GameObject g)
		{
			foreach (Component c in g.comps.ToArray())
			{
				if (c is Behaviour b) Disable(b);
				if (c is MonoBehaviour mb) StopCoroutines(mb);
			}
			foreach (Transform ch in g.tr.children.ToArray()) Deactivate(ch.go);
		}

		static void StopCoroutines(MonoBehaviour mb)
		{
			foreach (Coroutine co in coroutines.ToArray()) if (co.owner == mb) co.Stop();
		}

		internal static void DestroyNow(Object obj)
		{
			if (ReferenceEquals(obj, null) || obj.destroyed) return;
			// Destroying a Transform here destroys its whole GameObject, whereas Unity refuses to
			// destroy a Transform component, logs an error and leaves the object in place.
			if (obj is GameObject g)
			{
				if (g.activeInHierarchy) Deactivate(g);
				DestroyTree(g);
				g.tr.parentT?.children.Remove(g.tr);
				g.tr.parentT = null;
			}
			else if (obj is Transform t) { DestroyNow(t.go); }
			else if (obj is Component c)
			{
				if (c is Behaviour b) Disable(b);
				if (c is MonoBehaviour mb) { StopCoroutines(mb); invokes.RemoveAll(i => i.owner == mb); if (mb.awoken) Call(mb, "OnDestroy"); }
				c.destroyed = true;
				c.go?.comps.Remove(c);
			}
			else obj.destroyed = true;
		}

		static void DestroyTree(GameObject g)
		{
			foreach (Component c in g.comps.ToArray())
				if (c is MonoBehaviour mb && !mb.destroyed)
				{
					StopCoroutines(mb);
					invokes.RemoveAll(i => i.owner == mb);
					if (mb.awoken) Call(mb, "OnDestroy");
				}
			foreach (Transform ch in g.tr.children.ToArray()) DestroyTree(ch.go);
			foreach (Component c in g.comps) c.destroyed = true;
			g.destroyed = true;
			objects.Remove(g);
		}

		internal static GameObject BlankChild(GameObject parent, string name)
		{
			GameObject c = new GameObject(name);
			c.tr.SetParent(parent.tr, false);
			return c;
		}

		// ---- blank filling of null serialized fields ----
		static bool Serialized(FieldInfo f)
		{
			if (f.IsStatic || f.IsInitOnly || f.IsLiteral || f.IsDefined(typeof(NonSerializedAttribute), false)) return false;
			return f.IsPublic || f.IsDefined(typeof(SerializeField), false);
		}

		static IEnumerable<FieldInfo> OwnFields(Type t)
		{
			for (Type x = t; x != null && x.Assembly != typeof(object).Assembly && x != typeof(MonoBehaviour) && x != typeof(Behaviour) && x != typeof(Component) && x != typeof(Object); x = x.BaseType)
				foreach (FieldInfo f in x.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					yield return f;
		}

		static bool SerializableClass(Type t)
		{
			return t.IsClass && !t.IsAbstract && t.Assembly != typeof(object).Assembly && !typeof(Delegate).IsAssignableFrom(t)
				&& !typeof(Object).IsAssignableFrom(t) && t.IsDefined(typeof(SerializableAttribute), false) && !t.IsGenericTypeDefinition;
		}

		/// <summary>
		/// Filling null serialized fields that hold engine objects with freshly made child
		/// GameObjects, components or instances goes beyond Unity, which leaves an unassigned
		/// object reference null; strings, arrays, lists and serializable classes get empty values
		/// much as Unity's deserializer gives them. The filling stops below three nested levels,
		/// and a field whose type could hold the owner itself is skipped rather than given a second
		/// running copy.
		/// </summary>
		internal static void FillBlanks(object target, Type type, Component owner, GameObject host, bool noObjects)
		{
			if (fillDepth > 2) return;
			fillDepth++;
			try
			{
				foreach (FieldInfo f in OwnFields(type))
				{
					if (!Serialized(f) || f.GetValue(target) != null) continue;
					Type ft = f.FieldType;
					object v = null;
					if (ft == typeof(string)) v = "";
					else if (ft.IsArray) v = Array.CreateInstance(ft.GetElementType(), 0);
					else if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>)) v = Activator.CreateInstance(ft);
					else if (typeof(Object).IsAssignableFrom(ft))
					{
						if (noObjects || ft.IsAbstract || host.destroyed) continue;
						if (ft == typeof(GameObject)) v = BlankChild(host, f.Name);
						else if (typeof(Transform).IsAssignableFrom(ft)) v = BlankChild(host, f.Name).tr;
						// A field that could hold its owner (HeroControl.attacker) gets no second running copy of it.
						else if (typeof(Component).IsAssignableFrom(ft)) { if (ft.IsInstanceOfType(owner)) continue; v = BlankChild(host, f.Name).AddComponent(ft); }
						else
						{
							if (ft.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) == null) continue;
							Object a = (Object)Activator.CreateInstance(ft, true);
							a.name = f.Name;
							v = a;
						}
					}
					else if (SerializableClass(ft))
					{
						if (ft.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) == null) continue;
						v = Activator.CreateInstance(ft, true);
						FillBlanks(v, ft, owner, host, noObjects || ft.Assembly == engineAsm);
					}
					if (v != null) f.SetValue(target, v);
				}
			}
			finally { fillDepth--; }
		}

		// ---- Instantiate ----
		internal static Object Clone(Object original, Transform parent, bool worldStays, bool setPos = false, Vector3 pos = default(Vector3), Quaternion rot = default(Quaternion))
		{
			if (ReferenceEquals(original, null)) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject src = original as GameObject ?? (original as Component)?.go;
			if (src == null)
			{
				Object copy = original.ShallowCopy();
				copy.name = original.name + "(Clone)";
				return copy;
			}
			Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			GameObject root = CopyTree(src, map);
			root.name = src.name + "(Clone)";
			root.constructing = true;
			foreach (KeyValuePair<object, object> kv in map.ToArray())
				if (kv.Key is Component oc && !(oc is Transform)) CopyFields(oc, (Component)kv.Value, map);
			if (parent != null) root.tr.SetParent(parent, worldStays);
			else { root.tr.position = src.tr.position; root.tr.rotation = src.tr.rotation; }
			if (setPos) { root.tr.position = pos; root.tr.rotation = rot; }
			root.constructing = false;
			if (root.activeInHierarchy) Activate(root);
			return (Object)map[original];
		}

		static GameObject CopyTree(GameObject src, Dictionary<object, object> map)
		{
			GameObject g = new GameObject(src.name);
			g.constructing = true;
			g.activeSelfF = src.activeSelfF; g.tag = src.tag; g.layer = src.layer;
			map[src] = g;
			map[src.tr] = g.tr;
			g.tr.CopyLocal(src.tr);
			g.tr.CopyRect(src.tr);
			foreach (Component c in src.comps)
			{
				if (c is Transform || c.destroyed) continue;
				Component n = (Component)Activator.CreateInstance(c.GetType(), true);
				n.go = g;
				g.comps.Add(n);
				if (n is MonoBehaviour mb) behaviours.Add(mb);
				if (n is Animator an) animators.Add(an);
				map[c] = n;
			}
			foreach (Transform ch in src.tr.children)
			{
				if (ch.go.destroyed) continue;
				GameObject cc = CopyTree(ch.go, map);
				cc.tr.parentT = g.tr;
				g.tr.children.Add(cc.tr);
				cc.constructing = false;
			}
			return g;
		}

		static bool CopyableType(Type t)
		{
			if (typeof(Delegate).IsAssignableFrom(t)) return false;
			if (t.IsArray) return CopyableType(t.GetElementType());
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return CopyableType(t.GetGenericArguments()[0]);
			return true;
		}

		static bool UnitySerializable(Type t)
		{
			if (t.IsValueType || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
			if (t.IsArray) return t.GetArrayRank() == 1 && UnitySerializable(t.GetElementType());
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return UnitySerializable(t.GetGenericArguments()[0]);
			return SerializableClass(t);
		}

		static void CopyFields(object from, object to, Dictionary<object, object> map, int depth = 0)
		{
			bool all = from.GetType().Assembly == engineAsm;
			foreach (FieldInfo f in OwnFields(from.GetType()))
			{
				if (f.IsStatic || f.IsLiteral || !CopyableType(f.FieldType) || f.IsDefined(typeof(NonSerializedAttribute), false)) continue;
				if (!all && (!Serialized(f) || !UnitySerializable(f.FieldType))) continue;
				f.SetValue(to, CopyValue(f.GetValue(from), map, depth));
			}
			if (from is Behaviour b) ((Behaviour)to).SetEnabledRaw(b.enabled);
		}

		static object CopyValue(object v, Dictionary<object, object> map, int depth)
		{
			if (v == null) return null;
			if (v is Object o) return map.TryGetValue(o, out object c) ? c : o;
			Type t = v.GetType();
			if (t.IsPrimitive || t.IsEnum || t.IsValueType || v is string) return v;
			if (depth > 8) return v;
			if (v is Array arr)
			{
				Array n = Array.CreateInstance(t.GetElementType(), arr.Length);
				for (int i = 0; i < arr.Length; i++) n.SetValue(CopyValue(arr.GetValue(i), map, depth + 1), i);
				return n;
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				IList n = (IList)Activator.CreateInstance(t);
				foreach (object e in (IList)v) n.Add(CopyValue(e, map, depth + 1));
				return n;
			}
			if (t.Assembly == typeof(object).Assembly || !t.IsClass) return v;
			object copy = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
				? Activator.CreateInstance(t, true) : RuntimeHelpers.GetUninitializedObject(t);
			CopyFields(v, copy, map, depth + 1);
			return copy;
		}

		// ---- coroutines and invokes ----
		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName = null)
		{
			if (routine == null) return null;
			if (owner.go == null || !owner.go.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
				return null;
			}
			Coroutine co = new Coroutine { owner = owner, routine = routine, methodName = methodName };
			coroutines.Add(co);
			Step(co);
			return co;
		}

		static void Step(Coroutine co)
		{
			co.resumeFrame = 0; co.until = float.MinValue; co.untilReal = float.MinValue; co.wait = null; co.eof = false;
			bool more;
			try { more = co.routine.MoveNext(); }
			catch (Exception e) { Debug.LogException(e); more = false; }
			if (co.done) return;
			if (!more) { Finish(co); return; }
			object y = co.routine.Current;
			if (y == null) co.resumeFrame = Time.frameCount + 1;
			else if (y is WaitForSeconds ws) co.until = Time.time + ws.seconds;
			else if (y is WaitForEndOfFrame) co.eof = true;
			else if (y is Coroutine inner) WaitOn(co, inner);
			else if (y is CustomYieldInstruction cy) co.wait = () => !cy.keepWaiting;
			else if (y is IEnumerator e)
			{
				Coroutine n = StartCoroutine(co.owner, e);
				if (n != null) WaitOn(co, n); else co.resumeFrame = Time.frameCount + 1;
			}
			else if (y is AsyncOperation ao) co.wait = () => ao.isDone;
			else co.resumeFrame = Time.frameCount + 1;
		}

		static void WaitOn(Coroutine co, Coroutine inner)
		{
			if (inner.done) co.resumeFrame = Time.frameCount + 1;
			else { inner.waiter = co; co.wait = () => inner.done; }
		}

		static void Finish(Coroutine co)
		{
			co.done = true;
			coroutines.Remove(co);
			Coroutine w = co.waiter;
			if (w != null && !w.done && Runnable(w)) Step(w);
		}

		static bool Runnable(Coroutine co)
		{
			return !co.owner.destroyed && co.owner.go != null && co.owner.go.activeInHierarchy;
		}

		static bool Ready(Coroutine co)
		{
			return Time.frameCount >= co.resumeFrame && Time.time >= co.until && (co.wait == null || co.wait());
		}

		internal static void AddInvoke(MonoBehaviour owner, string name, float time, float repeat)
		{
			if (FindMethod(owner.GetType(), name) == null)
			{
				Debug.LogError("Trying to Invoke method: " + owner.GetType().Name + "." + name + " couldn't be called.");
				return;
			}
			invokes.Add(new InvokeEntry { owner = owner, method = name, due = Time.time + time, repeat = repeat });
		}

		// ---- the frame ----
		internal static void Frame()
		{
			Time.Advance();
			PollNetwork();
			foreach (MonoBehaviour mb in behaviours.ToArray())
			{
				if (mb.destroyed || mb.started || !mb.enableCalled) continue;
				mb.started = true;
				object r = Call(mb, "Start");
				if (r is IEnumerator e) StartCoroutine(mb, e, "Start");
			}
			foreach (MonoBehaviour mb in behaviours.ToArray())
				if (!mb.destroyed && mb.started && mb.enableCalled) Call(mb, "Update");
			foreach (InvokeEntry inv in invokes.ToArray())
			{
				if (!invokes.Contains(inv) || inv.due > Time.time) continue;
				if (inv.owner.destroyed) { invokes.Remove(inv); continue; }
				if (inv.repeat > 0) inv.due += inv.repeat; else invokes.Remove(inv);
				Call(inv.owner, inv.method);
			}
			foreach (Coroutine co in coroutines.ToArray())
			{
				if (co.done || co.eof) continue;
				if (!Runnable(co)) { co.Stop(); continue; }
				if (Ready(co)) Step(co);
			}
			foreach (Animator an in animators.ToArray())
				if (!an.destroyed && an.enableCalled) an.Tick(Time.deltaTime);
			foreach (MonoBehaviour mb in behaviours.ToArray())
				if (!mb.destroyed && mb.started && mb.enableCalled) Call(mb, "LateUpdate");
			foreach (Coroutine co in coroutines.ToArray())
				if (!co.done && co.eof) { if (Runnable(co)) Step(co); else co.Stop(); }
			foreach (KeyValuePair<Object, float> kv in destroyQueue.ToArray())
				if (kv.Value <= Time.time) { destroyQueue.Remove(kv); DestroyNow(kv.Key); }
			behaviours.RemoveAll(b => b.destroyed);
			animators.RemoveAll(a => a.destroyed);
			if (pendingScene != null && (pendingSceneOp == null || pendingSceneOp.allowSceneActivation)) LoadPendingScene();
		}

		static void PollNetwork()
		{
			if (pending.Count == 0) return;
			Task[] tasks = pending.Select(p => p.Task).Where(t => t != null).ToArray();
			// The frame blocks here for up to 15 seconds of real time, waiting on every pending
			// task, so a request started in one frame is normally finished by the next; Unity
			// never stalls its player loop on outstanding web or async work.
			try { Task.WaitAll(tasks, 15000); } catch { }
			foreach (IPending p in pending.ToArray())
				if (p.Task == null || p.Task.IsCompleted) { pending.Remove(p); p.Finish(); }
		}

		internal static void RequestScene(string name, AsyncOperation op)
		{
			pendingScene = name;
			pendingSceneOp = op;
		}

		/// <summary>
		/// Scenes are built by calling the Action registered under the scene name rather than by
		/// loading a scene asset as Unity does. Every root object not marked to survive is
		/// destroyed at once, before the build runs, and a name with no registered builder only
		/// logs an error and leaves the current scene in place.
		/// </summary>
		static void LoadPendingScene()
		{
			string name = pendingScene;
			AsyncOperation op = pendingSceneOp;
			pendingScene = null; pendingSceneOp = null;
			if (!scenes.TryGetValue(name, out Action build))
			{
				Debug.LogError("no builder for scene " + name);
				return;
			}
			foreach (GameObject g in objects.ToArray())
				if (!g.destroyed && g.tr.parentT == null && !g.dontDestroy) DestroyNow(g);
			foreach (KeyValuePair<Object, float> kv in destroyQueue.ToArray())
				if (kv.Key.destroyed) destroyQueue.Remove(kv);
			activeScene = name;
			Time.LevelLoaded();
			try { build(); } catch (Exception e) { Debug.LogException(e); }
			if (op != null) op.Complete();
			EngineHost.RaiseSceneLoaded(name);
		}
	}

	public static class EngineHost
	{
		public static event Action<string> SceneLoaded;
		public static string ResourcesRoot = System.IO.Path.Combine(AppContext.BaseDirectory, "Resources");
		static string dataPath;
		public static string PersistentDataPath
		{
			get
			{
				// The default folder is "persistent" under the process's current directory and is
				// created on every read, unlike Unity's persistentDataPath, which is a fixed
				// per-platform location; the setter also unloads PlayerPrefs, so they are read
				// again from the new folder.
				if (dataPath == null) dataPath = System.IO.Path.Combine(System.IO.Directory.GetCurrentDirectory(), "persistent");
				System.IO.Directory.CreateDirectory(dataPath);
				return dataPath;
			}
			set { dataPath = value; PlayerPrefs.Unload(); }
		}
		public static void RegisterScene(string name, Action build) { Engine.scenes[name] = build; }
		public static void Frame() { Engine.Frame(); }
		public static void RunSeconds(float virtualSeconds)
		{
			// Time here is virtual: frames are run back to back until the clock has moved the
			// requested number of seconds, with no waiting on the wall clock as a Unity player
			// would do.
			float end = Time.unscaledTime + virtualSeconds - 0.0001f;
			while (Time.unscaledTime < end) Engine.Frame();
		}
		public static bool Busy { get { return Engine.pending.Count > 0 || Engine.pendingScene != null; } }
		public static void Settle(float maxVirtualSeconds)
		{
			float end = Time.unscaledTime + maxVirtualSeconds;
			while (Busy && Time.unscaledTime < end) Engine.Frame();
		}
		public static void Reset() { Engine.Reset(); Input.touched = null; }
		/// <summary>A finger pressed on the object in the next frame and lifted in the one after (a ray from the camera hits it).</summary>
		public static void Touch(GameObject target) { Input.touched = target; Input.downFrame = Time.frameCount + 1; Input.upFrame = Time.frameCount + 2; }
		internal static void RaiseSceneLoaded(string name) { SceneLoaded?.Invoke(name); }
	}
}
