// Stand-in for the SimpleJSON library (the old API with Childs): a JSON tree read through System.Text.Json and written back as JSON text.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.Json;

namespace SimpleJSON
{
	public static class JSON
	{
		public static JSONNode Parse(string aJSON)
		{
			return JSONNode.Parse(aJSON);
		}
	}

	public class JSONNode
	{
		public virtual JSONNode this[int aIndex] { get { return new JSONMissing(); } set { } }
		public virtual JSONNode this[string aKey] { get { return new JSONMissing(); } set { } }
		public virtual string Value { get { return ""; } set { } }
		public virtual int Count { get { return 0; } }
		public virtual IEnumerable<JSONNode> Childs { get { yield break; } }

		public virtual void Add(string aKey, JSONNode aItem) { }
		public virtual void Add(JSONNode aItem) { Add("", aItem); }
		public virtual JSONNode Remove(string aKey) { return null; }

		public virtual int AsInt
		{
			get { int v; return int.TryParse(Value, NumberStyles.Integer, CultureInfo.InvariantCulture, out v) ? v : 0; }
			set { Value = value.ToString(CultureInfo.InvariantCulture); }
		}
		public virtual float AsFloat
		{
			get { float v; return float.TryParse(Value, NumberStyles.Float, CultureInfo.InvariantCulture, out v) ? v : 0f; }
			set { Value = value.ToString("R", CultureInfo.InvariantCulture); }
		}
		public virtual double AsDouble
		{
			get { double v; return double.TryParse(Value, NumberStyles.Float, CultureInfo.InvariantCulture, out v) ? v : 0.0; }
			set { Value = value.ToString("R", CultureInfo.InvariantCulture); }
		}
		public virtual bool AsBool
		{
			get
			{
				bool b; double d;
				if (bool.TryParse(Value, out b)) return b;
				// A number counts as true unless it is zero, and the text null counts as false;
				// the library tries only bool parsing and takes any other non-empty text as true,
				// so "0" reads true there.
				if (double.TryParse(Value, NumberStyles.Float, CultureInfo.InvariantCulture, out d)) return d != 0;
				return !string.IsNullOrEmpty(Value) && Value != "null";
			}
			set { Value = value ? "true" : "false"; }
		}
		public virtual JSONArray AsArray { get { return this as JSONArray; } }
		public virtual JSONClass AsObject { get { return this as JSONClass; } }

		internal virtual void Write(StringBuilder sb) { }

		public override string ToString()
		{
			var sb = new StringBuilder();
			Write(sb);
			return sb.ToString();
		}

		public static implicit operator JSONNode(string s) { return new JSONData(s); }
		public static implicit operator string(JSONNode d) { return (object)d == null ? null : d.Value; }

		public static bool operator ==(JSONNode a, object b)
		{
			if (b == null && a is JSONMissing) return true;
			return ReferenceEquals(a, b);
		}
		public static bool operator !=(JSONNode a, object b) { return !(a == b); }
		public override bool Equals(object obj) { return ReferenceEquals(this, obj); }
		public override int GetHashCode() { return base.GetHashCode(); }

		// Blank or whitespace text gives null, as the library does when it finds no JSON value.
		public static JSONNode Parse(string aJSON)
		{
			if (string.IsNullOrWhiteSpace(aJSON)) return null;
			using (var doc = JsonDocument.Parse(aJSON, new JsonDocumentOptions { AllowTrailingCommas = true, CommentHandling = JsonCommentHandling.Skip }))
				return From(doc.RootElement);
		}

		static JSONNode From(JsonElement e)
		{
			switch (e.ValueKind)
			{
				case JsonValueKind.Object:
					var c = new JSONClass();
					foreach (var p in e.EnumerateObject()) c.Add(p.Name, From(p.Value));
					return c;
				case JsonValueKind.Array:
					var a = new JSONArray();
					foreach (var item in e.EnumerateArray()) a.Add(From(item));
					return a;
				case JsonValueKind.String:
					return new JSONData(e.GetString());
				default:
					return new JSONData(e.GetRawText(), false);
			}
		}

		internal static void Quote(StringBuilder sb, string s)
		{
			sb.Append('"');
			foreach (char ch in s)
			{
				switch (ch)
				{
					case '"': sb.Append("\\\""); break;
					case '\\': sb.Append("\\\\"); break;
					case '\n': sb.Append("\\n"); break;
					case '\r': sb.Append("\\r"); break;
					case '\t': sb.Append("\\t"); break;
					case '\b': sb.Append("\\b"); break;
					case '\f': sb.Append("\\f"); break;
					default:
						if (ch < ' ') sb.Append("\\u").Append(((int)ch).ToString("x4"));
						else sb.Append(ch);
						break;
				}
			}
			sb.Append('"');
		}
	}

	public class JSONArray : JSONNode, IEnumerable
	{
		private readonly List<JSONNode> m_List = new List<JSONNode>();

		public override JSONNode this[int aIndex]
		{
			get { return aIndex < 0 || aIndex >= m_List.Count ? new JSONMissing() : m_List[aIndex]; }
			set { if (aIndex < 0 || aIndex >= m_List.Count) m_List.Add(value); else m_List[aIndex] = value; }
		}
		public override JSONNode this[string aKey]
		{
			get { return new JSONMissing(); }
			set { m_List.Add(value); }
		}
		public override int Count { get { return m_List.Count; } }
		/// <summary>
		/// A copy is walked, so the array may change inside a foreach over Childs; the library
		/// yields from the live list, where such a change throws.
		/// </summary>
		public override IEnumerable<JSONNode> Childs { get { return m_List.ToList(); } }
		public override void Add(string aKey, JSONNode aItem) { m_List.Add(aItem); }
		public override JSONNode Remove(string aKey) { return null; }
		public IEnumerator GetEnumerator() { return m_List.ToList().GetEnumerator(); }

		internal override void Write(StringBuilder sb)
		{
			sb.Append('[');
			for (int i = 0; i < m_List.Count; i++)
			{
				if (i > 0) sb.Append(',');
				m_List[i].Write(sb);
			}
			sb.Append(']');
		}
	}

	public class JSONClass : JSONNode, IEnumerable
	{
		private readonly List<KeyValuePair<string, JSONNode>> m_Dict = new List<KeyValuePair<string, JSONNode>>();

		int IndexOf(string aKey)
		{
			for (int i = 0; i < m_Dict.Count; i++) if (m_Dict[i].Key == aKey) return i;
			return -1;
		}

		public override JSONNode this[string aKey]
		{
			get { int i = IndexOf(aKey); return i < 0 ? new JSONMissing() : m_Dict[i].Value; }
			set { Add(aKey, value); }
		}
		public override JSONNode this[int aIndex]
		{
			get { return aIndex < 0 || aIndex >= m_Dict.Count ? new JSONMissing() : m_Dict[aIndex].Value; }
			set { if (aIndex >= 0 && aIndex < m_Dict.Count) m_Dict[aIndex] = new KeyValuePair<string, JSONNode>(m_Dict[aIndex].Key, value); }
		}
		public override int Count { get { return m_Dict.Count; } }
		public override IEnumerable<JSONNode> Childs { get { return m_Dict.Select(p => p.Value).ToList(); } }

		public override void Add(string aKey, JSONNode aItem)
		{
			if (aKey == null) aKey = "";
			int i = IndexOf(aKey);
			// A null or empty key always appends another entry under "", which Write emits as
			// such; the library stores that item under a new Guid key instead.
			if (i >= 0 && aKey != "") m_Dict[i] = new KeyValuePair<string, JSONNode>(aKey, aItem);
			else m_Dict.Add(new KeyValuePair<string, JSONNode>(aKey, aItem));
		}
		public override JSONNode Remove(string aKey)
		{
			int i = IndexOf(aKey);
			if (i < 0) return null;
			var n = m_Dict[i].Value;
			m_Dict.RemoveAt(i);
			return n;
		}
		public IEnumerator GetEnumerator() { return m_Dict.ToList().GetEnumerator(); }

		internal override void Write(StringBuilder sb)
		{
			sb.Append('{');
			for (int i = 0; i < m_Dict.Count; i++)
			{
				if (i > 0) sb.Append(',');
				Quote(sb, m_Dict[i].Key);
				sb.Append(':');
				m_Dict[i].Value.Write(sb);
			}
			sb.Append('}');
		}
	}

	// A scalar: a string, or the token text of a number, true, false or null.
	public class JSONData : JSONNode
	{
		private string m_Data;
		private bool m_IsString;

		public JSONData(string aData) { m_Data = aData ?? ""; m_IsString = true; }
		internal JSONData(string aToken, bool aIsString) { m_Data = aToken; m_IsString = aIsString; }
		public JSONData(int aData) { AsInt = aData; }
		public JSONData(float aData) { AsFloat = aData; }
		public JSONData(double aData) { AsDouble = aData; }
		public JSONData(bool aData) { AsBool = aData; }

		public override string Value
		{
			get { return m_Data; }
			set { m_Data = value ?? ""; m_IsString = true; }
		}
		public override int AsInt { set { m_Data = value.ToString(CultureInfo.InvariantCulture); m_IsString = false; } }
		public override float AsFloat { set { m_Data = value.ToString("R", CultureInfo.InvariantCulture); m_IsString = false; } }
		public override double AsDouble { set { m_Data = value.ToString("R", CultureInfo.InvariantCulture); m_IsString = false; } }
		public override bool AsBool { set { m_Data = value ? "true" : "false"; m_IsString = false; } }

		internal override void Write(StringBuilder sb)
		{
			// Values read as numbers, true, false or null, or set through the As setters, are
			// written bare; the library quotes every value.
			if (m_IsString) Quote(sb, m_Data);
			else sb.Append(m_Data);
		}
	}

	// What a missing key or index gives: equal to null, reads as "", 0, false or an empty array, and writes as "".
	internal class JSONMissing : JSONNode
	{
		public override JSONArray AsArray { get { return new JSONArray(); } }
		public override string ToString() { return ""; }
	}
}
