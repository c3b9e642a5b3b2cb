using System;
using System.IO;
using MutatoExample;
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
	protected Ship ship;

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

	/// <summary>Builds the ship and runs its first frame.</summary>
	protected Ship StartShip()
	{
		ship = Ship.Build();
		EngineHost.Step();
		return ship;
	}

	/// <summary>Starts the ship and presses New game (or New creative game).</summary>
	protected void NewGame(bool creative = false)
	{
		StartShip();
		Press(ship.rightHand, creative ? ship.lobby.newCreativeGameButton : ship.lobby.newGameButton);
	}

	/// <summary>Rides the elevator from the current floor to the given one.</summary>
	protected void Ride(FloorData.FloorID floorID, float seconds = 3f)
	{
		var panels = new[] { ship.lobby.elevator, ship.lab.elevator, ship.cargoHold.elevator, ship.navigationRoom.elevator };
		Press(ship.rightHand, panels[(int)GameController.Instance.currentFloor.floorID - 1].Button(floorID));
		EngineHost.Run(seconds);
		Assert.Equal(floorID, GameController.Instance.currentFloor.floorID);
	}

	/// <summary>Spawns a free mutato at a point in the current floor's space; runs the seconds, then until it is there.</summary>
	protected static Mutato SpawnMutato(MutatoData data, Vector3 localPosition, float seconds = 0f)
	{
		Mutato mutato = null;
		GameController game = GameController.Instance;
		game.StartCoroutine(game.SpawnMutato(data, game.currentFloor.transform.TransformPoint(localPosition), Quaternion.identity, true, null, false, m => mutato = m));
		EngineHost.Run(seconds);
		for (int i = 0; i < 30 && mutato == null; i++)
		{
			EngineHost.Step();
		}
		return mutato;
	}

	/// <summary>Hovers the hand on the target and presses the trigger, holding both.</summary>
	protected static void Grab(VRHand hand, Component target)
	{
		hand.Hover(target.gameObject);
		EngineHost.Step();
		hand.PressTrigger();
		EngineHost.Step();
	}

	/// <summary>Releases the trigger, then the hover.</summary>
	protected static void Release(VRHand hand)
	{
		hand.ReleaseTrigger();
		EngineHost.Step();
		hand.Hover(null);
		EngineHost.Step();
	}
}
