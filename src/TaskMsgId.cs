/// <summary>
/// Reply ids of ProxyTask's requests, cast to ushort; each carries a NetResultData. All broadcast
/// ids share one ushort space.
/// </summary>
public enum TaskMsgId : ushort
{
    TaskDone = 3401,
    HeadDressDone = 3402,
    GetLevelRewardDone = 3403,
    GetTaskDone = 3404,
    GetAllTaskDone = 3405,
    /// <summary>A level's reward was claimed (ProxyTask.GetLevelRewardFromServer).</summary>
    LevelRewardDone = 3406,
}
