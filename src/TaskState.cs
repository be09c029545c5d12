/// <summary>
/// A task's state, the server's task_state.
/// </summary>
public enum TaskState
{
    Unfinished = 0,
    WaitGetReward = 1,
    HavedGetReward = 2,
}
