// Stands in for Unity's runtime services: Time, Input, Screen, Application, SystemInfo, PlayerPrefs, Debug, WWW, Android bridge, SceneManager and enums.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net.Http;
using System.Text.Json;
using System.Threading.Tasks;

namespace UnityEngine
{
	public static class Time
	{
		static readonly Stopwatch clock = Stopwatch.StartNew();
		static double last;
		public static float time { get; private set; }
		public static float deltaTime { get; private set; }
		public static int frameCount { get; private set; }
		public static float realtimeSinceStartup { get { return (float)clock.Elapsed.TotalSeconds; } }

		internal static void Advance()
		{
			double now = clock.Elapsed.TotalSeconds;
			deltaTime = (float)Math.Min(now - last, 1.0 / 3.0);
			last = now;
			time += deltaTime;
			frameCount++;
		}

		internal static void Reset()
		{
			last = clock.Elapsed.TotalSeconds;
			time = deltaTime = 0f;
			frameCount = 0;
		}
	}

	public enum KeyCode { Escape = 27, Alpha1 = 49, Alpha2 = 50 }

	public static class Input
	{
		static readonly object gate = new object();
		static HashSet<KeyCode> pressed = new HashSet<KeyCode>(), down = new HashSet<KeyCode>();
		static readonly Queue<Vector2?> touches = new Queue<Vector2?>();
		static bool held, wasHeld;
		public static Vector3 mousePosition { get; private set; }
		public static bool GetKeyDown(KeyCode key) { return down.Contains(key); }
		public static bool GetMouseButton(int button) { return button == 0 && held; }
		public static bool GetMouseButtonDown(int button) { return button == 0 && held && !wasHeld; }
		public static bool GetMouseButtonUp(int button) { return button == 0 && !held && wasHeld; }

		internal static void Press(KeyCode key) { lock (gate) pressed.Add(key); }
		internal static void Queue(Vector2? position) { lock (gate) touches.Enqueue(position); }

		internal static void NextFrame()
		{
			lock (gate)
			{
				down = pressed;
				pressed = new HashSet<KeyCode>();
				wasHeld = held;
				if (touches.Count > 0)
				{
					Vector2? t = touches.Dequeue();
					held = t.HasValue;
					if (held)
						mousePosition = t.Value;
				}
			}
		}

		internal static void Reset()
		{
			lock (gate)
			{
				pressed.Clear();
				down.Clear();
				touches.Clear();
				held = wasHeld = false;
				mousePosition = Vector3.zero;
			}
		}
	}

	public static class Screen
	{
		/// <summary>
		/// The size is fixed at 1280 by 720 in this stub, unlike Unity, which reports the current
		/// window or display size.
		/// </summary>
		public static int width { get { return 1280; } }
		public static int height { get { return 720; } }
		public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
	}

	public static class SleepTimeout
	{
		public const int NeverSleep = -1, SystemSetting = -2;
	}

	public enum RuntimePlatform { IPhonePlayer = 8, LinuxPlayer = 13 }

	public enum SystemLanguage { Chinese = 6, English = 10, Japanese = 22, Korean = 23 }

	public static class Application
	{
		public static string dataPath { get { return Path.GetDirectoryName(Path.GetFullPath(EngineHost.resourcesPath ?? ".").TrimEnd('/')); } }
		public static string persistentDataPath { get { return EngineHost.persistentDataPath; } }
		/// <summary>
		/// The platform is always LinuxPlayer and the language always English here, unlike Unity,
		/// which reports the running platform and the device language.
		/// </summary>
		public static RuntimePlatform platform { get { return RuntimePlatform.LinuxPlayer; } }
		public static SystemLanguage systemLanguage { get { return SystemLanguage.English; } }
		public static void Quit() { EngineHost.quitRequested = true; }
		/// <summary>
		/// Opens nothing in this stub, unlike Unity, which hands the URL to the system.
		/// </summary>
		public static void OpenURL(string url) { }
	}

	public static class SystemInfo
	{
		public static string deviceUniqueIdentifier { get { return EngineHost.deviceUniqueIdentifier; } }
	}

	public static class Debug
	{
		public static bool isDebugBuild { get { return false; } }
		public static void LogError(object message) { Console.Error.WriteLine(message); }
	}

	public static class Profiler
	{
		public static int GetRuntimeMemorySize(Object o)
		{
			if (o is Texture t)
				return t.width * t.height * 4;
			return o is TextAsset a ? a.bytes.Length : 0;
		}
	}

	public struct LayerMask
	{
		static readonly string[] names = { "Default", "TransparentFX", "Ignore Raycast", null, "Water", "UI", null, null,
			"Pawn", "Ground", "TouchCollider", "BodyCollider", "UITop", "Monopoly", "Refuge" };
		public static int NameToLayer(string layerName) { return layerName == null ? -1 : Array.IndexOf(names, layerName); }
	}

	public static class PlayerPrefs
	{
		internal static Dictionary<string, string> store;
		static string file { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); } }
		static Dictionary<string, string> S
		{
			get
			{
				if (store == null)
					store = File.Exists(file) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(file)) : new Dictionary<string, string>();
				return store;
			}
		}

		public static string GetString(string key, string defaultValue) { string v; return S.TryGetValue(key, out v) ? v : defaultValue; }
		public static void SetString(string key, string value) { S[key] = value; Save(); }
		public static void DeleteKey(string key) { S.Remove(key); Save(); }
		public static void DeleteAll() { S.Clear(); Save(); }
		static void Save() { File.WriteAllText(file, JsonSerializer.Serialize(S)); }
	}

	public sealed class WWW : IDisposable
	{
		static readonly HttpClient http = new HttpClient();
		readonly Task<byte[]> download;
		Texture2D m_texture;
		public WWW(string url)
		{
			try { download = http.GetByteArrayAsync(url); }
			catch (Exception e) { download = Task.FromException<byte[]>(e); }
		}
		public bool isDone { get { return download.IsCompleted; } }
		public void Dispose() { }
		public static string EscapeURL(string s) { return System.Web.HttpUtility.UrlEncode(s); }

		public Texture2D texture
		{
			get
			{
				if (m_texture != null || !isDone)
					return m_texture;
				byte[] b = download.IsCompletedSuccessfully ? download.Result : new byte[0];
				int w = 8, h = 8;
				if (b.Length > 24 && b[0] == 0x89 && b[1] == 'P')
				{
					w = b[16] << 24 | b[17] << 16 | b[18] << 8 | b[19];
					h = b[20] << 24 | b[21] << 16 | b[22] << 8 | b[23];
				}
				else if (b.Length > 4 && b[0] == 0xFF && b[1] == 0xD8)
					for (int i = 2; i + 9 < b.Length && b[i] == 0xFF; i += 2 + (b[i + 2] << 8 | b[i + 3]))
						if (b[i + 1] >= 0xC0 && b[i + 1] <= 0xC3)
						{
							h = b[i + 5] << 8 | b[i + 6];
							w = b[i + 7] << 8 | b[i + 8];
							break;
						}
				return m_texture = new Texture2D(w, h);
			}
		}
	}

	public class AndroidJavaObject
	{
		/// <summary>
		/// Calls no Java code in this stub and reads every static field as the default value,
		/// unlike Unity's Android bridge.
		/// </summary>
		public void Call(string methodName, params object[] args) { }
		public FieldType GetStatic<FieldType>(string fieldName) { return default(FieldType); }
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) { }
	}
}

namespace UnityEngine.SceneManagement
{
	public static class SceneManager
	{
		/// <summary>
		/// Loads no scene here, and the operation only counts as done from the next frame, unlike
		/// Unity, which loads the named scene.
		/// </summary>
		public static AsyncOperation LoadSceneAsync(string sceneName) { return new AsyncOperation(Time.frameCount + 1); }
	}
}
