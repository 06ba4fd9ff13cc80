// The start: builds the game's scene on the engine stand-in, runs a few frames, then reads typed
// commands (see Commands.cs) from the script file given as the first argument, or from stdin.
//   dotnet run --project host [-- script.txt]
using System;
using System.IO;
using UnityEngine;

namespace Host
{
	public static class Program
	{
		public static int Main(string[] args)
		{
			// Debug.Log goes to stdout; keep it in step with the command output.
			Console.SetOut(new StreamWriter(Console.OpenStandardOutput()) { AutoFlush = true });
			Commands commands = new Commands();
			try
			{
				SceneBuilder.Build();
			}
			catch (Exception e)
			{
				Console.WriteLine("error: the scene failed to build: " + e);
				return 1;
			}
			// A few frames: every Start runs and the menu settles.
			commands.Run("wait 0.1");

			TextReader input = args.Length > 0 ? new StreamReader(args[0]) : Console.In;
			string line;
			while (!commands.Quit && (line = input.ReadLine()) != null)
			{
				string trimmed = line.Trim();
				if (trimmed.Length == 0 || trimmed.StartsWith("#")) continue;
				Console.WriteLine("> " + trimmed);
				commands.Run(trimmed);
			}
			return 0;
		}
	}
}
