// Stand-in for the Unity engine's assets: Resources, AssetBundle (a zip of asset files), Caching and the asset classes (TextAsset, Sprite, Texture2D, AudioClip...).
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;

namespace UnityEngine
{
	public class TextAsset : Object
	{
		readonly byte[] data;
		public TextAsset() : this(new byte[0]) { }
		public TextAsset(string text) : this(Encoding.UTF8.GetBytes(text ?? "")) { }
		internal TextAsset(byte[] data) { this.data = data; }
		public byte[] bytes { get { return data; } }
		public string text
		{
			get
			{
				int skip = data.Length >= 3 && data[0] == 0xEF && data[1] == 0xBB && data[2] == 0xBF ? 3 : 0;
				return Encoding.UTF8.GetString(data, skip, data.Length - skip);
			}
		}
		public override string ToString() { return text; }
	}

	public class Texture : Object
	{
		/// <summary>
		/// Every texture built from an image file reports 2 by 2 here, whatever the image's real
		/// size; Unity gives the image's pixel size.
		/// </summary>
		public int width { get; protected set; } = 2;
		public int height { get; protected set; } = 2;
	}
	public enum TextureFormat { Alpha8 = 1, ARGB4444 = 2, RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }
	public class Texture2D : Texture
	{
		public Texture2D() { }
		public Texture2D(int width, int height) { this.width = width; this.height = height; }
		public Texture2D(int width, int height, TextureFormat format, bool mipmap) : this(width, height) { }
		/// <summary>
		/// Copies no pixels; Unity reads them from the active render target into the texture.
		/// </summary>
		public void ReadPixels(Rect source, int destX, int destY) { }
		public void Apply() { }
		/// <summary>
		/// Decodes nothing and keeps the texture's size while always reporting success; Unity
		/// decodes PNG or JPG data into the texture, resizing it, and returns false on bad data.
		/// </summary>
		public bool LoadImage(byte[] data) { return true; }
	}
	public class Sprite : Object
	{
		public Texture2D texture { get; private set; } = new Texture2D();
		public Rect rect { get; private set; } = new Rect(0, 0, 2, 2);
		public Vector2 pivot { get; private set; }
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
		{
			return new Sprite { texture = texture, rect = rect, pivot = pivot, name = texture != null ? texture.name : "" };
		}
	}
	public class AudioClip : Object
	{
		/// <summary>
		/// Every clip lasts one second here, whatever the file holds; Unity gives the clip's real
		/// length.
		/// </summary>
		public float length { get { return 1f; } }
	}
	public class Shader : Object
	{
		/// <summary>
		/// Any name gives a new shader that claims support; Unity returns null for a shader it
		/// cannot find.
		/// </summary>
		public static Shader Find(string name) { return new Shader { name = name }; }
		public bool isSupported { get { return true; } }
	}
	public class Material : Object
	{
		public Shader shader;
		public Color color = Color.white;
		public Texture mainTexture;
		Material() { }
		public Material(Shader shader) { this.shader = shader; }
		/// <summary>
		/// Only the shader, color and main texture are copied, not values given through SetColor or
		/// SetFloat; Unity copies every property of the source.
		/// </summary>
		public Material(Material source) { shader = source.shader; color = source.color; mainTexture = source.mainTexture; }
		readonly Dictionary<string, object> props = new Dictionary<string, object>();
		public void SetColor(string name, Color value) { props[name] = value; if (name == "_Color") color = value; }
		public void SetFloat(string name, float value) { props[name] = value; }
	}
	public class Font : Object { }
	public class RuntimeAnimatorController : Object
	{
		internal string source = "";
		internal List<AnimatorState> states;
		internal List<string> parameters;
		public RuntimeAnimatorController() { }
		internal RuntimeAnimatorController(string text) { source = text; }
	}

	// Turns asset files (Resources/ or a bundle) into asset objects by extension.
	internal static class AssetFiles
	{
		internal static readonly string[] Text = { ".xml", ".txt", ".json", ".bytes", ".csv", ".html", ".htm", ".yaml" };
		internal static readonly string[] Image = { ".png", ".jpg", ".jpeg", ".tga", ".psd" };

		internal static bool IsImage(string file) { return Image.Contains(Path.GetExtension(file).ToLowerInvariant()); }

		// The kind of object a file gives for a wanted type (images give a Sprite unless a Texture is asked for).
		internal static Type KindFor(string file, Type want)
		{
			string ext = Path.GetExtension(file).ToLowerInvariant();
			if (Text.Contains(ext)) return typeof(TextAsset);
			if (Image.Contains(ext)) return want != null && typeof(Texture).IsAssignableFrom(want) ? typeof(Texture2D) : typeof(Sprite);
			switch (ext)
			{
				case ".prefab": return typeof(GameObject);
				case ".controller": return typeof(RuntimeAnimatorController);
				case ".wav": case ".ogg": case ".mp3": return typeof(AudioClip);
				case ".mat": return typeof(Material);
				case ".shader": return typeof(Shader);
				case ".ttf": case ".otf": return typeof(Font);
			}
			return null;
		}

		internal static Object Make(string file, Type kind, Func<byte[]> read)
		{
			string name = Path.GetFileNameWithoutExtension(file);
			Object o;
			if (kind == typeof(TextAsset)) o = new TextAsset(read());
			else if (kind == typeof(Texture2D)) o = new Texture2D();
			else if (kind == typeof(Sprite))
			{
				Texture2D t = new Texture2D { name = name };
				o = Sprite.Create(t, new Rect(0, 0, t.width, t.height), new Vector2(0.5f, 0.5f));
			}
			else if (kind == typeof(GameObject)) o = Prefab(name, Encoding.UTF8.GetString(read()));
			else if (kind == typeof(RuntimeAnimatorController)) o = new RuntimeAnimatorController(Encoding.UTF8.GetString(read()));
			else if (kind == typeof(Material)) o = new Material((Shader)null);
			else o = (Object)Activator.CreateInstance(kind, true);
			o.name = name;
			return o;
		}

		// A prefab placeholder lists component type names, one a line, "Name disabled" for a disabled
		// Behaviour ('#' starts a comment). What the prefab's inspector holds follows in plain lines:
		//   child <Name>            a child object of the root; the component lines after it go on it
		//   set <path> <value...>   a field of the last component, as the inspector sets it: the path is
		//                           field names and list indices joined by '.' (specials.0.hitCount); a
		//                           list or array takes its values space-separated; a GameObject or
		//                           Component value names a child object of the prefab
		static GameObject Prefab(string name, string text)
		{
			GameObject g = new GameObject(name, true), on = g;
			Component last = null;
			List<(Component c, string[] line)> sets = new List<(Component, string[])>();
			foreach (string raw in text.Split('\n'))
			{
				string[] line = raw.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
				if (line.Length == 0 || line[0].StartsWith("#")) continue;
				if (line[0] == "child" && line.Length > 1)
				{
					on = new GameObject(line[1], true);
					on.tr.SetParent(g.tr);
					continue;
				}
				if (line[0] == "set" && line.Length > 2 && last != null) { sets.Add((last, line)); continue; }
				Type t = FindType(line[0]);
				if (t != null && typeof(Component).IsAssignableFrom(t))
				{
					last = on.AddComponent(t);
					if (line.Length > 1 && line[1] == "disabled") ((Behaviour)last).enabled = false;
				}
				else Debug.LogWarning("prefab " + name + ": unknown component type " + line[0]);
			}
			foreach (var (c, line) in sets) SetPath(g, c, line[1].Split('.'), line.Skip(2).ToArray());
			return g;
		}

		static void SetPath(GameObject root, object target, string[] path, string[] values)
		{
			for (int i = 0; i < path.Length; i++)
			{
				System.Reflection.FieldInfo f = target.GetType().GetField(path[i], System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic);
				if (f == null) { Debug.LogWarning("prefab " + root.name + ": no field " + path[i]); return; }
				if (i == path.Length - 1) { f.SetValue(target, Value(root, f.FieldType, values)); return; }
				object v = f.GetValue(target);
				Type ft = f.FieldType;
				Type et = ft.IsArray ? ft.GetElementType() : ft.IsGenericType ? ft.GetGenericArguments()[0] : null;
				if (et != null && i + 1 < path.Length && int.TryParse(path[i + 1], out int idx))
				{
					// A list entry past the end is added, as the inspector grows the list.
					System.Collections.IList list = (System.Collections.IList)(v ?? (ft.IsArray ? Array.CreateInstance(et, 0) : Activator.CreateInstance(ft)));
					if (list.Count <= idx)
					{
						System.Collections.IList grown = ft.IsArray ? Array.CreateInstance(et, idx + 1) : list;
						if (ft.IsArray) for (int k = 0; k < list.Count; k++) grown[k] = list[k];
						for (int k = list.Count; k <= idx; k++)
						{
							object e = et.IsValueType ? Activator.CreateInstance(et) : et == typeof(string) ? "" : Activator.CreateInstance(et, true);
							if (!et.IsValueType && e != null && !(e is string)) Engine.FillBlanks(e, et, null, root, true);
							if (ft.IsArray) grown[k] = e; else grown.Add(e);
						}
						list = grown;
					}
					f.SetValue(target, list);
					i++;
					if (i == path.Length - 1) { list[idx] = Value(root, et, values); return; }
					target = list[idx];
				}
				else
				{
					if (v == null) { v = Activator.CreateInstance(ft, true); Engine.FillBlanks(v, ft, null, root, true); f.SetValue(target, v); }
					target = v;
				}
			}
		}

		static object Value(GameObject root, Type t, string[] values)
		{
			Type et = t.IsArray ? t.GetElementType() : t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>) ? t.GetGenericArguments()[0] : null;
			if (et == null) return One(root, t, string.Join(" ", values));
			System.Collections.IList list = t.IsArray ? Array.CreateInstance(et, values.Length) : (System.Collections.IList)Activator.CreateInstance(t);
			for (int i = 0; i < values.Length; i++)
			{
				if (t.IsArray) list[i] = One(root, et, values[i]);
				else list.Add(One(root, et, values[i]));
			}
			return list;
		}

		static object One(GameObject root, Type t, string v)
		{
			if (t == typeof(string)) return v;
			if (t.IsEnum) return Enum.Parse(t, v);
			if (t == typeof(GameObject)) return root.tr.Find(v).go;
			if (typeof(Component).IsAssignableFrom(t)) return root.tr.Find(v).go.GetComponent(t);
			return Convert.ChangeType(v, t, System.Globalization.CultureInfo.InvariantCulture);
		}

		static readonly Dictionary<string, Type> types = new Dictionary<string, Type>();
		internal static Type FindType(string name)
		{
			if (!types.TryGetValue(name, out Type t)) types[name] = t = Search(name);
			return t;
		}
		static Type Search(string name)
		{
			foreach (var asm in AppDomain.CurrentDomain.GetAssemblies())
			{
				Type t = asm.GetType(name, false);
				if (t != null) return t;
			}
			foreach (var asm in AppDomain.CurrentDomain.GetAssemblies())
			{
				Type[] types;
				try { types = asm.GetTypes(); } catch { continue; }
				Type t = types.FirstOrDefault(x => x.Name == name);
				if (t != null) return t;
			}
			return null;
		}

		internal static bool Fits(Type kind, Type want) { return kind != null && (want == null || want.IsAssignableFrom(kind)); }
	}

	public static class Resources
	{
		static Dictionary<string, Object> cache = new Dictionary<string, Object>();
		static string listedRoot;
		static string[] listed;
		internal static void ClearCache() { cache.Clear(); listed = null; }

		static IEnumerable<string> Files(string under)
		{
			string root = EngineHost.ResourcesRoot;
			if (listed != null && listedRoot == root) return listed;
			listedRoot = root;
			if (!Directory.Exists(root)) return listed = new string[0];
			return listed = Directory.GetFiles(root, "*", SearchOption.AllDirectories).OrderBy(f => f, StringComparer.Ordinal)
				.Select(f => Path.GetRelativePath(root, f).Replace('\\', '/'))
				.Where(r => !r.EndsWith(".meta")).ToArray();
		}
		static string NoExt(string rel)
		{
			string dir = Path.GetDirectoryName(rel)?.Replace('\\', '/');
			string n = Path.GetFileNameWithoutExtension(rel);
			return string.IsNullOrEmpty(dir) ? n : dir + "/" + n;
		}
		static Object Get(string rel, Type want)
		{
			Type kind = AssetFiles.KindFor(rel, want);
			if (!AssetFiles.Fits(kind, want)) return null;
			string key = rel + "|" + kind.Name;
			if (!cache.TryGetValue(key, out Object o) || o.destroyed)
				cache[key] = o = AssetFiles.Make(rel, kind, () => File.ReadAllBytes(Path.Combine(EngineHost.ResourcesRoot, rel)));
			return o;
		}

		public static Object Load(string path) { return Load(path, typeof(Object)); }
		public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }
		public static Object Load(string path, Type systemTypeInstance)
		{
			path = path.Trim('/');
			foreach (string rel in Files(""))
				if (string.Equals(NoExt(rel), path, StringComparison.OrdinalIgnoreCase))
				{
					// With no type, or Object, an image file comes back as a Sprite; Unity returns
					// the Texture2D, which is the main asset of an image file.
					Object o = Get(rel, systemTypeInstance == typeof(Object) ? null : systemTypeInstance);
					if (o != null) return o;
				}
			return null;
		}
		public static Object[] LoadAll(string path) { return LoadAll(path, typeof(Object)); }
		public static T[] LoadAll<T>(string path) where T : Object { return LoadAll(path, typeof(T)).Cast<T>().ToArray(); }
		public static Object[] LoadAll(string path, Type systemTypeInstance)
		{
			path = path.Trim('/');
			Type want = systemTypeInstance == typeof(Object) ? null : systemTypeInstance;
			List<Object> res = new List<Object>();
			foreach (string rel in Files(""))
			{
				string n = NoExt(rel);
				if (path.Length > 0 && !string.Equals(n, path, StringComparison.OrdinalIgnoreCase) && !rel.StartsWith(path + "/", StringComparison.OrdinalIgnoreCase)) continue;
				Object o = Get(rel, want);
				if (o != null) res.Add(o);
			}
			return res.ToArray();
		}
		/// <summary>
		/// The operation is finished before it is returned; Unity unloads in the background and
		/// completes it later.
		/// </summary>
		public static AsyncOperation UnloadUnusedAssets() { AsyncOperation op = new AsyncOperation(); op.Complete(); return op; }
		/// <summary>
		/// Does nothing; in Unity the asset's memory is freed until it is loaded again.
		/// </summary>
		public static void UnloadAsset(Object assetToUnload) { }
	}

	public class AssetBundle : Object
	{
		readonly Dictionary<string, byte[]> entries = new Dictionary<string, byte[]>(StringComparer.OrdinalIgnoreCase);
		readonly Dictionary<string, Object> made = new Dictionary<string, Object>();

		internal static AssetBundle FromBytes(string name, byte[] zip)
		{
			AssetBundle b = new AssetBundle { name = name };
			using (ZipArchive z = new ZipArchive(new MemoryStream(zip), ZipArchiveMode.Read))
				foreach (ZipArchiveEntry e in z.Entries)
				{
					if (e.FullName.EndsWith("/") || e.FullName.EndsWith(".meta")) continue;
					using (Stream s = e.Open())
					{
						MemoryStream m = new MemoryStream();
						s.CopyTo(m);
						b.entries[e.FullName.Replace('\\', '/')] = m.ToArray();
					}
				}
			return b;
		}
		public static AssetBundle LoadFromFile(string path)
		{
			if (!File.Exists(path)) { Debug.LogError("Unable to open archive file: " + path); return null; }
			return FromBytes(Path.GetFileName(path), File.ReadAllBytes(path));
		}

		string Entry(string name)
		{
			foreach (string k in entries.Keys)
				if (string.Equals(k, name, StringComparison.OrdinalIgnoreCase)
					|| string.Equals(Path.GetFileNameWithoutExtension(k), name, StringComparison.OrdinalIgnoreCase)
					|| string.Equals(Path.GetFileName(k), name, StringComparison.OrdinalIgnoreCase)
					|| string.Equals(k.Substring(0, k.Length - Path.GetExtension(k).Length), name, StringComparison.OrdinalIgnoreCase))
					return k;
			return null;
		}
		Object Make(string entry, Type want)
		{
			Type kind = AssetFiles.KindFor(entry, want);
			if (!AssetFiles.Fits(kind, want)) return null;
			string key = entry + "|" + kind.Name;
			if (!made.TryGetValue(key, out Object o) || o.destroyed)
				made[key] = o = AssetFiles.Make(entry, kind, () => entries[entry]);
			return o;
		}

		public bool Contains(string name) { return Entry(name) != null; }
		public Object LoadAsset(string name) { return LoadAsset(name, typeof(Object)); }
		public T LoadAsset<T>(string name) where T : Object { return (T)LoadAsset(name, typeof(T)); }
		public Object LoadAsset(string name, Type type)
		{
			string e = Entry(name);
			return e == null ? null : Make(e, type == typeof(Object) ? null : type);
		}
		public Object[] LoadAllAssets() { return LoadAllAssets(typeof(Object)); }
		public T[] LoadAllAssets<T>() where T : Object { return LoadAllAssets(typeof(T)).Cast<T>().ToArray(); }
		public Object[] LoadAllAssets(Type type)
		{
			Type want = type == typeof(Object) ? null : type;
			return entries.Keys.OrderBy(k => k, StringComparer.Ordinal).Select(k => Make(k, want)).Where(o => o != null).ToArray();
		}
		public void Unload(bool unloadAllLoadedObjects)
		{
			if (unloadAllLoadedObjects) foreach (Object o in made.Values) o.destroyed = true;
			made.Clear();
			destroyed = true;
		}
	}

	public static class Caching
	{
		public static bool ready { get { return true; } }
		public static int expirationDelay = 150 * 24 * 3600;
		internal static string Folder { get { return Path.Combine(EngineHost.PersistentDataPath, "UnityCache"); } }
		internal static string FileFor(string url, int version)
		{
			string key = Convert.ToHexString(System.Security.Cryptography.SHA1.HashData(Encoding.UTF8.GetBytes(url))).ToLowerInvariant();
			return Path.Combine(Folder, key, version.ToString());
		}
		public static bool IsVersionCached(string url, int version) { return File.Exists(FileFor(url, version)); }
	}
}
