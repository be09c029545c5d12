/// <summary>
/// What GameController.Begin starts: the game GameID for the exercise ID, or for a lesson level
/// (ID the lesson, Index the level's IndexInLesson, LevelIndex the level within the game).
/// </summary>
public class GameIntent
{
    public EGAME_TYPE Type;
    public string ID;
    public int Index;
    public bool NeedRookieGuide;
    /// <summary>The best score before this round.</summary>
    public int HistoryScore;
    public string GameID;
    public bool IsGuideLevel;
    public string ModuleID;
    public int LevelIndex;
}
