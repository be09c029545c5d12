using UnityEngine;
using UnityFramework;

/// <summary>
/// Starts and ends the mini-games: Begin closes the picker (and a lesson's loading screen), opens
/// the in-game overlay (GameCommon for lessons) and starts the game of the intent's GameID; Quit
/// ends it and broadcasts 2002.
/// </summary>
public class GameController
{
    // The mini-games are not part of the project: this one placeholder stands for every GameID.
    private const string GAME_PREFAB = "Game/PlaceholderGame";

    private static GameController _instance;

    public static GameController Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new GameController();
            }
            return _instance;
        }
    }

    private GameBase _game;

    /// <summary>A game still running (a replay from the results) is replaced.</summary>
    public void Begin(GameIntent intent)
    {
        DestroyGame();
        bool isLesson = intent.Type == EGAME_TYPE.Lesson;
        bool isExercise = intent.Type == EGAME_TYPE.Exercise;
        UIManager.Instance.CloseUI(isLesson ? EUITYPE.TeachLevelChoose : EUITYPE.ExerciseChoose);
        UIManager.Instance.CloseUI(EUITYPE.LoadingGame);
        UIManager.Instance.OpenUI(isExercise ? EUITYPE.ExerciseGame : EUITYPE.GameCommon);
        GameObject go = Object.Instantiate(Resources.Load<GameObject>(GAME_PREFAB));
        go.name = "Game";
        _game = go.GetComponent<GameBase>();
        // A lesson's first entry is kept per level; a developer's try is not kept.
        if (intent.Type != EGAME_TYPE.Test)
        {
            ProxyGame.Instance.SetEntered(intent.Type, isLesson ? ProxyGame.Instance.GetLevelInfo(intent.ID, intent.Index).LevelID : intent.ID);
        }
        _game.Begin(intent);
    }

    /// <summary>Destroys the game and closes its overlay.</summary>
    public void Quit()
    {
        DestroyGame();
        UIManager.Instance.CloseUI(EUITYPE.ExerciseGame);
        UIManager.Instance.CloseUI(EUITYPE.GameCommon);
        BroadcastManager.Broadcast(2002);
    }

    private void DestroyGame()
    {
        if (_game != null)
        {
            Object.Destroy(_game.gameObject);
            _game = null;
        }
    }
}
