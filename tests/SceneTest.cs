using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts a fresh scene and a fresh persistent folder; the engine is one per process. The game's
/// log is kept, and a script's exception (the engine logs it as an error and goes on) fails the test.
/// </summary>
public abstract class SceneTest : IDisposable
{
	protected readonly string persistentPath;
	protected readonly StringWriter log = new StringWriter();
	private readonly TextWriter _stdout = Console.Out;

	protected SceneTest()
	{
		persistentPath = Path.Combine(Path.GetTempPath(), "mutato-tests-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(persistentPath);
		Application.persistentDataPath = persistentPath;
		Console.SetOut(log);
		EngineHost.NewScene();
		UnityEngine.Random.InitState(1);
	}

	public virtual void Dispose()
	{
		EngineHost.NewScene();
		Console.SetOut(_stdout);
		Directory.Delete(persistentPath, true);
		Assert.False(log.ToString().Contains("Error: "), log.ToString());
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
