using UnityEngine;
using Xunit;

// The game keeps singletons and static state: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Loads the example's scene and runs its commands, as the start does.
/// </summary>
static class Play
{
	public static void Load(bool mobile = false)
	{
		Scene.Load(mobile);
		Runner.Frames(Runner.FrameTime);
	}

	/// <summary>From the start or the last cat caught, walks right to the next cat and validates its pickup line.</summary>
	public static readonly string[] CatchNextCat = { "press right", "hold right 2.5", "wait 5", "press space", "wait 0.1" };

	public static SimpleController Player => GameManager.ms_Instance.m_Player.GetComponent<SimpleController>();

	/// <summary>The example's scene past the title and the intro dialog, in the game loop.</summary>
	public static void StartGame(bool mobile = false)
	{
		Load(mobile);
		Do(mobile ? "click StartButton" : "press space", "wait 12", mobile ? "tap" : "press space", "wait 0.1");
	}

	/// <summary>A scene of the test's own, for a rule that needs other values than the example's.</summary>
	public static void Own(System.Action build)
	{
		Host.Reset();
		Host.LoadScene(build);
		Runner.Frames(Runner.FrameTime);
	}

	/// <summary>Puts the player on a point of the path, as the waypoint target does.</summary>
	public static void GoTo(int point)
	{
		WaypointManager.ms_Instance.m_WaypointTarget = WaypointManager.ms_Instance.m_Waypoints.GetChild(point);
		Runner.Frames(Runner.FrameTime);
	}

	public static bool Shown(string name) => null != Find<Transform>(name);

	public static int Variable(GameVariables.E_Var variable) => GameVariables.ms_Instance.GetValueInt(variable);

	/// <summary>Runs frames until the condition holds; false when it never did.</summary>
	public static bool Until(System.Func<bool> condition, float seconds)
	{
		for (float time = 0; time < seconds; time += Runner.FrameTime)
		{
			Host.Frame(Runner.FrameTime);
			if (condition())
				return true;
		}
		return false;
	}

	public static void Do(params string[] commands)
	{
		foreach (string command in commands)
			Assert.True(Runner.Run(command), command);
	}

	public static T Find<T>(string name) where T : Component
	{
		foreach (T component in Object.FindObjectsOfType<T>())
			if (component.name == name)
				return component;
		return null;
	}
}
