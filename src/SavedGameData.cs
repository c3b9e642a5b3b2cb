/*
 * A save slot: wraps a PlayerData with an id, a file name, a creation time, time played, tutorial
 * state, a creative flag and a format version, and converts all of it to and from JSON. Initialize
 * starts a new game and Deserialize loads one. Both restart the session clock that Serialize uses
 * to add elapsed time to secondsPlayed.
 */
using System;

public class SavedGameData : ISerializable
{
    public const int VERSION = 1;

    public string fileName { get; set; }
    public string id { get; private set; }
    public PlayerData playerData { get; private set; }
    public DateTime created { get; private set; }
    public double secondsPlayed { get; private set; }
    public TutorialStep tutorialStep { get; private set; }
    public bool isTutorialComplete { get; private set; }
    public bool isCreative { get; private set; }
    /// <summary>
    /// Holds the version read from the save, while Serialize always writes VERSION, so saving
    /// rewrites an older save as the current version.
    /// </summary>
    public int version { get; set; }
    private DateTime _timeStarted;

    public SavedGameData() {
        playerData = new PlayerData();
    }

    public void Initialize(string fileName, bool activateTutorial, bool isCreative) {
        _timeStarted = DateTime.Now;
        id = Guid.NewGuid().ToString();
        this.fileName = fileName;
        created = DateTime.Now;
        secondsPlayed = 0.0;
        playerData.Initialize(isCreative);
        tutorialStep = TutorialStep.Lab1;
        // Creative games skip the tutorial. For example, activateTutorial true and isCreative
        // false gives false, so the tutorial runs.
        isTutorialComplete = !activateTutorial || isCreative;
        this.isCreative = isCreative;
        version = VERSION;
    }

    public JSONObject Serialize() {
        // Each Serialize adds the time since _timeStarted and restarts it there, so saving twice
        // in one session counts each part once.
        UpdateTimePlayed();

        JSONObject json = new JSONObject(JSONObject.Type.OBJECT);
        json.AddField("id", id);
        // Written in the round-trip format, which DateTime.Parse reads under any culture; older
        // saves in their culture's format still read as before.
        json.AddField("created", created.ToString("o"));
        // Stored as a float, and Deserialize reads it back through a float.
        json.AddField("secondsPlayed", (float)secondsPlayed);
        json.AddField("playerData", playerData.Serialize());
        json.AddField("tutorialStep", tutorialStep.ToString());
        json.AddField("isTutorialComplete", isTutorialComplete);
        json.AddField("isCreative", isCreative);
        json.AddField("version", VERSION);

        return json;
    }

    public void Deserialize(JSONObject json) {

        _timeStarted = DateTime.Now;

        string id = string.Empty;
        json.GetField(ref id, "id");
        this.id = id;

        string created = string.Empty;
        json.GetField(ref created, "created");
        this.created = DateTime.Parse(created);

        float secondsPlayed = 0;
        json.GetField(ref secondsPlayed, "secondsPlayed");
        this.secondsPlayed = secondsPlayed;

        // The "playerData" key is required; PlayerData.Deserialize reads arrays from it directly.
        this.playerData.Deserialize(json["playerData"]);

        string tstep = string.Empty;
        json.GetField(ref tstep, "tutorialStep");
        // Enum.Parse throws if the stored name is not a TutorialStep member.
        this.tutorialStep = (TutorialStep)Enum.Parse(typeof(TutorialStep), tstep);

        bool iTComplete = false;
        json.GetField(ref iTComplete, "isTutorialComplete");
        this.isTutorialComplete = iTComplete;

        bool creative = false;
        json.GetField(ref creative, "isCreative");
        this.isCreative = creative;

        int v = 1; //old saved game version was 1
        json.GetField(ref v, "version");
        this.version = v;
    }

    /// <summary>
    /// Only sets the completion flag and never clears it, so going back to an earlier step after
    /// Complete leaves the tutorial marked complete.
    /// </summary>
    public void SetTutorialStep(TutorialStep step) {
        tutorialStep = step;
        if(step == TutorialStep.Complete) {
            isTutorialComplete = true;
        }
    }

    /// <summary>
    /// Adds the time since the last mark, then moves the mark. For example, a mark at 10:00:00 and
    /// a save at 10:05:00 adds 300 seconds, and the next save counts from 10:05:00.
    /// </summary>
    private void UpdateTimePlayed() {
        secondsPlayed += (DateTime.Now - _timeStarted).TotalSeconds;
        _timeStarted = DateTime.Now;
    }
}
