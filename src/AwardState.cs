/// <summary>
/// A level reward's state: the level is not reached, the reward waits, or it was claimed.
/// </summary>
public enum AwardState
{
    NoCanGet,
    WaitGet,
    HavedGet,
}
