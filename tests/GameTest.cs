// Base of the game's tests: each test builds a fresh scene through the start's own builder, with
// PlayerPrefs in a temporary folder, and drives it through the start's typed commands.
using System;
using System.IO;
using Host;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
	public abstract class GameTest : IDisposable
	{
		/// <summary>The start's commands, with `call` turned on: the tests drive the game's internals too.</summary>
		protected readonly Commands Commands = new Commands(allowCall: true);
		readonly string prefsFolder;

		protected GameTest()
		{
			prefsFolder = Path.Combine(Path.GetTempPath(), "busgame-test-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(prefsFolder);
			Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", prefsFolder);
		}

		/// <summary>Saves the given preferences (a previous run's state), then builds the scene and lets it settle.</summary>
		protected void Start(params (string key, int value)[] prefs)
		{
			Engine.Reset();
			foreach (var (key, value) in prefs) PlayerPrefs.SetInt(key, value);
			PlayerPrefs.Save();
			Restart();
		}

		/// <summary>Builds the scene again over the saved preferences, as a new launch would.</summary>
		protected void Restart()
		{
			SceneBuilder.Build();
			Run("wait 0.1");
		}

		/// <summary>Runs one typed command and fails on an error line.</summary>
		protected string Run(string line)
		{
			string output = Commands.Run(line);
			Assert.DoesNotContain("error:", output);
			return output;
		}

		public void Dispose()
		{
			Engine.Reset();
			try { Directory.Delete(prefsFolder, true); } catch (IOException) { }
		}
	}
}
