/*
 * Steps through the save manager's list of saved games with an index that wraps at both ends,
 * shows the saved game at that index and hands it to the save manager on load. The list is read
 * afresh on every press, so the screen follows saves added or removed since Setup.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The Lobby's game screen: starts a new game, normal or creative, or browses the saved games and
/// loads the one shown.
/// </summary>
public class GameManagementScreen : MonoBehaviour
{
    [SerializeField] Text _savedGameText;

    int _savedGameIndex;

    public void Setup()
    {
        // Each Setup starts again at the first saved game.
        _savedGameIndex = 0;

        ShowSavedGame();
    }

    public void HandleNewGamePressed()
    {
        GameController.Instance.saveManager.CreateNewGame( false );
    }

    public void HandleNewCreativeGamePressed()
    {
        GameController.Instance.saveManager.CreateNewGame( true );
    }

    public void HandlePreviousSavedGamePressed()
    {
        var count = GameController.Instance.saveManager.savedGameDatas.Count;
        if ( count > 0 )
        {
            // Adding count before the modulo keeps the result non-negative: with three saves,
            // index 0 steps back to (0 - 1 + 3) % 3 = 2, the last one.
            _savedGameIndex = ( _savedGameIndex - 1 + count ) % count;
        }

        ShowSavedGame();
    }

    public void HandleNextSavedGamePressed()
    {
        var count = GameController.Instance.saveManager.savedGameDatas.Count;
        if ( count > 0 )
        {
            _savedGameIndex = ( _savedGameIndex + 1 ) % count;
        }

        ShowSavedGame();
    }

    public void HandleLoadSavedGamePressed()
    {
        var savedGameDatas = GameController.Instance.saveManager.savedGameDatas;
        // The index can be out of range when there are no saves or the list has shrunk since it
        // was set; then nothing loads.
        if ( _savedGameIndex < savedGameDatas.Count )
        {
            GameController.Instance.saveManager.LoadGame( savedGameDatas[_savedGameIndex] );
        }
    }

    void ShowSavedGame()
    {
        var savedGameDatas = GameController.Instance.saveManager.savedGameDatas;
        if ( _savedGameIndex < savedGameDatas.Count )
        {
            var savedGameData = savedGameDatas[_savedGameIndex];
            _savedGameText.text = string.Format( "{0}\n{1}{2}", savedGameData.fileName, savedGameData.created,
                                                 savedGameData.isCreative ? "\nCreative" : string.Empty );
        }
        else
        {
            _savedGameText.text = "No saved games";
        }
    }
}
