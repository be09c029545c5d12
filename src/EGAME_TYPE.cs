/// <summary>
/// What a game is started for (GameIntent.Type).
/// </summary>
public enum EGAME_TYPE
{
    Exercise,
    Lesson,
}
