// Engine stand-in: Time (advanced by the Loop), Application (scene loading, paths, quit), Debug
// (to standard output), Screen, SystemInfo and the device and quality settings the game reads.
using System;
using System.IO;

namespace UnityEngine
{
	public static class Time
	{
		public static float deltaTime { get; private set; }
		public static float unscaledDeltaTime { get; private set; }
		public static float time { get; private set; }
		public static float unscaledTime { get; private set; }
		public static float timeScale { get; set; } = 1f;
		public static float fixedDeltaTime { get; set; } = 0.02f;
		public static float realtimeSinceStartup { get; private set; }
		public static int frameCount { get; private set; }
		public static float timeSinceLevelLoad { get { return time - levelLoadTime; } }
		internal static float levelLoadTime;

		internal static void Advance(float _unscaled)
		{
			frameCount++;
			unscaledDeltaTime = _unscaled;
			unscaledTime += _unscaled;
			// Grows by the step passed to Advance rather than by the wall clock, so it moves only
			// when the Loop advances a frame. In Unity, realtimeSinceStartup is the real time that
			// has passed.
			realtimeSinceStartup += _unscaled;
			deltaTime = _unscaled * timeScale;
			time += deltaTime;
		}

		internal static void Reset()
		{
			deltaTime = unscaledDeltaTime = time = unscaledTime = realtimeSinceStartup = levelLoadTime = 0f;
			frameCount = 0;
			timeScale = 1f;
		}
	}

	public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13 }
	public enum SystemLanguage { Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian, Faroese, Finnish, French, German, Greek, Hebrew, Icelandic = 19, Indonesian, Italian, Japanese, Korean, Latvian, Lithuanian, Norwegian, Polish, Portuguese, Romanian, Russian, SerboCroatian, Slovak, Slovenian, Spanish, Swedish, Thai, Turkish, Ukrainian, Vietnamese, Unknown = 40 }
	public enum LogType { Error = 0, Assert = 1, Warning = 2, Log = 3, Exception = 4 }

	public static class Application
	{
		public delegate void LogCallback(string _condition, string _stackTrace, LogType _type);
		internal static LogCallback logCallback;

		/// <summary>The environment variable that names the persistent data folder (one per test or run).</summary>
		public const string PersistentDataPathVariable = "PERSISTENT_DATA_PATH";

		public static string loadedLevelName { get; internal set; } = "";
		public static int loadedLevel { get; internal set; } = -1;
		public static bool isPlaying { get { return true; } }
		/// <summary>False unless the host sets it (a run in the editor).</summary>
		public static bool isEditor { get; set; }
		/// <summary>
		/// Fixed to Android whatever system the host runs on. Unity reports the platform the build
		/// is actually running on.
		/// </summary>
		public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
		public static SystemLanguage systemLanguage { get; set; } = SystemLanguage.English;
		public static int targetFrameRate { get; set; } = -1;
		public static string version { get { return "1.0"; } }
		public static string dataPath { get { return AppContext.BaseDirectory.TrimEnd('/', '\\'); } }
		public static string streamingAssetsPath { get { return Path.Combine(dataPath, "StreamingAssets"); } }
		public static string persistentDataPath {
			get {
				string path = Environment.GetEnvironmentVariable(PersistentDataPathVariable);
				if (string.IsNullOrEmpty(path)) path = Path.Combine(Path.GetTempPath(), "game-persistent-data");
				Directory.CreateDirectory(path);
				return path;
			}
		}

		public static void LoadLevel(string _name) { Loop.RequestLevel(_name); }
		public static void LoadLevel(int _index)
		{
			string name = Loop.SceneName(_index);
			if (name == null) { Debug.LogError("Level " + _index + " couldn't be loaded because it has not been added to the build settings."); return; }
			Loop.RequestLevel(name);
		}
		public static void Quit()
		{
			Debug.Log("[Engine] Application.Quit");
			Loop.QuitRequested = true;
		}
		public static void RegisterLogCallback(LogCallback _handler) { logCallback = _handler; }
		/// <summary>A blank PNG of the screen's size times _superSize.</summary>
		public static void CaptureScreenshot(string _fileName, int _superSize)
		{
			string path = Path.IsPathRooted(_fileName) ? _fileName : Path.Combine(persistentDataPath, _fileName);
			File.WriteAllBytes(path, new Texture2D(Screen.width * _superSize, Screen.height * _superSize).EncodeToPNG());
		}
	}

	public static class Debug
	{
		/// <summary>False unless the host sets it (a development build).</summary>
		public static bool isDebugBuild { get; set; }

		static void Write(LogType _type, object _message)
		{
			string text = _message == null ? "Null" : _message.ToString();
			string prefix = _type == LogType.Log ? "" : _type + ": ";
			Console.Out.WriteLine(prefix + text);
			// The stack trace handed to the callback is always empty. Unity passes the trace of
			// the logged message.
			if (Application.logCallback != null) Application.logCallback(text, "", _type);
		}
		public static void Log(object _message) { Write(LogType.Log, _message); }
		public static void LogWarning(object _message) { Write(LogType.Warning, _message); }
		public static void LogWarning(object _message, Object _context) { Write(LogType.Warning, _message); }
		public static void LogError(object _message) { Write(LogType.Error, _message); }
		public static void LogException(Exception _exception) { Write(LogType.Exception, _exception); }
		public static void LogException(Exception _exception, Object _context) { Write(LogType.Exception, _exception); }
		/// <summary>
		/// Draws nothing. Unity shows the line in the Scene view.
		/// </summary>
		public static void DrawLine(Vector3 _start, Vector3 _end, Color _color) { }
	}

	public static class Screen
	{
		public static int width { get; set; } = 1280;
		public static int height { get; set; } = 720;
		public static float dpi { get; set; } = 320f;
	}


	public static class SystemInfo
	{
		public static string deviceModel { get { return "Stand-in device"; } }
		public static string deviceName { get { return "stand-in"; } }
		public static int graphicsMemorySize { get; set; } = 512;
		public static string graphicsDeviceName { get { return "Stand-in GPU"; } }
		public static string graphicsDeviceVendor { get { return "Stand-in"; } }
		public static int graphicsDeviceID { get { return 0; } }
		public static int graphicsDeviceVendorID { get { return 0; } }
		public static int graphicsPixelFillrate { get { return 2000; } }
		public static int graphicsShaderLevel { get { return 30; } }
	}

	public static class QualitySettings
	{
		static int level = 2;
		public static string[] names { get { return new[] { "Fastest", "Fast", "Simple", "Good", "Beautiful", "Fantastic" }; } }
		public static int antiAliasing { get; set; }
		public static void SetQualityLevel(int _index) { level = _index; }
	}

	public static class RenderSettings
	{
		public static bool fog { get; set; }
		public static Material skybox { get; set; }
	}

	public enum iPhoneGeneration { Unknown, iPhone, iPhone3G, iPhone3GS, iPodTouch1Gen, iPodTouch2Gen, iPodTouch3Gen, iPad1Gen, iPhone4, iPodTouch4Gen, iPad2Gen, iPhone4S, iPad3Gen, iPhone5, iPodTouch5Gen, iPadMini1Gen, iPad4Gen, iPhone5C, iPhone5S, iPadAir1, iPadMini2Gen, iPhoneUnknown = 10001, iPadUnknown = 10002, iPodTouchUnknown = 10003 }
	public static class iPhone
	{
		public static iPhoneGeneration generation { get { return iPhoneGeneration.Unknown; } }
	}

	public struct RenderBuffer { }
	public class Display
	{
		public static Display[] displays { get { return new[] { main }; } }
		public static Display main { get; } = new Display();
		public RenderBuffer colorBuffer { get { return new RenderBuffer(); } }
		public RenderBuffer depthBuffer { get { return new RenderBuffer(); } }
		public int renderingWidth { get; private set; }
		public int renderingHeight { get; private set; }
		public void SetRenderingResolution(int _width, int _height) { renderingWidth = _width; renderingHeight = _height; }
	}

	public static class Caching
	{
		public static bool ready { get { return true; } }
	}

}
