using System;
using UnityEngine;

/// <summary>
/// The start: builds the scene and runs the commands read from standard input, one a line.
/// </summary>
public static class Program
{
	public static void Main(string[] args)
	{
		Scene.Load(Array.IndexOf(args, "--mobile") >= 0);
		Runner.Frames(Runner.FrameTime);
		Console.Write(Runner.Report());
		string line;
		while (!Host.QuitRequested && null != (line = Console.ReadLine()))
		{
			Console.WriteLine("> " + line);
			Runner.Run(line);
			Console.Write(Runner.Report());
		}
		if (Host.QuitRequested)
			Console.WriteLine("(the game quit)");
	}
}
