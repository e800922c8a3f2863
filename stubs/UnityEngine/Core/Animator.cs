// Stand-in for the Unity engine's Animator: plays the states of a placeholder controller and fires their animation events in virtual time.
//
// A controller placeholder (a .controller file in Resources/ or a bundle) is plain text, one block per state:
//   state <Name> [length]      a state; SetTrigger/Play/CrossFade of <Name> enters it; the first state is the default
//     on <Trigger>             another trigger name that enters this state
//     on <Param>=<value>       SetBool/SetInteger/SetFloat changing Param to value enters it (e.g. on isDead=true)
//     <time> <Method> [arg]    an animation event: <time> seconds into the state, Method(arg) is called by name
//                              on the scripts of the Animator's own GameObject (arg: int, float or string)
//     next <State>             when the state ends (at its length, by default its last event's time) go to State
//     curve <child> scale <from> <to>   the clip animates the uniform localScale of the child at that path
//                              from one value to the other over the state's length
//   param <Name>             (anywhere) declares a parameter for Animator.parameters; "on" lines declare theirs too
// Lines starting with '#' are comments. A state without "next" holds until something else enters a state.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace UnityEngine
{
	internal class AnimatorState
	{
		public string name;
		public float? length;
		public List<string> triggers = new List<string>();
		public List<KeyValuePair<string, string>> conditions = new List<KeyValuePair<string, string>>();
		public List<(float time, string method, string arg)> events = new List<(float, string, string)>();
		public string next;
		public List<(string child, float from, float to)> curves = new List<(string, float, float)>();
		public float Length { get { return length ?? (events.Count > 0 ? events.Max(e => e.time) : 0f); } }

		internal static List<AnimatorState> Parse(string text, List<string> parameters)
		{
			List<AnimatorState> states = new List<AnimatorState>();
			AnimatorState cur = null;
			foreach (string raw in text.Split('\n'))
			{
				string line = raw.Trim();
				if (line.Length == 0 || line.StartsWith("#")) continue;
				string[] p = line.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
				if (p[0] == "param" && p.Length > 1) { if (!parameters.Contains(p[1])) parameters.Add(p[1]); }
				else if (p[0] == "state")
				{
					cur = new AnimatorState { name = p.Length > 1 ? p[1] : "" };
					if (p.Length > 2 && float.TryParse(p[2], NumberStyles.Float, CultureInfo.InvariantCulture, out float len)) cur.length = len;
					states.Add(cur);
				}
				else if (cur == null) continue;
				else if (p[0] == "on" && p.Length > 1)
				{
					int eq = p[1].IndexOf('=');
					string pn = eq < 0 ? p[1] : p[1].Substring(0, eq);
					if (!parameters.Contains(pn)) parameters.Add(pn);
					if (eq < 0) cur.triggers.Add(p[1]);
					else cur.conditions.Add(new KeyValuePair<string, string>(p[1].Substring(0, eq), p[1].Substring(eq + 1).ToLowerInvariant()));
				}
				else if (p[0] == "next" && p.Length > 1) cur.next = p[1];
				else if (p[0] == "curve" && p.Length > 4 && p[2] == "scale")
					cur.curves.Add((p[1], float.Parse(p[3], CultureInfo.InvariantCulture), float.Parse(p[4], CultureInfo.InvariantCulture)));
				else if (float.TryParse(p[0], NumberStyles.Float, CultureInfo.InvariantCulture, out float t) && p.Length > 1)
					cur.events.Add((t, p[1], p.Length > 2 ? string.Join(" ", p.Skip(2)) : null));
			}
			foreach (AnimatorState s in states) s.events = s.events.OrderBy(e => e.time).ToList();
			return states;
		}
	}

	public struct AnimatorStateInfo
	{
		internal string name;
		internal float time, len;
		public bool IsName(string n) { return name == n || (name != null && n.EndsWith("." + name)); }
		public float normalizedTime { get { return len > 0 ? time / len : (time > 0 ? 1f : 0f); } }
		public float length { get { return len; } }
	}

	public class AnimatorControllerParameter
	{
		public string name = "";
		public int nameHash { get { return Animator.StringToHash(name); } }
	}

	public class Animator : Behaviour
	{
		RuntimeAnimatorController controller;
		public float speed = 1f;
		public bool applyRootMotion;
		[NonSerialized] Dictionary<string, object> values = new Dictionary<string, object>();
		[NonSerialized] AnimatorState current;
		[NonSerialized] float stateTime;
		[NonSerialized] int nextEvent, entered;

		public RuntimeAnimatorController runtimeAnimatorController
		{
			get { return controller; }
			set { controller = value; current = null; if (enableCalled) Rebind(); }
		}
		List<AnimatorState> States
		{
			get
			{
				if (controller == null) return new List<AnimatorState>();
				if (controller.states == null) controller.states = AnimatorState.Parse(controller.source, controller.parameters = new List<string>());
				return controller.states;
			}
		}

		public AnimatorControllerParameter[] parameters
		{
			get
			{
				if (States.Count == 0 && controller == null) return new AnimatorControllerParameter[0];
				return controller.parameters.Select(n => new AnimatorControllerParameter { name = n }).ToArray();
			}
		}

		public static int StringToHash(string name)
		{
			unchecked { int h = 17; foreach (char c in name) h = h * 31 + c; return h; }
		}

		public void Rebind()
		{
			values.Clear();
			List<AnimatorState> s = States;
			Enter(s.Count > 0 ? s[0] : null);
		}

		void Enter(AnimatorState s) { current = s; stateTime = 0f; nextEvent = 0; entered++; }

		AnimatorState Named(string name) { return States.FirstOrDefault(s => s.name == name); }

		public void Play(string stateName) { Play(stateName, -1, 0f); }
		public void Play(string stateName, int layer) { Play(stateName, layer, 0f); }
		public void Play(string stateName, int layer, float normalizedTime)
		{
			int dot = stateName.LastIndexOf('.');
			if (dot >= 0) stateName = stateName.Substring(dot + 1);
			Enter(Named(stateName) ?? new AnimatorState { name = stateName });
		}
		public void CrossFade(string stateName, float transitionDuration) { Play(stateName); }
		public void CrossFade(string stateName, float transitionDuration, int layer) { Play(stateName, layer); }
		public void CrossFade(string stateName, float transitionDuration, int layer, float normalizedTime) { Play(stateName, layer, normalizedTime); }

		public void SetTrigger(string name)
		{
			AnimatorState s = Named(name) ?? States.FirstOrDefault(x => x.triggers.Contains(name));
			if (s != null) Enter(s);
			else values[name] = true;
		}
		public void ResetTrigger(string name) { values.Remove(name); }

		void SetParam(string name, object value, string text)
		{
			if (values.TryGetValue(name, out object old) && Equals(old, value)) return;
			values[name] = value;
			AnimatorState s = States.FirstOrDefault(x => x.conditions.Any(c => c.Key == name && c.Value == text));
			if (s != null && s != current) Enter(s);
		}
		public void SetBool(string name, bool value) { SetParam(name, value, value ? "true" : "false"); }
		public void SetInteger(string name, int value) { SetParam(name, value, value.ToString(CultureInfo.InvariantCulture)); }
		public void SetFloat(string name, float value) { SetParam(name, value, value.ToString(CultureInfo.InvariantCulture)); }
		public bool GetBool(string name) { return values.TryGetValue(name, out object v) && v is bool b && b; }
		public int GetInteger(string name) { return values.TryGetValue(name, out object v) && v is int i ? i : 0; }
		public float GetFloat(string name) { return values.TryGetValue(name, out object v) && v is float f ? f : 0f; }

		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
		{
			return new AnimatorStateInfo { name = current?.name, time = stateTime, len = current?.Length ?? 0f };
		}
		public void Update(float deltaTime) { Tick(deltaTime); }

		internal void Tick(float dt)
		{
			AnimatorState s = current;
			if (s == null) return;
			int gen = entered;
			stateTime += dt * speed;
			foreach (var c in s.curves)
				transform.Find(c.child).localScale = Vector3.one * Mathf.Lerp(c.from, c.to, s.Length > 0 ? stateTime / s.Length : 1f);
			while (entered == gen && nextEvent < s.events.Count && s.events[nextEvent].time <= stateTime)
			{
				var e = s.events[nextEvent++];
				Fire(e.method, e.arg);
			}
			if (entered == gen && s.next != null && nextEvent >= s.events.Count && stateTime >= s.Length)
				Enter(Named(s.next) ?? new AnimatorState { name = s.next });
		}

		void Fire(string method, string arg)
		{
			object a = null;
			if (arg != null)
			{
				if (int.TryParse(arg, NumberStyles.Integer, CultureInfo.InvariantCulture, out int i)) a = i;
				else if (float.TryParse(arg, NumberStyles.Float, CultureInfo.InvariantCulture, out float f)) a = f;
				else a = arg;
			}
			bool any = false;
			foreach (Component c in gameObject.comps.ToArray())
				if (c is MonoBehaviour mb && !mb.destroyed) any |= Engine.CallByName(mb, method, a);
			if (!any) Debug.LogError("AnimationEvent '" + method + "' on animation '" + current?.name + "' has no receiver! Are you missing a component?");
		}
	}
}
