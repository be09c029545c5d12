using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One task on the board: its number, its name and a button labelled by its state; a click hands
/// the item to the board.
/// </summary>
public class TaskItem : MonoBehaviour
{
    [SerializeField]
    private Text _indexTxt;
    [SerializeField]
    private Text _nameTxt;
    [SerializeField]
    private UIButton _btn;
    [SerializeField]
    private Text _stateTxt;

    private Callback<TaskItem> _onClick;

    public TaskMessage TaskMessage { get; private set; }

    public void InitTask(TaskMessage msg, Callback<TaskItem> onClick)
    {
        TaskMessage = msg;
        _onClick = onClick;
        _btn.SetClickCallback(OnBtnClick);
        Redraw();
    }

    /// <summary>The task's reward was claimed.</summary>
    public void UpdateTaskState()
    {
        TaskMessage.TaskState = TaskState.HavedGetReward;
        Redraw();
    }

    private void Redraw()
    {
        _indexTxt.text = TaskMessage.Index.ToString();
        _nameTxt.text = TaskMessage.Name;
        _stateTxt.text = TaskMessage.TaskState == TaskState.Unfinished ? "去完成" : TaskMessage.TaskState == TaskState.WaitGetReward ? "领取奖励" : "已领取";
    }

    private void OnBtnClick()
    {
        _onClick(this);
    }
}
