// Stand-in for the LeanTween tweening library: tweens advanced once a frame by a hidden component, callbacks only from that tick.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;
using UnityEngine.UI;

public enum LeanTweenType
{
	notUsed, linear, easeOutQuad, easeInQuad, easeInOutQuad, easeInCubic, easeOutCubic, easeInOutCubic,
	easeInQuart, easeOutQuart, easeInOutQuart, easeInQuint, easeOutQuint, easeInOutQuint,
	easeInSine, easeOutSine, easeInOutSine, easeInExpo, easeOutExpo, easeInOutExpo,
	easeInCirc, easeOutCirc, easeInOutCirc, easeInBounce, easeOutBounce, easeInOutBounce,
	easeInBack, easeOutBack, easeInOutBack, easeInElastic, easeOutElastic, easeInOutElastic,
	easeSpring, easeShake, punch, once, clamp, pingPong, animationCurve
}

public class LTDescr
{
	// What a tween reads at its start and writes each tick.
	internal Func<LTVec> read;
	internal Action<LTVec> write;
	internal Func<float, LTVec> path;
	internal LTVec from, to;

	internal GameObject owner;
	internal UnityEngine.Object target;
	internal bool hasTarget;
	internal float time, delay, elapsed;
	internal bool started, done;
	internal LeanTweenType ease = LeanTweenType.linear;
	internal int pingPongLoops;
	internal bool useEstimatedTime;
	internal Action onComplete;
	internal Action<object> onCompleteObject;
	internal object onCompleteParam;
	internal Action<float> onUpdateFloat;
	/// <summary>
	/// Push never sets this, so it stays 0 until setId is called, while LeanTween gives every tween
	/// an id when it makes it.
	/// </summary>
	public uint id;

	[OverloadResolutionPriority(1)]
	public LTDescr setOnComplete(Action onComplete) { this.onComplete = onComplete; onCompleteObject = null; return this; }
	public LTDescr setOnComplete(Action<object> onComplete) { onCompleteObject = onComplete; this.onComplete = null; return this; }
	public LTDescr setOnCompleteParam(object onCompleteParam) { this.onCompleteParam = onCompleteParam; return this; }
	public LTDescr setOnUpdate(Action<float> onUpdate) { onUpdateFloat = onUpdate; return this; }
	public LTDescr setDelay(float delay) { this.delay = delay; return this; }
	public LTDescr setEase(LeanTweenType easeType) { ease = easeType; return this; }
	public LTDescr setUseEstimatedTime(bool useEstimatedTime) { this.useEstimatedTime = useEstimatedTime; return this; }
	public LTDescr setLoopPingPong(int loops) { pingPongLoops = loops; return this; }
	/// <summary>
	/// The counter argument is ignored here; LeanTween keeps it with the id so that a cancel by id
	/// does not reach a later tween that reuses the same slot.
	/// </summary>
	public LTDescr setId(uint id, uint global_counter) { this.id = id; return this; }
}

public class LeanTween : MonoBehaviour
{
	static readonly List<LTDescr> tweens = new List<LTDescr>();
	static LeanTween driver;
	// Summed frame steps drift; a time this close to a tween's mark counts as reached.
	const float Epsilon = 1e-4f;

	// The hidden object whose LateUpdate ticks every tween; made again (with no tweens left) after the engine destroyed it.
	static void EnsureDriver()
	{
		if (driver != null) return;
		tweens.Clear();
		var go = new GameObject("~LeanTween");
		DontDestroyOnLoad(go);
		driver = go.AddComponent<LeanTween>();
	}

	static LTDescr Push(GameObject owner, UnityEngine.Object target, float time, Func<LTVec> read, Action<LTVec> write, LTVec to)
	{
		EnsureDriver();
		var d = new LTDescr();
		d.owner = owner;
		d.target = target;
		d.hasTarget = target != null;
		d.time = time;
		d.read = read;
		d.write = write;
		d.to = to;
		tweens.Add(d);
		return d;
	}

	void LateUpdate()
	{
		if (driver != this) return;
		var now = tweens.ToArray();
		foreach (var d in now)
		{
			if (d.done) continue;
			if (d.hasTarget && d.target == null) { Remove(d); continue; }
			d.elapsed += d.useEstimatedTime ? Time.unscaledDeltaTime : Time.deltaTime;
			if (d.elapsed < d.delay - Epsilon) continue;
			if (!d.started)
			{
				d.started = true;
				if (d.read != null) d.from = d.read();
			}
			float run = d.elapsed - d.delay;
			int legs = d.pingPongLoops > 0 ? 2 * d.pingPongLoops : 1;
			bool infinite = d.pingPongLoops < 0;
			bool finished = !infinite && (d.time <= 0f || run >= d.time * legs - Epsilon);
			float ratio;
			if (finished) ratio = legs % 2 == 0 ? 0f : 1f;
			else
			{
				int leg = (int)(run / d.time);
				float part = (run - leg * d.time) / d.time;
				ratio = (d.pingPongLoops != 0 && leg % 2 == 1) ? 1f - part : part;
			}
			float eased = !finished ? Ease(d.ease, ratio) : (ratio == 1f && d.ease != LeanTweenType.easeShake && d.ease != LeanTweenType.punch ? 1f : 0f);
			LTVec val = d.path != null ? d.path(eased) : d.from + (d.to - d.from) * eased;
			if (d.write != null) d.write(val);
			if (d.onUpdateFloat != null) d.onUpdateFloat(val.x);
			if (finished)
			{
				Remove(d);
				if (d.onCompleteObject != null) d.onCompleteObject(d.onCompleteParam);
				else if (d.onComplete != null) d.onComplete();
			}
		}
	}

	// The eased fraction of the way (0 at the start, 1 at the end; back, elastic and spring overshoot; shake and punch come back to 0).
	static float Ease(LeanTweenType type, float t)
	{
		const float s = 1.70158f, pi = (float)Math.PI;
		switch (type)
		{
			case LeanTweenType.easeOutQuad: return -t * (t - 2f);
			case LeanTweenType.easeInQuad: return t * t;
			case LeanTweenType.easeInOutQuad: return t < 0.5f ? 2f * t * t : -1f + (4f - 2f * t) * t;
			case LeanTweenType.easeInCubic: return t * t * t;
			case LeanTweenType.easeOutCubic: { float u = t - 1f; return u * u * u + 1f; }
			case LeanTweenType.easeInOutCubic: return t < 0.5f ? 4f * t * t * t : 1f + 4f * (t - 1f) * (t - 1f) * (t - 1f);
			case LeanTweenType.easeInQuart: return t * t * t * t;
			case LeanTweenType.easeOutQuart: { float u = t - 1f; return 1f - u * u * u * u; }
			case LeanTweenType.easeInOutQuart: { float u = t - 1f; return t < 0.5f ? 8f * t * t * t * t : 1f - 8f * u * u * u * u; }
			case LeanTweenType.easeInQuint: return t * t * t * t * t;
			case LeanTweenType.easeOutQuint: { float u = t - 1f; return 1f + u * u * u * u * u; }
			case LeanTweenType.easeInOutQuint: { float u = t - 1f; return t < 0.5f ? 16f * t * t * t * t * t : 1f + 16f * u * u * u * u * u; }
			case LeanTweenType.easeInSine: return 1f - (float)Math.Cos(t * pi / 2f);
			case LeanTweenType.easeOutSine: return (float)Math.Sin(t * pi / 2f);
			case LeanTweenType.easeInOutSine: return -0.5f * ((float)Math.Cos(pi * t) - 1f);
			case LeanTweenType.easeInExpo: return t <= 0f ? 0f : (float)Math.Pow(2, 10 * (t - 1f));
			case LeanTweenType.easeOutExpo: return t >= 1f ? 1f : 1f - (float)Math.Pow(2, -10 * t);
			case LeanTweenType.easeInOutExpo:
				if (t <= 0f || t >= 1f) return t;
				return t < 0.5f ? 0.5f * (float)Math.Pow(2, 20 * t - 10) : 1f - 0.5f * (float)Math.Pow(2, -20 * t + 10);
			case LeanTweenType.easeInCirc: return 1f - (float)Math.Sqrt(Math.Max(0f, 1f - t * t));
			case LeanTweenType.easeOutCirc: return (float)Math.Sqrt(Math.Max(0f, 1f - (t - 1f) * (t - 1f)));
			case LeanTweenType.easeInOutCirc:
				return t < 0.5f ? 0.5f * (1f - (float)Math.Sqrt(Math.Max(0f, 1f - 4f * t * t)))
					: 0.5f * ((float)Math.Sqrt(Math.Max(0f, 1f - (2f * t - 2f) * (2f * t - 2f))) + 1f);
			case LeanTweenType.easeInBounce: return 1f - Bounce(1f - t);
			case LeanTweenType.easeOutBounce: return Bounce(t);
			case LeanTweenType.easeInOutBounce: return t < 0.5f ? 0.5f * (1f - Bounce(1f - 2f * t)) : 0.5f * Bounce(2f * t - 1f) + 0.5f;
			case LeanTweenType.easeInBack: return t * t * ((s + 1f) * t - s);
			case LeanTweenType.easeOutBack: { float u = t - 1f; return u * u * ((s + 1f) * u + s) + 1f; }
			case LeanTweenType.easeInOutBack:
			{
				const float s2 = s * 1.525f;
				if (t < 0.5f) { float u = 2f * t; return 0.5f * u * u * ((s2 + 1f) * u - s2); }
				float v = 2f * t - 2f; return 0.5f * (v * v * ((s2 + 1f) * v + s2) + 2f);
			}
			case LeanTweenType.easeInElastic:
				if (t <= 0f || t >= 1f) return t;
				return -(float)(Math.Pow(2, 10 * (t - 1f)) * Math.Sin((t - 1.075f) * 2f * pi / 0.3f));
			case LeanTweenType.easeOutElastic:
				if (t <= 0f || t >= 1f) return t;
				return (float)(Math.Pow(2, -10 * t) * Math.Sin((t - 0.075f) * 2f * pi / 0.3f)) + 1f;
			case LeanTweenType.easeInOutElastic:
				if (t <= 0f || t >= 1f) return t;
				return t < 0.5f ? 0.5f * Ease(LeanTweenType.easeInElastic, 2f * t) : 0.5f * Ease(LeanTweenType.easeOutElastic, 2f * t - 1f) + 0.5f;
			case LeanTweenType.easeSpring:
				return ((float)Math.Sin(t * pi * (0.2f + 2.5f * t * t * t)) * (float)Math.Pow(1f - t, 2.2f) + t) * (1f + 1.2f * (1f - t));
			case LeanTweenType.easeShake: return (float)Math.Sin(t * pi * 6f) * (1f - t);
			case LeanTweenType.punch: return (float)Math.Sin(t * pi * 2f) * (1f - t);
			default: return t;
		}
	}
	static float Bounce(float t)
	{
		if (t < 1f / 2.75f) return 7.5625f * t * t;
		if (t < 2f / 2.75f) { t -= 1.5f / 2.75f; return 7.5625f * t * t + 0.75f; }
		if (t < 2.5f / 2.75f) { t -= 2.25f / 2.75f; return 7.5625f * t * t + 0.9375f; }
		t -= 2.625f / 2.75f; return 7.5625f * t * t + 0.984375f;
	}

	static void Remove(LTDescr d)
	{
		d.done = true;
		tweens.Remove(d);
	}

	static LTVec V(Vector3 v) { return new LTVec(v.x, v.y, v.z, 0f); }
	static Vector3 V3(LTVec v) { return new Vector3(v.x, v.y, v.z); }
	static LTVec C(Color c) { return new LTVec(c.r, c.g, c.b, c.a); }
	static Color Col(LTVec v) { return new Color(v.x, v.y, v.z, v.w); }

	// Per axis, the end angle nearest to the start angle.
	static LTVec Closest(LTVec from, LTVec to)
	{
		return new LTVec(from.x + DeltaAngle(from.x, to.x), from.y + DeltaAngle(from.y, to.y), from.z + DeltaAngle(from.z, to.z), 0f);
	}
	static float DeltaAngle(float a, float b)
	{
		float d = (b - a) % 360f;
		if (d > 180f) d -= 360f;
		if (d < -180f) d += 360f;
		return d;
	}

	// Transforms

	public static LTDescr move(GameObject gameObject, Vector3 to, float time)
	{
		var t = gameObject.transform;
		return Push(gameObject, gameObject, time, () => V(t.position), v => t.position = V3(v), V(to));
	}
	public static LTDescr moveX(GameObject gameObject, float to, float time)
	{
		var t = gameObject.transform;
		return Push(gameObject, gameObject, time, () => new LTVec(t.position.x, 0, 0, 0), v => { var p = t.position; p.x = v.x; t.position = p; }, new LTVec(to, 0, 0, 0));
	}
	public static LTDescr moveY(GameObject gameObject, float to, float time)
	{
		var t = gameObject.transform;
		return Push(gameObject, gameObject, time, () => new LTVec(t.position.y, 0, 0, 0), v => { var p = t.position; p.y = v.x; t.position = p; }, new LTVec(to, 0, 0, 0));
	}
	public static LTDescr moveY(RectTransform rectTrans, float to, float time)
	{
		return Push(rectTrans.gameObject, rectTrans, time, () => new LTVec(rectTrans.anchoredPosition.y, 0, 0, 0), v => { var p = rectTrans.anchoredPosition; p.y = v.x; rectTrans.anchoredPosition = p; }, new LTVec(to, 0, 0, 0));
	}
	public static LTDescr moveLocal(GameObject gameObject, Vector3 to, float time)
	{
		var t = gameObject.transform;
		return Push(gameObject, gameObject, time, () => V(t.localPosition), v => t.localPosition = V3(v), V(to));
	}
	public static LTDescr moveLocalX(GameObject gameObject, float to, float time) { return MoveLocalAxis(gameObject, 0, to, time); }
	public static LTDescr moveLocalY(GameObject gameObject, float to, float time) { return MoveLocalAxis(gameObject, 1, to, time); }
	public static LTDescr moveLocalZ(GameObject gameObject, float to, float time) { return MoveLocalAxis(gameObject, 2, to, time); }
	static LTDescr MoveLocalAxis(GameObject gameObject, int axis, float to, float time)
	{
		var t = gameObject.transform;
		return Push(gameObject, gameObject, time, () => new LTVec(t.localPosition[axis], 0, 0, 0), v => { var p = t.localPosition; p[axis] = v.x; t.localPosition = p; }, new LTVec(to, 0, 0, 0));
	}

	/// <summary>
	/// The path here passes through the first and last points as well, while LeanTween's spline
	/// uses those two only as control points and runs from the second point to the one before the
	/// last.
	/// </summary>
	public static LTDescr moveSpline(GameObject gameObject, Vector3[] to, float time)
	{
		var t = gameObject.transform;
		var d = Push(gameObject, gameObject, time, null, v => t.position = V3(v), LTVec.zero);
		d.path = Spline(to, () => t.position);
		return d;
	}
	public static LTDescr moveSplineLocal(GameObject gameObject, Vector3[] to, float time)
	{
		var t = gameObject.transform;
		var d = Push(gameObject, gameObject, time, null, v => t.localPosition = V3(v), LTVec.zero);
		d.path = Spline(to, () => t.localPosition);
		return d;
	}
	// A Catmull-Rom curve through every point (the ends repeated as their own handles), by equal parameter steps.
	static Func<float, LTVec> Spline(Vector3[] pts, Func<Vector3> current)
	{
		var p = (Vector3[])pts.Clone();
		return ratio =>
		{
			if (p.Length == 0) return V(current());
			if (p.Length == 1) return V(p[0]);
			int segs = p.Length - 1;
			float u = Mathf.Clamp(ratio, 0f, 1f) * segs;
			int i = Math.Min((int)u, segs - 1);
			float s = u - i;
			Vector3 p0 = p[Math.Max(i - 1, 0)], p1 = p[i], p2 = p[i + 1], p3 = p[Math.Min(i + 2, segs)];
			float s2 = s * s, s3 = s2 * s;
			return V(0.5f * ((2f * p1) + (p2 - p0) * s + (2f * p0 - 5f * p1 + 4f * p2 - p3) * s2 + (3f * p1 - p0 - 3f * p2 + p3) * s3));
		};
	}

	public static LTDescr rotate(GameObject gameObject, Vector3 to, float time)
	{
		var t = gameObject.transform;
		var d = Push(gameObject, gameObject, time, () => V(t.eulerAngles), v => t.eulerAngles = V3(v), V(to));
		d.read = () => { var f = V(t.eulerAngles); d.to = Closest(f, V(to)); return f; };
		return d;
	}
	public static LTDescr rotateLocal(GameObject gameObject, Vector3 to, float time)
	{
		var t = gameObject.transform;
		var d = Push(gameObject, gameObject, time, null, v => t.localEulerAngles = V3(v), V(to));
		d.read = () => { var f = V(t.localEulerAngles); d.to = Closest(f, V(to)); return f; };
		return d;
	}
	public static LTDescr rotateX(GameObject gameObject, float to, float time) { return RotateAxis(gameObject, 0, to, time); }
	public static LTDescr rotateY(GameObject gameObject, float to, float time) { return RotateAxis(gameObject, 1, to, time); }
	public static LTDescr rotateZ(GameObject gameObject, float to, float time) { return RotateAxis(gameObject, 2, to, time); }
	static LTDescr RotateAxis(GameObject gameObject, int axis, float to, float time)
	{
		var t = gameObject.transform;
		var d = Push(gameObject, gameObject, time, null, v => { var e = t.eulerAngles; e[axis] = v.x; t.eulerAngles = e; }, LTVec.zero);
		d.read = () => { float f = t.eulerAngles[axis]; d.to = new LTVec(f + DeltaAngle(f, to), 0, 0, 0); return new LTVec(f, 0, 0, 0); };
		return d;
	}
	// Turns by add degrees about the object's own axis, from its rotation at the start.
	public static LTDescr rotateAroundLocal(GameObject gameObject, Vector3 axis, float add, float time)
	{
		var t = gameObject.transform;
		Quaternion start = Quaternion.identity;
		return Push(gameObject, gameObject, time, () => { start = t.localRotation; return LTVec.zero; },
			v => t.localRotation = start * Quaternion.AngleAxis(v.x, axis), new LTVec(add, 0, 0, 0));
	}

	public static LTDescr scale(GameObject gameObject, Vector3 to, float time)
	{
		var t = gameObject.transform;
		return Push(gameObject, gameObject, time, () => V(t.localScale), v => t.localScale = V3(v), V(to));
	}
	public static LTDescr scale(RectTransform rectTrans, Vector3 to, float time)
	{
		return Push(rectTrans.gameObject, rectTrans, time, () => V(rectTrans.localScale), v => rectTrans.localScale = V3(v), V(to));
	}
	public static LTDescr scaleX(GameObject gameObject, float to, float time) { return ScaleAxis(gameObject, 0, to, time); }
	public static LTDescr scaleY(GameObject gameObject, float to, float time) { return ScaleAxis(gameObject, 1, to, time); }
	static LTDescr ScaleAxis(GameObject gameObject, int axis, float to, float time)
	{
		var t = gameObject.transform;
		return Push(gameObject, gameObject, time, () => new LTVec(t.localScale[axis], 0, 0, 0), v => { var s = t.localScale; s[axis] = v.x; t.localScale = s; }, new LTVec(to, 0, 0, 0));
	}

	// Colours and alphas

	static LTDescr Alpha<T>(GameObject go, UnityEngine.Object target, List<T> parts, Func<T, Color> get, Action<T, Color> set, float to, float time)
	{
		return Push(go, target, time, () => new LTVec(parts.Count > 0 ? get(parts[0]).a : 1f, 0, 0, 0),
			v => { foreach (var p in parts) { var c = get(p); c.a = v.x; set(p, c); } }, new LTVec(to, 0, 0, 0));
	}
	static LTDescr Tint<T>(GameObject go, UnityEngine.Object target, List<T> parts, Func<T, Color> get, Action<T, Color> set, Color to, float time)
	{
		return Push(go, target, time, () => parts.Count > 0 ? C(get(parts[0])) : C(to),
			v => { foreach (var p in parts) set(p, Col(v)); }, C(to));
	}
	static List<Graphic> Graphics(RectTransform rectTrans, bool images, bool texts)
	{
		var list = new List<Graphic>();
		foreach (var g in rectTrans.GetComponentsInChildren<Graphic>(true))
			if ((texts && g is Text) || (images && (g is Image || g is RawImage))) list.Add(g);
		return list;
	}

	// The object's and its children's images and texts.
	public static LTDescr alpha(RectTransform rectTrans, float to, float time)
	{
		return Alpha(rectTrans.gameObject, rectTrans, Graphics(rectTrans, true, true), g => g.color, (g, c) => g.color = c, to, time);
	}
	// A world object's renderers' materials (no effect on UI).
	public static LTDescr alpha(GameObject gameObject, float to, float time)
	{
		var parts = new List<Renderer>(gameObject.GetComponents<Renderer>());
		return Alpha(gameObject, gameObject, parts, r => r.material.color, (r, c) => r.material.color = c, to, time);
	}
	public static LTDescr alphaCanvas(CanvasGroup canvasGroup, float to, float time)
	{
		return Push(canvasGroup.gameObject, canvasGroup, time, () => new LTVec(canvasGroup.alpha, 0, 0, 0), v => canvasGroup.alpha = v.x, new LTVec(to, 0, 0, 0));
	}
	public static LTDescr alphaText(RectTransform rectTransform, float to, float time)
	{
		return Alpha(rectTransform.gameObject, rectTransform, Graphics(rectTransform, false, true), g => g.color, (g, c) => g.color = c, to, time);
	}
	public static LTDescr textAlpha(RectTransform rectTransform, float to, float time) { return alphaText(rectTransform, to, time); }
	public static LTDescr colorText(RectTransform rectTransform, Color to, float time)
	{
		return Tint(rectTransform.gameObject, rectTransform, Graphics(rectTransform, false, true), g => g.color, (g, c) => g.color = c, to, time);
	}
	public static LTDescr textColor(RectTransform rectTransform, Color to, float time) { return colorText(rectTransform, to, time); }
	public static LTDescr color(RectTransform rectTrans, Color to, float time)
	{
		return Tint(rectTrans.gameObject, rectTrans, Graphics(rectTrans, true, false), g => g.color, (g, c) => g.color = c, to, time);
	}

	// Values and timers

	public static LTDescr value(GameObject gameObject, float from, float to, float time)
	{
		var d = Push(gameObject, gameObject, time, null, null, new LTVec(to, 0, 0, 0));
		d.from = new LTVec(from, 0, 0, 0);
		return d;
	}
	public static LTDescr value(float from, float to, float time)
	{
		var d = Push(null, null, time, null, null, new LTVec(to, 0, 0, 0));
		d.from = new LTVec(from, 0, 0, 0);
		return d;
	}
	public static LTDescr value(GameObject gameObject, Action<float> callOnUpdate, float from, float to, float time)
	{
		return value(gameObject, from, to, time).setOnUpdate(callOnUpdate);
	}

	// A timer: the given time is its delay, so a later setDelay replaces it.
	[OverloadResolutionPriority(1)]
	public static LTDescr delayedCall(float delayTime, Action callback)
	{
		return Push(null, null, 0f, null, null, LTVec.zero).setDelay(delayTime).setOnComplete(callback);
	}
	public static LTDescr delayedCall(float delayTime, Action<object> callback)
	{
		return Push(null, null, 0f, null, null, LTVec.zero).setDelay(delayTime).setOnComplete(callback);
	}

	// Cancelled tweens never call their onComplete.
	public static void cancel(GameObject gameObject)
	{
		foreach (var d in tweens.ToArray())
			if (d.owner != null && d.owner == gameObject) Remove(d);
	}
	public static void cancelAll()
	{
		foreach (var d in tweens.ToArray()) Remove(d);
	}
}

// The up to four numbers a tween runs between.
internal struct LTVec
{
	public float x, y, z, w;
	public static readonly LTVec zero = new LTVec(0, 0, 0, 0);
	public LTVec(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }
	public static LTVec operator +(LTVec a, LTVec b) { return new LTVec(a.x + b.x, a.y + b.y, a.z + b.z, a.w + b.w); }
	public static LTVec operator -(LTVec a, LTVec b) { return new LTVec(a.x - b.x, a.y - b.y, a.z - b.z, a.w - b.w); }
	public static LTVec operator *(LTVec a, float d) { return new LTVec(a.x * d, a.y * d, a.z * d, a.w * d); }
}
