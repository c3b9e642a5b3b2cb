using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts a fresh scene and a fresh persistent folder; the engine is one per process.
/// </summary>
public abstract class SceneTest : IDisposable
{
	protected readonly string persistentPath;

	protected SceneTest()
	{
		persistentPath = Path.Combine(Path.GetTempPath(), "mutato-tests-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(persistentPath);
		Application.persistentDataPath = persistentPath;
		EngineHost.NewScene();
		UnityEngine.Random.InitState(1);
	}

	public void Dispose()
	{
		EngineHost.NewScene();
		Directory.Delete(persistentPath, true);
	}

	/// <summary>
	/// Hovers the hand on the target, presses and releases the trigger, as a player presses a button.
	/// </summary>
	protected static void Press(VRHand hand, Component target)
	{
		hand.Hover(target.gameObject);
		EngineHost.Step();
		hand.PressTrigger();
		EngineHost.Step();
		hand.ReleaseTrigger();
		EngineHost.Step();
		hand.Hover(null);
		EngineHost.Step();
	}
}
