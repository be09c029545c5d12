using System.Collections.Generic;

/// <summary>
/// The task board's state as the server last sent it.
/// </summary>
public class TaskInfo
{
    public List<TaskMessage> TaskList { get; } = new List<TaskMessage>();
    public bool HaveWaitGetLevelReward { get; set; }
    /// <summary>The levels whose reward was claimed.</summary>
    public List<int> HavedGetLevelList { get; } = new List<int>();
}
