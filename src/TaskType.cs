/// <summary>
/// What a task asks for, the server's task_type.
/// </summary>
public enum TaskType
{
    CostCoin = 1,
    FinishTeachLevelOnce = 2,
    FinishExerciseOnce = 3,
    DressMathWorldOnce = 4,
}
