// Stand-in for the Unity engine's Transform and RectTransform: hierarchy, local/world position, rotation, scale, UI rect values.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum Space { World, Self }

	public class Transform : Component, IEnumerable
	{
		internal Transform parentT;
		internal readonly List<Transform> children = new List<Transform>();
		Vector3 lpos;
		Quaternion lrot = Quaternion.identity;
		Vector3 lscale = Vector3.one;
		Vector3? eulerHint;
		public bool hasChanged;

		public Vector3 localPosition { get { return lpos; } set { lpos = value; hasChanged = true; } }
		public Quaternion localRotation { get { return lrot; } set { lrot = value; eulerHint = null; hasChanged = true; } }
		public Vector3 localScale { get { return lscale; } set { lscale = value; hasChanged = true; } }
		public Vector3 localEulerAngles
		{
			get { return eulerHint ?? lrot.eulerAngles; }
			set { lrot = Quaternion.Euler(value); eulerHint = value; hasChanged = true; }
		}

		public Vector3 position
		{
			get { return parentT == null ? lpos : parentT.TransformPoint(lpos); }
			set { localPosition = parentT == null ? value : parentT.InverseTransformPoint(value); }
		}
		public Quaternion rotation
		{
			get { return parentT == null ? lrot : parentT.rotation * lrot; }
			set { localRotation = parentT == null ? value : Quaternion.Inverse(parentT.rotation) * value; }
		}
		public Vector3 eulerAngles
		{
			get { return parentT == null ? localEulerAngles : rotation.eulerAngles; }
			set { if (parentT == null) localEulerAngles = value; else rotation = Quaternion.Euler(value); }
		}
		public Vector3 lossyScale
		{
			get { return parentT == null ? lscale : Vector3.Scale(parentT.lossyScale, lscale); }
		}
		public Vector3 forward { get { return rotation * Vector3.forward; } set { rotation = Quaternion.LookRotation(value); } }
		public Vector3 up { get { return rotation * Vector3.up; } set { rotation = Quaternion.FromToRotation(Vector3.up, value); } }
		public Vector3 right { get { return rotation * Vector3.right; } set { rotation = Quaternion.FromToRotation(Vector3.right, value); } }

		public Vector3 TransformPoint(Vector3 p)
		{
			Vector3 v = lpos + lrot * Vector3.Scale(lscale, p);
			return parentT == null ? v : parentT.TransformPoint(v);
		}
		public Vector3 TransformPoint(float x, float y, float z) { return TransformPoint(new Vector3(x, y, z)); }
		public Vector3 TransformDirection(Vector3 d) { return rotation * d; }
		public Vector3 InverseTransformPoint(Vector3 p)
		{
			if (parentT != null) p = parentT.InverseTransformPoint(p);
			Vector3 v = Quaternion.Inverse(lrot) * (p - lpos);
			return new Vector3(Div(v.x, lscale.x), Div(v.y, lscale.y), Div(v.z, lscale.z));
		}
		public Vector3 InverseTransformPoint(float x, float y, float z) { return InverseTransformPoint(new Vector3(x, y, z)); }
		static float Div(float a, float b) { return b == 0 ? 0 : a / b; }

		public void Rotate(Vector3 euler) { Rotate(euler, Space.Self); }
		public void Rotate(Vector3 euler, Space space)
		{
			Quaternion q = Quaternion.Euler(euler);
			if (space == Space.Self) localRotation = lrot * q;
			else rotation = q * rotation;
		}
		public void Rotate(float x, float y, float z) { Rotate(new Vector3(x, y, z)); }
		public void Rotate(float x, float y, float z, Space space) { Rotate(new Vector3(x, y, z), space); }
		public void Rotate(Vector3 axis, float angle) { Rotate(axis, angle, Space.Self); }
		public void Rotate(Vector3 axis, float angle, Space space)
		{
			if (space == Space.Self) localRotation = lrot * Quaternion.AngleAxis(angle, axis);
			else rotation = Quaternion.AngleAxis(angle, axis) * rotation;
		}
		public void RotateAround(Vector3 point, Vector3 axis, float angle)
		{
			Quaternion q = Quaternion.AngleAxis(angle, axis);
			position = point + q * (position - point);
			rotation = q * rotation;
		}
		public void LookAt(Transform target) { LookAt(target.position, Vector3.up); }
		public void LookAt(Transform target, Vector3 worldUp) { LookAt(target.position, worldUp); }
		public void LookAt(Vector3 worldPosition) { LookAt(worldPosition, Vector3.up); }
		public void LookAt(Vector3 worldPosition, Vector3 worldUp)
		{
			Vector3 d = worldPosition - position;
			if (d.sqrMagnitude > 1e-10f) rotation = Quaternion.LookRotation(d, worldUp);
		}

		public Transform parent { get { return parentT; } set { SetParent(value, true); } }
		public Transform root { get { Transform t = this; while (t.parentT != null) t = t.parentT; return t; } }
		public int childCount { get { return children.Count; } }
		public void SetParent(Transform p) { SetParent(p, true); }
		public void SetParent(Transform p, bool worldPositionStays)
		{
			if (p == parentT) return;
			for (Transform t = p; t != null; t = t.parentT) if (t == this) return;
			bool was = go.activeInHierarchy;
			Vector3 wp = position, ws = lossyScale; Quaternion wr = rotation;
			parentT?.children.Remove(this);
			parentT = p;
			p?.children.Add(this);
			if (worldPositionStays)
			{
				position = wp; rotation = wr;
				Vector3 ps = p == null ? Vector3.one : p.lossyScale;
				localScale = new Vector3(Div(ws.x, ps.x), Div(ws.y, ps.y), Div(ws.z, ps.z));
			}
			bool now = go.activeInHierarchy;
			if (!was && now) Engine.Activate(go);
			else if (was && !now) Engine.Deactivate(go);
		}
		public void DetachChildren() { foreach (Transform c in children.ToArray()) c.SetParent(null); }

		/// <summary>
		/// An index at or past childCount adds blank children, named by the count at each step,
		/// until that index exists, so only a negative index throws here; Unity throws "Transform
		/// child out of bounds" for any index outside the children.
		/// </summary>
		public Transform GetChild(int index)
		{
			if (index < 0) throw new UnityException("Transform child out of bounds");
			while (children.Count <= index) Engine.BlankChild(go, "GameObject (" + children.Count + ")");
			return children[index];
		}
		/// <summary>
		/// When a path step names no existing child, this stub adds a blank child of that name and
		/// goes on from it, so it never returns null; Unity's Find returns null when any step is
		/// missing.
		/// </summary>
		public Transform Find(string path)
		{
			Transform t = this;
			foreach (string part in path.Split('/'))
			{
				if (part.Length == 0) continue;
				Transform next = t.children.Find(c => c.name == part);
				t = next ?? Engine.BlankChild(t.go, part).transform;
			}
			return t;
		}
		internal Transform FindExisting(string path)
		{
			Transform t = this;
			foreach (string part in path.Split('/'))
			{
				if (part.Length == 0) continue;
				t = t.children.Find(c => c.name == part);
				if (t == null) return null;
			}
			return t;
		}
		public int GetSiblingIndex() { return parentT == null ? 0 : parentT.children.IndexOf(this); }
		public void SetSiblingIndex(int index)
		{
			if (parentT == null) return;
			List<Transform> l = parentT.children;
			l.Remove(this);
			l.Insert(Math.Max(0, Math.Min(index, l.Count)), this);
		}
		public void SetAsFirstSibling() { SetSiblingIndex(0); }
		public void SetAsLastSibling() { SetSiblingIndex(int.MaxValue); }
		public IEnumerator GetEnumerator() { return children.ToArray().GetEnumerator(); }

		internal void CopyLocal(Transform o)
		{
			lpos = o.lpos; lrot = o.lrot; lscale = o.lscale; eulerHint = o.eulerHint;
		}
	}

	public class RectTransform : Transform
	{
		public Vector2 anchorMin = new Vector2(0.5f, 0.5f);
		public Vector2 anchorMax = new Vector2(0.5f, 0.5f);
		public Vector2 pivot = new Vector2(0.5f, 0.5f);
		public Vector2 sizeDelta = new Vector2(100f, 100f);

		/// <summary>
		/// Here anchoredPosition is just localPosition's x and y, whatever the anchors are; in
		/// Unity it is measured from the anchor reference point, so the two agree only when the
		/// anchors sit at the parent's pivot.
		/// </summary>
		public Vector2 anchoredPosition
		{
			get { Vector3 p = localPosition; return new Vector2(p.x, p.y); }
			set { localPosition = new Vector3(value.x, value.y, localPosition.z); }
		}
		public Vector3 anchoredPosition3D { get { return localPosition; } set { localPosition = value; } }
		Vector2 ParentSize()
		{
			RectTransform p = parentT as RectTransform;
			if (p == null) return new Vector2(Screen.width, Screen.height);
			Rect r = p.rect;
			return new Vector2(r.width, r.height);
		}
		public Rect rect
		{
			get
			{
				float w = sizeDelta.x, h = sizeDelta.y;
				if (anchorMin.x != anchorMax.x || anchorMin.y != anchorMax.y)
				{
					Vector2 ps = ParentSize();
					w += ps.x * (anchorMax.x - anchorMin.x);
					h += ps.y * (anchorMax.y - anchorMin.y);
				}
				return new Rect(-pivot.x * w, -pivot.y * h, w, h);
			}
		}
		public Vector2 offsetMin
		{
			get { Vector2 a = anchoredPosition; return new Vector2(a.x - sizeDelta.x * pivot.x, a.y - sizeDelta.y * pivot.y); }
			set
			{
				Vector2 o = offsetMin, d = new Vector2(value.x - o.x, value.y - o.y);
				sizeDelta = new Vector2(sizeDelta.x - d.x, sizeDelta.y - d.y);
				Vector2 a = anchoredPosition;
				anchoredPosition = new Vector2(a.x + d.x * (1 - pivot.x), a.y + d.y * (1 - pivot.y));
			}
		}
		public Vector2 offsetMax
		{
			get { Vector2 a = anchoredPosition; return new Vector2(a.x + sizeDelta.x * (1 - pivot.x), a.y + sizeDelta.y * (1 - pivot.y)); }
			set
			{
				Vector2 o = offsetMax, d = new Vector2(value.x - o.x, value.y - o.y);
				sizeDelta = new Vector2(sizeDelta.x + d.x, sizeDelta.y + d.y);
				Vector2 a = anchoredPosition;
				anchoredPosition = new Vector2(a.x + d.x * pivot.x, a.y + d.y * pivot.y);
			}
		}
		internal void CopyRect(RectTransform o)
		{
			anchorMin = o.anchorMin; anchorMax = o.anchorMax; pivot = o.pivot; sizeDelta = o.sizeDelta;
		}
	}

	public class UnityException : Exception
	{
		public UnityException() { }
		public UnityException(string message) : base(message) { }
	}
}
