/*
 * Lists the head dresses the player owns in a YScroller, highlights the one currently selected,
 * and sends the choice to the server on confirm. Awake hooks up the cell callback and the purchase
 * broadcast, and Init must run before either one uses the id list. A cell click hands the dress id
 * and SetCurrentSelect to an outer handler, which can then move the highlight. On confirm the view
 * checks the selection and the network, opens a loading UI, registers a one-shot listener, and
 * then sends the update.
 */
using UnityEngine;
using UnityFramework;

public class MyHeadDressView : BaseHeadView {
    [SerializeField] private ResProvider _headDressResProvider;

    YScroller _yScroller;
    Callback<string, Callback<string>> _headDressClick;
    /// <summary>
    /// A reference obtained from ProxyTask in Init. The scroller's row count and the row-index
    /// lookups both read from it.
    /// </summary>
    System.Collections.Generic.List<string> _haveDressIdList;
    string _currentSelectId;

    void Awake() {
        _yScroller = GetComponent<YScroller>();
        _yScroller.SetOnCellViewShowCallback(SetCellView);
        BroadcastManager.AddListener<NetResultData>((ushort)ENETPUSHTYPE.BUYHEADDRESS,OnBuyHeadDressDone);
    }

    private void OnDestroy() {
        BroadcastManager.RemoveListener<NetResultData>((ushort)ENETPUSHTYPE.BUYHEADDRESS, OnBuyHeadDressDone);
    }

    public override void Init(bool isDataRequestSuccsee = true) {
        _haveDressIdList = ProxyTask.Instance.HeadDressInfo.HaveDressIdList;
        _yScroller.SetData(_haveDressIdList.Count);
    }
    /// <summary>
    /// After a successful purchase, the row count is read again from the list obtained in Init;
    /// failed purchases leave the scroller unchanged.
    /// </summary>
    private void OnBuyHeadDressDone(NetResultData netResult) {
        if (netResult.ErrorCode==EERRORCODE.RequestSuccess) {
            _yScroller.SetData(_haveDressIdList.Count);
        }
    }
    public override void UpdateView() {
        SetCurrentSelect(ProxyPlayer.Instance.CurrentUserInfo.GameInfo.HeadDress);
    }

    /// <summary>
    /// Refreshing the scroller re-runs SetCellView for the visible rows, which moves the highlight
    /// to the new id.
    /// </summary>
    void SetCurrentSelect(string current) {
        _currentSelectId = current;
        _yScroller.Refresh();
    }

    public void SetHeadDressClick(Callback<string,Callback<string>> click) {
        _headDressClick = click;
    }

    /// <summary>
    /// The handler also receives SetCurrentSelect, so it decides whether and when the highlighted
    /// id changes.
    /// </summary>
    void OnHeadDressClick(int index) {
        _headDressClick?.Invoke(_haveDressIdList[index], SetCurrentSelect);
    }

    void SetCellView(YScrollerCellView cell, int dataIndex) {
        (cell as MyHeadDressItem).SetData(_headDressResProvider.GetSprite(_haveDressIdList[dataIndex]), _haveDressIdList[dataIndex] == _currentSelectId, OnHeadDressClick);
    }

    public override void OnOkBtnClick(Callback<bool> okFinishResult) {
        base.OnOkBtnClick(okFinishResult);
        // The selection must be one of the owned ids, so a null selection also ends here and
        // reports false.
        if (!_haveDressIdList.Contains(_currentSelectId)) {
            XMDebug.Log("设置头像装扮id:" + _currentSelectId + "列表里没找到");
            okFinishResult?.Invoke(false);
            return;
        }
        if (!CmdNetStageWarring.CheckNetStage()) {
            CmdNetStageWarring.ShowNoneNetWorkToast();
            okFinishResult?.Invoke(false);
            return;
        }
        // The variable is declared as null first so that the lambda can capture itself and pass
        // itself on for removal once the response arrives.
        Callback<NetResultData> onSetHeadDressDone = null;
        onSetHeadDressDone = result => OnSetHeadDressDone(result, okFinishResult, onSetHeadDressDone);
        UIManager.Instance.OpenUI(EUITYPE.LoadingSimple, (ui) => {
            // The listener is added inside the loading UI's open callback and before the request
            // is sent, so a reply cannot come in before anyone is listening.
            BroadcastManager.AddListener<NetResultData>((ushort)ENETPUSHTYPE.UPDATEHEADDRESS, onSetHeadDressDone);
            ProxyTask.Instance.OnUpdateHeadDress(_currentSelectId);
        });
    }

    void OnSetHeadDressDone(NetResultData result, Callback<bool> okFinishResult, Callback<NetResultData> listener) {
        UIManager.Instance.CloseUI(EUITYPE.LoadingSimple);
        BroadcastManager.RemoveListener<NetResultData>((ushort)ENETPUSHTYPE.UPDATEHEADDRESS, listener);
        if (result.ErrorCode==EERRORCODE.RequestSuccess) {
            CommonUtil.ShowToast(result.Msg);
            okFinishResult?.Invoke(true);
            return;
        }
        // The message is shown as a toast only when the login-exception handler does not take care
        // of the error code.
        if (!LoginManager.Instance.DealLoginException(result.ErrorCode)) {
            CommonUtil.ShowToast(result.Msg);
        }
        okFinishResult?.Invoke(false);
    }
}
