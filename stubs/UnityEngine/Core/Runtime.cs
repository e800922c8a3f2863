// Stand-in for the Unity engine's runtime services: Time, coroutine yields, scenes, Application, Debug, PlayerPrefs, Input, Screen, settings, attributes.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	/// <summary>
	/// Time advances by a fixed step of 1/30 second times timeScale on each engine frame, not by
	/// the real elapsed time as in Unity. The other types here mostly give fixed values or keep a
	/// setting without acting on it. PlayerPrefs loads a tab-separated file in the persistent data
	/// folder on first use. Scene loads are handed to the engine as requests.
	/// </summary>
	public static class Time
	{
		public const float Step = 1f / 30f;
		static float _timeScale = 1f;
		public static float time { get; private set; }
		public static float deltaTime { get; private set; }
		public static float unscaledTime { get; private set; }
		public static float unscaledDeltaTime { get; private set; }
		public static float timeSinceLevelLoad { get { return time - levelStart; } }
		public static int frameCount { get; private set; }
		public static float timeScale { get { return _timeScale; } set { _timeScale = Math.Max(0f, value); } }
		static float levelStart;

		internal static void Advance()
		{
			frameCount++;
			deltaTime = Step * _timeScale;
			unscaledDeltaTime = Step;
			time += deltaTime;
			unscaledTime += Step;
		}
		internal static void LevelLoaded() { levelStart = time; }
		internal static void ResetClock()
		{
			time = 0; deltaTime = 0; unscaledTime = 0; unscaledDeltaTime = 0; frameCount = 0; levelStart = 0; _timeScale = 1f;
		}
	}

	public class YieldInstruction { }

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		internal System.Collections.IEnumerator routine;
		internal string methodName;
		internal bool done, eof;
		internal int resumeFrame;
		internal float until = float.MinValue, untilReal = float.MinValue;
		internal Func<bool> wait;
		internal Coroutine waiter;
		internal Coroutine() { }
		internal void Stop() { done = true; Engine.coroutines.Remove(this); }
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}
	public sealed class WaitForEndOfFrame : YieldInstruction { }

	public abstract class CustomYieldInstruction : System.Collections.IEnumerator
	{
		public abstract bool keepWaiting { get; }
		public object Current { get { return null; } }
		public bool MoveNext() { return keepWaiting; }
		public void Reset() { }
	}

	public class AsyncOperation : YieldInstruction
	{
		bool done;
		public bool isDone { get { return done; } }
		public bool allowSceneActivation = true;
		internal void Complete() { done = true; }
	}

	public enum RuntimePlatform { Android = 11 }

	public static class Application
	{
		public static string persistentDataPath { get { return EngineHost.PersistentDataPath; } }
		public static string streamingAssetsPath { get { return Path.Combine(AppContext.BaseDirectory, "StreamingAssets"); } }
		public static string version { get; set; } = "1.0.0";
		/// <summary>
		/// This is always Android, whatever the host actually runs on, whereas Unity reports the
		/// real platform.
		/// </summary>
		public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
		public static int targetFrameRate = 30;
		/// <summary>
		/// This only logs the URL and opens nothing, whereas Unity opens it in the browser.
		/// </summary>
		public static void OpenURL(string url) { Debug.Log("OpenURL " + url); }
		public static void LoadLevel(string name) { SceneManager.LoadScene(name); }
		public static AsyncOperation LoadLevelAsync(string name) { return SceneManager.LoadSceneAsync(name); }
	}

	public static class Debug
	{
		static void Write(string kind, object message)
		{
			string s = message == null ? "Null" : message.ToString();
			Console.Out.WriteLine(kind + s.Replace("\r", "").Replace("\n", " | "));
		}
		public static void Log(object message) { Write("", message); }
		public static void Log(object message, Object context) { Write("", message); }
		public static void LogWarning(object message) { Write("Warning: ", message); }
		public static void LogError(object message) { Write("Error: ", message); }
		// The exception on one line, then its stack, as the player's log has it.
		public static void LogException(Exception exception) { Console.Out.WriteLine(exception.GetType().Name + ": " + exception.Message + "\n" + exception.StackTrace); }
	}

	public static class PlayerPrefs
	{
		static Dictionary<string, string> values;
		static string FilePath { get { return Path.Combine(EngineHost.PersistentDataPath, "playerprefs.txt"); } }
		internal static void Unload() { values = null; }
		static Dictionary<string, string> V
		{
			get
			{
				if (values != null) return values;
				values = new Dictionary<string, string>();
				if (File.Exists(FilePath))
					foreach (string line in File.ReadAllLines(FilePath))
					{
						int i = line.IndexOf('\t');
						if (i > 0) values[Uri.UnescapeDataString(line.Substring(0, i))] = Uri.UnescapeDataString(line.Substring(i + 1));
					}
				return values;
			}
		}
		public static void Save()
		{
			File.WriteAllLines(FilePath, V.Select(kv => Uri.EscapeDataString(kv.Key) + "\t" + Uri.EscapeDataString(kv.Value)));
		}
		/// <summary>
		/// Every set writes the whole file at once, whereas Unity keeps changes in memory until
		/// Save is called or the application quits.
		/// </summary>
		static void Set(string key, string v) { V[key] = v; Save(); }
		public static void SetFloat(string key, float value) { Set(key, "f" + value.ToString("R", System.Globalization.CultureInfo.InvariantCulture)); }
		public static float GetFloat(string key) { return GetFloat(key, 0f); }
		public static float GetFloat(string key, float defaultValue)
		{
			return V.TryGetValue(key, out string v) && v[0] == 'f' && float.TryParse(v.Substring(1), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out float r) ? r : defaultValue;
		}
		public static string GetString(string key) { return GetString(key, ""); }
		public static string GetString(string key, string defaultValue)
		{
			return V.TryGetValue(key, out string v) && v[0] == 's' ? v.Substring(1) : defaultValue;
		}
	}

	public enum KeyCode { Escape = 27 }
	public struct Touch
	{
		public Vector2 position { get; set; }
		public Vector2 deltaPosition { get; set; }
	}

	public static class Input
	{
		/// <summary>
		/// There is never a touch, and key and axis queries below always report nothing. Only the
		/// host-made mouse press in the frame fields changes input, whereas Unity reads the real
		/// devices.
		/// </summary>
		public static int touchCount { get { return 0; } }
		public static Touch[] touches { get { return new Touch[0]; } }
		public static Touch GetTouch(int index) { throw new ArgumentOutOfRangeException("index", "Index out of bounds."); }
		public static Vector3 mousePosition { get { return Vector3.zero; } }
		public static bool GetKeyUp(KeyCode key) { return false; }
		// A touch the host makes on an object: pressed in the next frame, released in the one after.
		internal static GameObject touched;
		internal static int downFrame = -1, upFrame = -1;
		public static bool GetMouseButton(int button) { return button == 0 && Time.frameCount >= downFrame && Time.frameCount < upFrame; }
		public static bool GetMouseButtonDown(int button) { return button == 0 && Time.frameCount == downFrame; }
		public static bool GetMouseButtonUp(int button) { return button == 0 && Time.frameCount == upFrame; }
		public static float GetAxis(string name) { return 0f; }
	}

	public struct Resolution
	{
		public int width { get; set; }
		public int height { get; set; }
	}
	public static class SleepTimeout { public const int NeverSleep = -1; public const int SystemSetting = -2; }

	public static class Screen
	{
		public static int width { get; private set; } = 1280;
		public static int height { get; private set; } = 720;
		public static int sleepTimeout = SleepTimeout.SystemSetting;
		public static Resolution currentResolution { get { return new Resolution { width = width, height = height }; } }
		public static void SetResolution(int w, int h, bool fullscreen) { width = w; height = h; }
	}

	public enum ShadowResolution { Low, Medium, High }
	public static class QualitySettings
	{
		static int level = 2;
		public static int shadowCascades = 4;
		public static int maximumLODLevel;
		public static bool realtimeReflectionProbes = true;
		public static ShadowResolution shadowResolution = ShadowResolution.High;
		public static int masterTextureLimit;
		/// <summary>
		/// This only stores the index and changes none of the settings, whereas Unity applies the
		/// chosen quality level.
		/// </summary>
		public static void SetQualityLevel(int index) { level = index; }
		public static void SetQualityLevel(int index, bool applyExpensiveChanges) { level = index; }
	}

	public static class SystemInfo
	{
		/// <summary>
		/// These are fixed numbers, whereas Unity reports the device's real memory sizes.
		/// </summary>
		public static int systemMemorySize { get { return 4096; } }
		public static int graphicsMemorySize { get { return 1024; } }
		public static bool supportsImageEffects { get { return true; } }
	}

	[AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
	[AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
	[AttributeUsage(AttributeTargets.Field, AllowMultiple = true)] public class PropertyAttribute : Attribute { }
	public class HeaderAttribute : PropertyAttribute { public readonly string header; public HeaderAttribute(string header) { this.header = header; } }
	public sealed class RangeAttribute : PropertyAttribute { public readonly float min, max; public RangeAttribute(float min, float max) { this.min = min; this.max = max; } }
	public class TooltipAttribute : PropertyAttribute { public readonly string tooltip; public TooltipAttribute(string tooltip) { this.tooltip = tooltip; } }
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed class RequireComponent : Attribute
	{
		public Type m_Type0;
		public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
	}
	[AttributeUsage(AttributeTargets.Class)] public sealed class ExecuteInEditMode : Attribute { }
}

namespace UnityEngine.SceneManagement
{
	public struct Scene
	{
		internal string sceneName;
		public string name { get { return sceneName ?? ""; } }
		public string path { get { return "Assets/Scenes/" + name + ".unity"; } }
	}

	public static class SceneManager
	{
		public static Scene GetActiveScene() { return new Scene { sceneName = Engine.activeScene }; }
		public static void LoadScene(string sceneName) { Engine.RequestScene(sceneName, null); }
		public static AsyncOperation LoadSceneAsync(string sceneName)
		{
			AsyncOperation op = new AsyncOperation();
			Engine.RequestScene(sceneName, op);
			return op;
		}
	}
}
