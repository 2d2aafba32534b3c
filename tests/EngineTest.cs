using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts on a fresh engine stand-in, with empty saved values and a 640x960 screen.
/// </summary>
public abstract class EngineTest
{
	protected EngineTest()
	{
		Engine.Reset();
		PlayerPrefs.filePath = Path.Combine(Path.GetTempPath(), "engine-test-prefs.json");
		PlayerPrefs.DeleteAll();
		Screen.SetResolution(640, 960, false);
		Input.SetKeys(new KeyCode[0]);
	}

	/// <summary>
	/// Builds the objects as a scene: the fields set in build are in place before Awake runs.
	/// </summary>
	protected static void LoadScene(Action build, string name = "Test")
	{
		Engine.RegisterScene(0, name, build);
		Engine.LoadScene(0);
	}
}
