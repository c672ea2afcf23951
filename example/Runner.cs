using System.Globalization;
using System.Text;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The host's part: runs typed commands as frames of 1/60 s and tells what the screen and speakers
/// would give.
/// </summary>
public static class Runner
{
	public const float FrameTime = 1.0f / 60.0f;

	public static void Frames(float seconds)
	{
		for (int i = 0; i < Mathf.Max(1, Mathf.FloorToInt(seconds / FrameTime + 0.5f)) && !Host.QuitRequested; ++i)
			Host.Frame(FrameTime);
	}

	/// <summary>Runs one command line; false when it is not a command.</summary>
	public static bool Run(string line)
	{
		string[] words = line.Trim().Split(' ', System.StringSplitOptions.RemoveEmptyEntries);
		if (words.Length == 0)
			return true;
		float Number(int index) => float.Parse(words[index], CultureInfo.InvariantCulture);
		switch (words.Length > 1 ? words[0] : words[0] + "/0")
		{
			case "press":
				Hold(words[1], FrameTime);
				return true;
			case "hold":
				Hold(words[1], Number(2));
				return true;
			case "wait":
				Frames(Number(1));
				return true;
			case "click":
				Click(words[1]);
				return true;
			case "touch":
				Touch(Number(1) * Screen.width, Number(2));
				return true;
			case "tap/0":
				Touch(Screen.width * 0.5f, 0);
				return true;
		}
		System.Console.WriteLine("unknown command: " + line);
		return false;
	}

	static void Hold(string key, float seconds)
	{
		Input.SetKey(key, true);
		Frames(seconds);
		Input.SetKey(key, false);
		Frames(FrameTime);
	}

	// A finger held for the time given, then lifted; no time is a tap.
	static void Touch(float x, float seconds)
	{
		var touch = new UnityEngine.Touch { position = new Vector2(x, Screen.height * 0.5f), phase = TouchPhase.Began };
		Input.SetTouches(touch);
		Frames(FrameTime);
		touch.phase = TouchPhase.Stationary;
		Input.SetTouches(touch);
		if (seconds > FrameTime)
			Frames(seconds - FrameTime);
		touch.phase = TouchPhase.Ended;
		Input.SetTouches(touch);
		Frames(FrameTime);
		Input.SetTouches();
		Frames(FrameTime);
	}

	static void Click(string name)
	{
		foreach (Selectable selectable in Object.FindObjectsOfType<Selectable>())
		{
			if (selectable.name == name && selectable.interactable)
			{
				if (selectable is Toggle toggle)
					toggle.isOn = !toggle.isOn;
				else
					((Button)selectable).onClick.Invoke();
				Frames(FrameTime);
				return;
			}
		}
		System.Console.WriteLine("nothing to click: " + name);
	}

	/// <summary>Active texts, buttons, playing sounds, and where the player and cats are.</summary>
	public static string Report()
	{
		var report = new StringBuilder();
		foreach (Text text in Object.FindObjectsOfType<Text>())
			if (text.text.Length > 0 && text.color.a > 0)
				report.AppendLine("  text: " + text.text);
		foreach (TMP_Text text in Object.FindObjectsOfType<TMP_Text>())
			if (text.text.Length > 0 && text.color.a > 0)
				report.AppendLine("  text: " + text.text.Replace("\n", " / "));
		foreach (Selectable selectable in Object.FindObjectsOfType<Selectable>())
			report.AppendLine("  button: " + selectable.name + (selectable is Toggle toggle ? (toggle.isOn ? " [on]" : " [off]") : "") + (selectable.interactable ? "" : " (not interactable)"));
		foreach (AudioSource source in Object.FindObjectsOfType<AudioSource>())
			if (source.isPlaying)
				report.AppendLine(string.Format(CultureInfo.InvariantCulture, "  sound: {0} at {1:F2}", source.name, source.volume));
		foreach (Transform transform in Object.FindObjectsOfType<Transform>())
			if (transform.tag == "Player" || transform.tag == "Cat")
				report.AppendLine("  " + transform.name + " " + transform.position);
		return report.ToString();
	}
}
