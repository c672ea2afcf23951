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
