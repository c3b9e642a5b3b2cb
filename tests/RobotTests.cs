/*
 * Tests of the robot voice. They cover number-to-clip conversion, called through reflection,
 * queueing of script requests, scripts that wait for their triggers, and tutorial steps that
 * advance and are written to the save file. Progress is checked mostly through the captured log
 * text and the robot's AudioSource.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using MutatoExample;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

public class RobotTests : SceneTest
{
	[Theory]
	[InlineData(1234567, "one million two hundred and thirty four thousand five hundred and sixty seven")]
	[InlineData(0, "")]
	[InlineData(10, "ten")]
	[InlineData(13, "thirteen")]
	[InlineData(19, "nineteen")]
	[InlineData(500, "five hundred")]
	[InlineData(1000, "one thousand")]
	[InlineData(1000000, "one million")]
	[InlineData(2020, "two thousand twenty")]
	public void NumbersAreSpokenInWords(int number, string words)
	{
		Ship ship = Ship.Build();
		MethodInfo method = typeof(AudioController).GetMethod("GetNumberAudioClips", BindingFlags.Instance | BindingFlags.NonPublic);
		var clips = (List<AudioClip>)method.Invoke(ship.audioController, new object[] { number });
		Assert.Equal(words, string.Join(" ", clips.Select(c => c == null ? "null" : c.name)));
	}

	[Fact]
	public void ScriptsAskedForMeanwhileAreQueuedAndPlayAfterTheCurrentOne()
	{
		Ship ship = Ship.Build();
		EngineHost.Run(3.1f);
		AudioController audio = ship.audioController;
		float start = Time.time, finished = -1f;
		// Four overlapping requests. The repeat of None is logged as the same segment, Missing as
		// nonexistent, and Complete plays before Missing.
		audio.StartCoroutine(audio.PlayScript("Tutorial/None", () => finished = Time.time));
		audio.StartCoroutine(audio.PlayScript("Tutorial/Complete", null));
		audio.StartCoroutine(audio.PlayScript("Tutorial/None", null));
		audio.StartCoroutine(audio.PlayScript("Tutorial/Missing", null));
		EngineHost.Run(2.1f);
		// The callback fires about two seconds after start, compared to one decimal place.
		Assert.Equal(2f, finished - start, 1);
		Assert.True(ship.robotAudioSource.isPlaying);
		EngineHost.Run(1.5f);
		Assert.False(ship.robotAudioSource.isPlaying);
		string text = log.ToString();
		Assert.Single(Lines(text, "Playing: Tutorial/None"));
		Assert.Contains("Attempted to play same script segment", text);
		Assert.True(text.IndexOf("Playing: Tutorial/Complete") < text.IndexOf("Playing: Tutorial/Missing"));
		Assert.Contains("Attempted to play a script segment that does not exist", text);
		// Once the queue is empty, Complete can be played a second time.
		audio.StartCoroutine(audio.PlayScript("Tutorial/Complete", null));
		EngineHost.Step();
		Assert.Equal(2, Lines(log.ToString(), "Playing: Tutorial/Complete").Count());
	}

	static IEnumerable<string> Lines(string text, string line)
	{
		// Counts only whole lines equal to the given text after trimming.
		return text.Split('\n').Where(l => l.Trim() == line);
	}

	[Fact]
	public void NewGameTutorialWaitsForTheLabTriggerThenSpeaksAndStaysAtLab1()
	{
		NewGame();
		EngineHost.Run(3f);
		Assert.Contains("Playing: Tutorial/Lab1", log.ToString());
		Assert.Contains("Still Waiting", log.ToString());
		Assert.False(ship.robotAudioSource.isPlaying);
		// The Lab1 script has started but stays silent, logging Still Waiting, until the lab
		// button press fires its trigger.
		Press(ship.rightHand, ship.lobby.elevator.Button(FloorData.FloorID.Lab));
		EngineHost.Run(3f);
		Assert.True(ship.robotAudioSource.isPlaying);
		Assert.DoesNotContain("OnAudioComplete", log.ToString());
		EngineHost.Run(3f);
		Assert.Contains("OnAudioComplete", log.ToString());
		// Finishing the Lab1 audio leaves the tutorial step at Lab1.
		Assert.Equal(TutorialStep.Lab1, ship.saveManager.activeSavedGameData.tutorialStep);
	}

	[Fact]
	public void AFiredTriggerIsUsedOnceAndALaterScriptWaitsForItsOwn()
	{
		NewGame();
		EngineHost.Run(3f);
		Press(ship.rightHand, ship.lobby.elevator.Button(FloorData.FloorID.Lab));
		EngineHost.Run(6f);
		Assert.Contains("OnAudioComplete", log.ToString());
		var script = ScriptableObject.CreateInstance<RobotScriptStaticData>();
		// A one-segment script reusing PickFirstMutato's second segment, registered under the
		// Data/Robot/Scripts/ prefix. It stays silent because the lab trigger it would wait for
		// was already used.
		script.scriptSegments = new[] { ship.robotScripts["Tutorial/PickFirstMutato"].scriptSegments[1] };
		EngineHost.RegisterResource("Data/Robot/Scripts/Test/WellDone", script);
		ship.audioController.StartCoroutine(ship.audioController.PlayScript("Test/WellDone", null));
		EngineHost.Run(0.5f);
		Assert.False(ship.robotAudioSource.isPlaying);
	}

	[Fact]
	public void LoadingWhileATutorialScriptRunsStartsTheNextStepsScriptOnce()
	{
		NewGame();
		EngineHost.Run(3f);
		SavedGameData save = ship.saveManager.activeSavedGameData;
		save.SetTutorialStep(TutorialStep.None);
		ship.saveManager.LoadGame(save);
		// Loading a save at step None advances it to PickFirstMutato and queues that script
		// exactly once.
		Assert.Equal(TutorialStep.PickFirstMutato, save.tutorialStep);
		Assert.Single(Lines(log.ToString(), "Queueing: Tutorial/PickFirstMutato"));
	}

	[Fact]
	public void TutorialFromNoneAdvancesOnPickUpsAndIsSaved()
	{
		NewGame();
		string file = Directory.GetFiles(Path.Combine(persistentPath, "Saves")).Single();
		// The save is rewritten as text so the new scene loads at step None.
		File.WriteAllText(file, File.ReadAllText(file).Replace("\"Lab1\"", "\"None\""));
		EngineHost.NewScene();
		StartShip();
		Press(ship.rightHand, ship.lobby.loadGameButton);
		SavedGameData save = ship.saveManager.activeSavedGameData;
		Assert.Equal(TutorialStep.None, save.tutorialStep);
		EngineHost.Run(2.1f);
		Assert.Equal(TutorialStep.PickFirstMutato, save.tutorialStep);
		Press(ship.rightHand, ship.lobby.elevator.Button(FloorData.FloorID.Lab));
		EngineHost.Run(3f);
		Assert.Equal(TutorialStep.PickFirstMutato, save.tutorialStep);
		// Grabbing the nest mutato advances the step only after more than 0.5 s, and by about 1.1
		// s.
		Mutato nest = Object.FindObjectsOfType<Mutato>().First(m => m.isPanelMutatoInNest);
		ship.rightHand.Hover(nest.gameObject);
		ship.rightHand.PressTrigger();
		EngineHost.Run(0.5f);
		Assert.Equal(TutorialStep.PickFirstMutato, save.tutorialStep);
		EngineHost.Run(0.6f);
		Assert.Equal(TutorialStep.PickSecondMutato, save.tutorialStep);
		Assert.Contains("Playing: Tutorial/PickSecondMutato", log.ToString());
		EngineHost.Run(10f);
		// Within ten seconds the new step is written to the save file.
		Assert.Contains("\"PickSecondMutato\"", File.ReadAllText(file));
	}
}
