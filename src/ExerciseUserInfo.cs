/// <summary>
/// The current user's progress in one exercise.
/// </summary>
public class ExerciseUserInfo
{
    /// <summary>The best score so far.</summary>
    public int Score;
}
