/*
 * A panel for editing the current user's name, sex and head icon. Show loads the user's values and
 * opens the panel, and each head button picks the icon whose id is its own name. OK posts the form
 * with the update_user_info command. On success the reply is applied to CurrentUserInfo, the user
 * is saved locally and ON_HEAD_UPDATE is broadcast before the panel closes. Show sets the finish
 * callback, so it has to run before OK or close.
 */
using System.Collections.Generic;
using Common.Const;
using UnityEngine;
using UnityEngine.UI;
using UnityFramework;

/// <summary>
/// The task board's panel for editing the player's name, sex and head icon (the head buttons are
/// named after their icon ids). OK saves the edit on the server; onFinish then gets true, and
/// closing gets false.
/// </summary>
public class EditUserInfo : MonoBehaviour
{
    [SerializeField]
    private InputField _nameInput;
    [SerializeField]
    private Toggle _womenToggle;
    [SerializeField]
    private UIButton[] _headBtns;
    [SerializeField]
    private Image _headImg;
    [SerializeField]
    private UIButton _okBtn;
    [SerializeField]
    private UIButton _closeBtn;

    private Callback<bool> _onFinish;
    private string _iconId;

    private void Awake()
    {
        foreach (UIButton btn in _headBtns)
        {
            // Each click lambda captures its own button, so every head selects its own name.
            UIButton head = btn;
            head.SetClickCallback(() => SetIcon(head.name));
        }
        _okBtn.SetClickCallback(OnOkClick);
        _closeBtn.SetClickCallback(OnBackPressed);
    }

    public void Show(Callback<bool> onFinish)
    {
        UserAccountInfo user = ProxyPlayer.Instance.CurrentUserInfo;
        _onFinish = onFinish;
        _nameInput.text = user.UserName;
        // A UserSex of 2 turns the women toggle on. Any other value shows it off, so a save then
        // sends "1".
        _womenToggle.isOn = user.UserSex == 2;
        SetIcon(user.UserIconId);
        gameObject.SetActive(true);
    }

    public void OnBackPressed()
    {
        Finish(false);
    }

    private void SetIcon(string id)
    {
        _iconId = id;
        // An icon id that no button is named after still becomes _iconId, but the preview image is
        // cleared.
        UIButton head = System.Array.Find(_headBtns, b => b.name == id);
        _headImg.sprite = head != null ? head.GetComponent<Image>().sprite : null;
    }

    private void OnOkClick()
    {
        Dictionary<string, string> form = new Dictionary<string, string>();
        form["pauth"] = ProxyPlayer.Instance.CurrentUserInfo.PAuth;
        form["user_name"] = _nameInput.text;
        form["user_sex"] = _womenToggle.isOn ? "2" : "1";
        form["user_icon_id"] = _iconId;
        NetworkManager.Instance.SendCmd(NetCmd.UpdateUserInfo, form, handle =>
        {
            NetResultData result = CmdRequestData.GetResultData(handle, false);
            // A failed save keeps the panel open with the edit, so it can be sent again.
            if (result.ErrorCode != EERRORCODE.RequestSuccess)
            {
                // Login errors are left to LoginManager. Only other errors show the server's
                // message as a toast.
                if (!LoginManager.Instance.DealLoginException(result.ErrorCode))
                {
                    CommonUtil.ShowToast(result.Msg);
                }
                return;
            }
            UserAccountInfo user = ProxyPlayer.Instance.CurrentUserInfo;
            // Name and sex come from the form that was sent, not from the input fields, which may
            // have changed while the reply was pending.
            user.UserName = form["user_name"];
            user.UserSex = int.Parse(form["user_sex"]);
            user.UserIconId = _iconId;
            ProxyPlayer.Instance.SaveLocalUserInfo();
            BroadcastManager.Broadcast(EngineEvent.ON_HEAD_UPDATE);
            Finish(true);
        });
    }

    private void Finish(bool result)
    {
        gameObject.SetActive(false);
        _onFinish(result);
    }
}
