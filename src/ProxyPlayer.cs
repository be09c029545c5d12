using System;
using System.Collections;
using System.Collections.Generic;
using Common.Const;
using UnityEngine;
using UnityFramework;

/// <summary>
/// The player's account: the current user (the guest until a sign-in), its local copy, the
/// sign-in and the pay status. Every sign-in result is broadcast on HallMsgId.RefreshMenuByLoginInfo
/// (3005) with a bool, on failure too.
/// </summary>
public class ProxyPlayer
{
    private const string SAVE_KEY_USER_INFO = "LocalUserInfo";

    private static ProxyPlayer _instance;

    public static ProxyPlayer Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new ProxyPlayer();
            }
            return _instance;
        }
    }

    private UserAccountInfo _currentUserInfo = new UserAccountInfo(null);

    public UserAccountInfo CurrentUserInfo
    {
        get { return _currentUserInfo; }
    }

    public bool IsLogin
    {
        get { return !string.IsNullOrEmpty(_currentUserInfo.PAuth); }
    }

    public int RestTime
    {
        get { return _currentUserInfo.RestTime; }
    }

    public int RestPlayTimes
    {
        get { return _currentUserInfo.RestPlayTimes; }
    }

    public bool OperationNetSwitch
    {
        get { return _currentUserInfo.OperationNetSwitch; }
    }

    public int TodayLearnPlayTimes
    {
        get { return _currentUserInfo.LearnPlayDate == Today ? _currentUserInfo.TodayLearnPlayTimes : 0; }
    }

    private static string Today
    {
        get { return DateTime.Now.ToString("yyyy-MM-dd"); }
    }

    public void AddTodayLearnPlayTimes()
    {
        _currentUserInfo.TodayLearnPlayTimes = TodayLearnPlayTimes + 1;
        _currentUserInfo.LearnPlayDate = Today;
        SaveLocalUserInfo();
    }

    /// <summary>Restores the user saved by SaveLocalUserInfo; the guest when nothing was saved.</summary>
    public void LoadLocalUserInfo()
    {
        _currentUserInfo = new UserAccountInfo(MiniJSON.jsonDecode(PlayerPrefs.GetString(SAVE_KEY_USER_INFO)) as Hashtable);
    }

    public void SaveLocalUserInfo()
    {
        PlayerPrefs.SetString(SAVE_KEY_USER_INFO, _currentUserInfo.ToHash().toJson());
        PlayerPrefs.Save();
    }

    /// <summary>Signs in the test account of the settings TestAccount and TestPassword.</summary>
    public void TestLogin()
    {
        Login(ConfigManager.Instance.GetString("TestAccount"), ConfigManager.Instance.GetString("TestPassword"));
    }

    /// <summary>Signs in; on success the server's user becomes the current user and is saved.</summary>
    public void Login(string mobile, string password)
    {
        Dictionary<string, string> form = new Dictionary<string, string>();
        form["mobile"] = mobile;
        form["password"] = password;
        NetworkManager.Instance.SendCmd(NetCmd.Login, form, handle =>
        {
            NetResultData result = CmdRequestData.GetResultData(handle, false);
            bool success = result.ErrorCode == EERRORCODE.RequestSuccess && result.ResultData != null;
            if (success)
            {
                UserAccountInfo user = new UserAccountInfo(result.ResultData["user"] as Hashtable);
                user.PAuth = HashtableUtility.GetSafeStringValue(result.ResultData, "pauth");
                SetCurrentUser(user);
            }
            else
            {
                Debug.Log("Login failed: " + result.ErrorCode + " " + result.Msg);
            }
            BroadcastManager.Broadcast<bool>((ushort)HallMsgId.RefreshMenuByLoginInfo, success);
        });
    }

    /// <summary>Forgets the signed-in user: the guest becomes current and is saved.</summary>
    public void Logout()
    {
        SetCurrentUser(new UserAccountInfo(null));
    }

    /// <summary>Makes the user current and saves it. Today's lesson count stays, as it belongs to this device.</summary>
    private void SetCurrentUser(UserAccountInfo user)
    {
        user.TodayLearnPlayTimes = _currentUserInfo.TodayLearnPlayTimes;
        user.LearnPlayDate = _currentUserInfo.LearnPlayDate;
        _currentUserInfo = user;
        SaveLocalUserInfo();
    }

    /// <summary>Records that the trial notice was opened, locally and on the server.</summary>
    public void SetOpenedExperienceActivete()
    {
        _currentUserInfo.GameInfo.ExperienceOpened = true;
        SaveLocalUserInfo();
        if (IsLogin)
        {
            NetworkManager.Instance.SendCmd(NetCmd.ExperienceOpened, AuthForm(), null);
        }
    }

    /// <summary>
    /// Asks the server for the paid lessons' state: onDone(code, state, needShowExpireWin). No
    /// reply gives BuyStatusEmptyOfflineContinue; any other failure gives its code and None.
    /// </summary>
    public void CheckSectionPayed(Callback<EERRORCODE, ELESSONBUYSTATE, bool> onDone)
    {
        NetworkManager.Instance.SendCmd(NetCmd.PayStatus, AuthForm(), handle =>
        {
            NetResultData result = CmdRequestData.GetResultData(handle, false);
            if (result.ErrorCode == EERRORCODE.NetError)
            {
                onDone(EERRORCODE.BuyStatusEmptyOfflineContinue, ELESSONBUYSTATE.None, false);
                return;
            }
            bool success = result.ErrorCode == EERRORCODE.RequestSuccess;
            ELESSONBUYSTATE state = success ? (ELESSONBUYSTATE)HashtableUtility.GetSafeIntValue(result.ResultData, "buy_state") : ELESSONBUYSTATE.None;
            onDone(result.ErrorCode, state, success && true.Equals(result.ResultData["show_expire_win"]));
        });
    }

    private Dictionary<string, string> AuthForm()
    {
        Dictionary<string, string> form = new Dictionary<string, string>();
        form["pauth"] = _currentUserInfo.PAuth;
        return form;
    }
}
