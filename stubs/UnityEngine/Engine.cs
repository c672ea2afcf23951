// Stand-in of Unity's Time, Input, Screen, Application, Debug, Camera, Canvas, RectTransformUtility,
// RenderSettings, TextGenerator and LayerMask: not Unity, a plain replacement. Keys, axes, touches,
// the screen size and the platform are set by the host.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Time
	{
		internal static double ms_Time;
		internal static int ms_FrameCount;
		public static float deltaTime { get; internal set; }
		public static float fixedDeltaTime => 0.02f;
		internal static int frameCount => ms_FrameCount;
		internal static void Reset() { ms_Time = 0; ms_FrameCount = 0; deltaTime = 0; }
	}

	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	public struct Touch
	{
		public int fingerId;
		public Vector2 position;
		public TouchPhase phase;
	}

	public static class Input
	{
		static HashSet<string> ms_Held = new HashSet<string>(), ms_Previous = new HashSet<string>();
		static Dictionary<string, (string, string)> ms_Axes = new Dictionary<string, (string, string)>();

		public static Touch[] touches { get; private set; } = new Touch[0];

		/// <summary>Host's part: an axis of the Input Manager settings, -1 while the negative key is held, 1 for the positive.</summary>
		public static void DefineAxis(string name, string negativeKey, string positiveKey) => ms_Axes[name] = (negativeKey, positiveKey);
		/// <summary>Host's part: a key is held or released from the next frame on.</summary>
		public static void SetKey(string key, bool held) { if (held) ms_Held.Add(key); else ms_Held.Remove(key); }
		/// <summary>Host's part: the touches of the next frame.</summary>
		public static void SetTouches(params Touch[] frameTouches) => touches = frameTouches;

		public static bool GetKey(string name) => ms_Held.Contains(name);
		public static bool GetKeyDown(string name) => ms_Held.Contains(name) && !ms_Previous.Contains(name);
		public static bool GetKeyUp(string name) => !ms_Held.Contains(name) && ms_Previous.Contains(name);

		public static float GetAxis(string axisName)
		{
			if (!ms_Axes.TryGetValue(axisName, out var keys))
				throw new ArgumentException("Input Axis " + axisName + " is not setup.");
			return (GetKey(keys.Item2) ? 1 : 0) - (GetKey(keys.Item1) ? 1 : 0);
		}

		internal static void EndFrame() => ms_Previous = new HashSet<string>(ms_Held);
		internal static void Reset() { ms_Held.Clear(); ms_Previous.Clear(); ms_Axes.Clear(); touches = new Touch[0]; }
	}

	public static class Screen
	{
		public static int width { get; private set; }
		public static int height { get; private set; }
		public static bool fullScreen { get; private set; }
		public static void SetResolution(int width, int height, bool fullscreen) { Screen.width = width; Screen.height = height; fullScreen = fullscreen; }
	}

	public static class Application
	{
		public static bool isMobilePlatform => Host.Mobile;
		public static void Quit() => Host.QuitRequested = true;
	}

	public static class Debug
	{
		public static void LogFormat(string format, params object[] args) => Console.WriteLine(format, args);
		public static void LogError(object message) => Console.WriteLine("ERROR: " + message);
		public static void LogErrorFormat(string format, params object[] args) => LogError(string.Format(format, args));
		/// <summary>Drawing is the renderer's: nothing is drawn here.</summary>
		public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration = 0) { }
	}

	public static class RenderSettings
	{
		public static float fogDensity;
	}

	public static class LayerMask
	{
		static readonly string[] ms_BuiltIn = { "Default", "TransparentFX", "Ignore Raycast", null, "Water", "UI" };
		public static int NameToLayer(string layerName) => Array.IndexOf(ms_BuiltIn, layerName);
	}

	public class Camera : Behaviour
	{
		/// <summary>The enabled camera tagged MainCamera.</summary>
		public static Camera main
		{
			get
			{
				foreach (Camera camera in Object.FindObjectsOfType<Camera>())
					if (camera.enabled && camera.tag == "MainCamera")
						return camera;
				return null;
			}
		}

		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
			float scale = Screen.height * 0.5f / Mathf.Tan(30 * Mathf.Deg2Rad) / local.z;
			return new Vector3(Screen.width * 0.5f + local.x * scale, Screen.height * 0.5f + local.y * scale, local.z);
		}
	}

	/// <summary>An overlay canvas: a world point in it is the screen point.</summary>
	public class Canvas : Behaviour
	{
		public float scaleFactor = 1;
	}

	public static class RectTransformUtility
	{
		public static bool ScreenPointToWorldPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector3 worldPoint)
		{
			worldPoint = new Vector3(screenPoint.x, screenPoint.y, rect.position.z);
			return true;
		}
	}

	public struct UILineInfo
	{
		public int startCharIdx;
	}

	/// <summary>Lines start at each '\n' of the text; there is no word wrap.</summary>
	public class TextGenerator
	{
		internal Func<string> m_Text;

		public void GetLines(List<UILineInfo> lines)
		{
			lines.Clear();
			string text = m_Text();
			lines.Add(new UILineInfo());
			for (int i = 0; i < text.Length; ++i)
				if (text[i] == '\n')
					lines.Add(new UILineInfo { startCharIdx = i + 1 });
		}
	}
}
