using System.Collections;
using System.Collections.Generic;
using Common.Const;
using UnityFramework;

/// <summary>
/// The task board's requests. Each reply is broadcast as a NetResultData on its id, on failure
/// too, after TaskInfo or HeadDressInfo has taken in what it carries. Coin totals in replies are
/// left to the caller: the cached CoinTotal is not written here.
/// </summary>
public class ProxyTask
{
    private static ProxyTask _instance;

    public static ProxyTask Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new ProxyTask();
            }
            return _instance;
        }
    }

    public TaskInfo TaskInfo { get; } = new TaskInfo();

    public HeadDressInfo HeadDressInfo { get; } = new HeadDressInfo();

    public void OnGetTaskFormServer()
    {
        Send(NetCmd.GetTask, null, null, (ushort)TaskMsgId.TaskDone, data =>
        {
            TaskInfo.TaskList.Clear();
            foreach (Hashtable task in (ArrayList)data["task_list"])
            {
                TaskInfo.TaskList.Add(new TaskMessage(task));
            }
            TaskInfo.HaveWaitGetLevelReward = true.Equals(data["have_wait_get_level_reward"]);
        });
    }

    public void GetTaskRewardFromServer(string taskId)
    {
        Send(NetCmd.GetTaskReward, "id", taskId, (ushort)TaskMsgId.GetTaskDone, null);
    }

    public void OnGetAllTaskRewardFromServer()
    {
        Send(NetCmd.GetAllTaskReward, null, null, (ushort)TaskMsgId.GetAllTaskDone, null);
    }

    public void OnGetHeadDressFormServer()
    {
        Send(NetCmd.GetHeadDress, null, null, (ushort)TaskMsgId.HeadDressDone, data =>
        {
            HeadDressInfo.HaveDressIdList.Clear();
            HeadDressInfo.HaveDressIdList.AddRange(HashtableUtility.GetArrayValueByArrayList<string>(data, "have_dress_id_array"));
        });
    }

    /// <summary>On success the player wears it: saved locally and ON_HEAD_DRESS_UPDATE broadcast.</summary>
    public void OnUpdateHeadDress(string headDressId)
    {
        Send(NetCmd.UpdateHeadDress, "head_dress_id", headDressId, (ushort)ENETPUSHTYPE.UPDATEHEADDRESS, data =>
        {
            ProxyPlayer.Instance.CurrentUserInfo.GameInfo.HeadDress = headDressId;
            ProxyPlayer.Instance.SaveLocalUserInfo();
            BroadcastManager.Broadcast(EngineEvent.ON_HEAD_DRESS_UPDATE);
        });
    }

    public void OnGetLevelRewardInfoFormServer()
    {
        Send(NetCmd.GetLevelRewardInfo, null, null, (ushort)TaskMsgId.GetLevelRewardDone, data =>
        {
            TaskInfo.HavedGetLevelList.Clear();
            TaskInfo.HavedGetLevelList.AddRange(HashtableUtility.GetArrayValueByArrayList<int>(data, "haved_get_level_array"));
        });
    }

    /// <summary>Claims the level's reward; the reply carries level and coin_total.</summary>
    public void GetLevelRewardFromServer(int level)
    {
        Send(NetCmd.GetLevelReward, "level", level.ToString(), (ushort)TaskMsgId.LevelRewardDone, data =>
        {
            TaskInfo.HavedGetLevelList.Add(level);
        });
    }

    /// <summary>Posts the command with the player's pauth and one optional field.</summary>
    private void Send(string cmd, string key, string value, ushort replyId, Callback<Hashtable> onSuccess)
    {
        Dictionary<string, string> form = new Dictionary<string, string>();
        form["pauth"] = ProxyPlayer.Instance.CurrentUserInfo.PAuth;
        if (key != null)
        {
            form[key] = value;
        }
        NetworkManager.Instance.SendCmd(cmd, form, handle =>
        {
            NetResultData result = CmdRequestData.GetResultData(handle, false);
            if (result.ErrorCode == EERRORCODE.RequestSuccess && onSuccess != null)
            {
                onSuccess(result.ResultData);
            }
            BroadcastManager.Broadcast(replyId, result);
        });
    }
}
