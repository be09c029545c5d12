using System.Collections;
using UnityFramework;

/// <summary>
/// One task of the server's task list. Index is its 1-based place on the board.
/// </summary>
public class TaskMessage
{
    public int Index { get; set; }
    public string Id { get; private set; }
    public string Name { get; private set; }
    public TaskType TaskType { get; private set; }
    public TaskState TaskState { get; set; }

    public TaskMessage(Hashtable ht)
    {
        Id = HashtableUtility.GetSafeStringValue(ht, "id");
        Name = HashtableUtility.GetSafeStringValue(ht, "name");
        TaskType = (TaskType)HashtableUtility.GetSafeIntValue(ht, "task_type");
        TaskState = (TaskState)HashtableUtility.GetSafeIntValue(ht, "task_state");
    }
}
