/// <summary>
/// What a game is started for (GameIntent.Type).
/// </summary>
public enum EGAME_TYPE
{
    Exercise,
    Lesson,
    /// <summary>A developer's try of one game (EditorGameTest): it only plays, then quits.</summary>
    Test,
}
