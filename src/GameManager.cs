using System;
using System.Collections;
using UnityEngine;
using UnityFramework;

/// <summary>
/// The game's start: loads the tables, the UI and the settings, restores the saved user, starts
/// the rest reminder and the teenager lock, opens
/// the main menu with the resource check above it, and shows the trial-course tip once.
/// </summary>
public class GameManager : MonoBehaviour
{
    public static GameManager Instance { get; private set; }

    private bool _showedExperienceTip;
    private bool _userRestored;

    private void Awake()
    {
        Instance = this;
    }

    private void Start()
    {
        StartCoroutine(IE_Init());
    }

    private IEnumerator IE_Init()
    {
        ULog.Instance.Init();
        yield return XmlManager.Instance.WaitParseXml(null);
        yield return UIManager.Instance.Init();
        yield return ConfigManager.Instance.Init();
        ProxyPlayer.Instance.LoadLocalUserInfo();
        _userRestored = true;
        GameRest.Instance.Init();
        InvokeRepeating("OnSecondPassed", 1f, 1f);
        TeenagerLockTimeUtil.Instance.Init();
        BroadcastManager.AddListener<bool>((ushort)HallMsgId.RefreshMenuByLoginInfo, OnLogin);
        PlayCommonBgm();
        UIManager.Instance.OpenUI(EUITYPE.MainMenu);
        UIManager.Instance.OpenUI(EUITYPE.UpdateRes);
        CheckExperienceTip();
    }

    private void OnDestroy()
    {
        BroadcastManager.RemoveListener<bool>((ushort)HallMsgId.RefreshMenuByLoginInfo, OnLogin);
        // Before IE_Init restored the saved user, the current one is an empty guest: saving it would wipe the saved user.
        if (_userRestored)
        {
            ProxyPlayer.Instance.SaveLocalUserInfo();
        }
    }

    public void SetShowedExperienceTip()
    {
        _showedExperienceTip = true;
    }

    public void PlayCommonBgm()
    {
        AudioManager.Instance.PlayMusic(Resources.Load<AudioClip>("Audio/CommonBgm"));
    }

    /// <summary>Each second of play counts towards the rest reminder.</summary>
    private void OnSecondPassed()
    {
        GameRest.Instance.TimePassed(1);
    }

    /// <summary>The signed-in user's rest time from the server restarts the rest count.</summary>
    private void OnLogin(bool success)
    {
        if (success)
        {
            BroadcastManager.Broadcast<int>(EngineEvent.ON_REST_TIME_UPDATE, ProxyPlayer.Instance.RestTime);
        }
        CheckExperienceTip();
    }

    /// <summary>Opens the trial-course tip while the trial runs, unless it was shown already.</summary>
    private void CheckExperienceTip()
    {
        var gameInfo = ProxyPlayer.Instance.CurrentUserInfo.GameInfo;
        if (!_showedExperienceTip && !gameInfo.ExperienceOpened && gameInfo.ExperienceDueDate > DateTimeOffset.Now.ToUnixTimeSeconds())
        {
            UIManager.Instance.OpenUI(EUITYPE.ExperienceActivate);
        }
    }
}
