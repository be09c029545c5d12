using System;
using UnityEngine;

/// <summary>
/// The game's content and the player's progress in it: the exercises with the user's best
/// scores, the lessons with their archives, and which games were entered before (all kept in
/// PlayerPrefs).
/// </summary>
public class ProxyGame
{
    private const string SAVE_KEY_ENTERED = "GameEntered_";
    private const string SAVE_KEY_EXERCISE_SCORE = "ExerciseScore_";

    private static ProxyGame _instance;

    public static ProxyGame Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new ProxyGame();
            }
            return _instance;
        }
    }

    private readonly TeachArchive _teachArchive = new TeachArchive();

    public TeachArchive TeachArchive
    {
        get { return _teachArchive; }
    }

    /// <summary>Every exercise of the table, in order, with the current user's best scores.</summary>
    public ExerciseInfo[] GetAllExerciseInfo()
    {
        return XmlManager.Instance.ExerciseData.Exercises.ConvertAll(d => new ExerciseInfo(d, PlayerPrefs.GetInt(ScoreKey(d.ID)))).ToArray();
    }

    /// <summary>Null when no exercise has the id.</summary>
    public ExerciseInfo GetExerciseInfo(string id)
    {
        return Array.Find(GetAllExerciseInfo(), info => info.ID == id);
    }

    /// <summary>The lesson table's modules, in order.</summary>
    public TeachModuleInfo[] GetAllTeachModuleInfo()
    {
        return XmlManager.Instance.TeachData.Modules;
    }

    /// <summary>Null when no lesson level has the id.</summary>
    public LevelInfo GetLevelInfo(string levelId)
    {
        return XmlManager.Instance.TeachData.Levels.Find(l => l.LevelID == levelId);
    }

    /// <summary>The game level at that index of the lesson (a lesson's GameIntent).</summary>
    public LevelInfo GetLevelInfo(string lessonId, int indexInLesson)
    {
        return XmlManager.Instance.TeachData.Levels.Find(l => l.LessonID == lessonId && l.IndexInLesson == indexInLesson && l.Type == ELEVELTYPE.Game);
    }

    /// <summary>Keeps the score when it beats the user's best.</summary>
    public void SaveExerciseScore(string id, int score)
    {
        if (score > PlayerPrefs.GetInt(ScoreKey(id)))
        {
            PlayerPrefs.SetInt(ScoreKey(id), score);
            PlayerPrefs.Save();
        }
    }

    /// <summary>True until SetEntered is called for the same game.</summary>
    public bool IsFirstEnter(EGAME_TYPE type, string id)
    {
        return !PlayerPrefs.HasKey(SAVE_KEY_ENTERED + type + "_" + id);
    }

    public void SetEntered(EGAME_TYPE type, string id)
    {
        PlayerPrefs.SetInt(SAVE_KEY_ENTERED + type + "_" + id, 1);
        PlayerPrefs.Save();
    }

    private static string ScoreKey(string id)
    {
        return SAVE_KEY_EXERCISE_SCORE + ProxyPlayer.Instance.CurrentUserInfo.Id + "_" + id;
    }
}
