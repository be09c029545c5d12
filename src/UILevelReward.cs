/*
 * The list of rewarding levels is built once in OnCreate and reused on every visit. Each row's
 * state is worked out again when it is shown, from the claimed list in ProxyTask and the player's
 * level. A claim listens for the LevelRewardDone broadcast, then asks ProxyTask to send the
 * request behind a loading screen.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityFramework;

/// <summary>
/// The level reward screen, opened from the task board: one row for each level of the table that
/// carries a reward. A reached level's reward is claimed with its row; back returns to the board.
/// </summary>
public class UILevelReward : UIBase
{
    [SerializeField]
    private YScroller _scroller;
    [SerializeField]
    private ResProvider _resProvider;
    [SerializeField]
    private UIButton _returnBtn;

    private readonly List<UserLevelData> _levels = new List<UserLevelData>();

    public override void OnCreate()
    {
        base.OnCreate();
        _returnBtn.SetClickCallback(OnBackPressed);
        _scroller.SetOnCellViewShowCallback(OnCellShow);
        UserLevelXml table = XmlManager.Instance.UserLevelData;
        // The scan stops at the first level missing from the table: with rows 1 to 10 and no row
        // 11, levels 1 to 10 are read.
        for (int level = 1; table.GetUserLevelDataByLevel(level) != null; level++)
        {
            UserLevelData data = table.GetUserLevelDataByLevel(level);
            if (data.CoinReward > 0 || data.ItemRewardType > 0)
            {
                _levels.Add(data);
            }
        }
    }

    protected override void GetIntentHandle(UIIntent intent)
    {
        base.GetIntentHandle(intent);
        _scroller.SetData(_levels.Count);
    }

    public override void OnBackPressed()
    {
        BackTo(EUITYPE.Task);
    }

    private AwardState GetState(UserLevelData data)
    {
        if (ProxyTask.Instance.TaskInfo.HavedGetLevelList.Contains(data.Level))
        {
            return AwardState.HavedGet;
        }
        // For a player at level 5, an unclaimed level 3 gives WaitGet and level 7 gives NoCanGet.
        return data.Level <= ProxyPlayer.Instance.CurrentUserInfo.GameInfo.UserLevel ? AwardState.WaitGet : AwardState.NoCanGet;
    }

    private void OnCellShow(YScrollerCellView cell, int dataIndex)
    {
        ((LevelRewardItem)cell).SetData(_resProvider, _levels[dataIndex], GetState(_levels[dataIndex]), OnItemClick);
    }

    /// <summary>Only a waiting reward is claimed; the claimed coins go into the cached total.</summary>
    private void OnItemClick(int dataIndex)
    {
        if (!_handelAble || GetState(_levels[dataIndex]) != AwardState.WaitGet)
        {
            return;
        }
        _handelAble = false;
        // Set to null first so the lambda can name itself and remove its own listener.
        Callback<NetResultData> onDone = null;
        onDone = result =>
        {
            UIManager.Instance.CloseUI(EUITYPE.LoadingSimple);
            // Removed at once so each click handles one reply and later broadcasts do not reach
            // this row.
            BroadcastManager.RemoveListener<NetResultData>((ushort)TaskMsgId.LevelRewardDone, onDone);
            if (result.ErrorCode == EERRORCODE.RequestSuccess)
            {
                ProxyPlayer.Instance.CurrentUserInfo.GameInfo.CoinTotal = HashtableUtility.GetSafeIntValue(result.ResultData, "coin_total");
                ProxyPlayer.Instance.SaveLocalUserInfo();
                // ProxyTask adds the level to the claimed list before broadcasting, so the
                // refreshed row shows it as claimed.
                _scroller.Refresh();
            }
            else if (!LoginManager.Instance.DealLoginException(result.ErrorCode))
            {
                CommonUtil.ShowToast(result.Msg);
            }
            // Runs on failure too, so the screen accepts clicks again.
            _handelAble = true;
        };
        // Listening starts before the request goes out so the reply cannot be missed.
        BroadcastManager.AddListener<NetResultData>((ushort)TaskMsgId.LevelRewardDone, onDone);
        UIManager.Instance.OpenUI(EUITYPE.LoadingSimple, ui => ProxyTask.Instance.GetLevelRewardFromServer(_levels[dataIndex].Level));
    }
}
