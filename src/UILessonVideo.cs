/*
 * Plays a lesson video full screen and records its completion. GetIntentHandle reads the lesson
 * ids and URL, prepares the video and starts a 45-second timeout; OnVideoPrepared cancels that
 * timeout, starts playback and checks the network. Each frame, Update moves the preview slider and
 * time text along with playback and hides the control bar after five idle seconds. When the video
 * ends, progress is uploaded for logged-in players or saved locally, a game-over screen appears,
 * and after three seconds the view returns to lesson selection. Network changes and exit requests
 * pause playback behind tip windows or the quit panel.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using UnityFramework;

public class UILessonVideo : UIBase
{
    [SerializeField]
    private UIButton _btnBack;
    [SerializeField]
    private VideoController _videoController;
    [SerializeField]
    private RawImage _rawImage;
    [SerializeField]
    private Button _btnShowBar;
    [SerializeField]
    private GameObject _progressBar;
    [SerializeField]
    private Slider _positionSlider;
    [SerializeField]
    private Slider _previewSlider;
    [SerializeField]
    private Text _txtCurTime;
    [SerializeField]
    private Text _txtTotalTime;
    [SerializeField]
    private UIButton _btnPause;
    [SerializeField]
    private Sprite _imgPauseBtn;
    [SerializeField]
    private Sprite _imgPlayBtn;
    [SerializeField]
    private GameObject _quitPannel;
    [SerializeField]
    private UIButton _btnPlay;
    [SerializeField]
    private UIButton _btnQuit;

    /// <summary>
    /// Holds the prepare-timeout coroutine so that OnVideoPrepared can stop it before it sends the
    /// player back.
    /// </summary>
    private Coroutine _prepareTimeOutCheck;
    private LevelArchiveData _currentArchive;
    /// <summary>
    /// True only while an upload is in progress; OnUplaodDataDone ignores any reply that arrives
    /// after this has been cleared.
    /// </summary>
    private bool _isWaitting;

    private int _clipHour;
    private int _clipMin;
    private int _clipSec;

    private int _curHour;
    private int _curMin;
    private int _curSec;

    private bool _isHideBarTimerStarted;
    /// <summary>
    /// Seconds the control bar stays visible with no activity. Seeking and pressing pause or play
    /// reset the countdown to zero.
    /// </summary>
    private const int _autoHideBarTime = 5;
    private float _timerOfHideBar;

    /// <summary>
    /// The last playback fraction written to the preview slider, used to skip work when playback
    /// has not moved.
    /// </summary>
    private float _recordVideoTimeValue;
    /// <summary>
    /// Once set, the mobile-network tip is never shown again for this view instance.
    /// </summary>
    private bool _isMobileTipShowed;
    /// <summary>
    /// While a tip window is open, CheckNetState does nothing, so two tips cannot stack.
    /// </summary>
    private bool _isTipWinShow;

    private void Update() {
        // Playback is tracked as a fraction: Time 30 with Duration 120 gives 0.25. The slider and
        // clock are updated only when that fraction changes by more than 0.0001.
        if (Mathf.Abs((float)_videoController.Time / _videoController.Duration - _recordVideoTimeValue) > 0.0001f) {
            _recordVideoTimeValue = (float)_videoController.Time / _videoController.Duration;
            _previewSlider.value = _recordVideoTimeValue;
            SetVideoCurTime();
        }

        // The countdown runs only while the timer flag is set. Hiding the bar clears both the flag
        // and the elapsed time.
        if (_isHideBarTimerStarted) {
            _timerOfHideBar += Time.deltaTime;
            if (_timerOfHideBar >= _autoHideBarTime) {
                _isHideBarTimerStarted = false;
                _timerOfHideBar = 0;
                HideBar();
            }
        }
            
    }

    public override void OnCreate() {
        base.OnCreate();
        _btnBack.SetClickCallback(OnBtnBackClick);
        _btnShowBar.onClick.AddListener(OnBtnShowBarClick);
        _btnPause.SetClickCallback(OnBtnPauseClick);
        _btnPlay.SetClickCallback(OnBtnPlayClick);
        _btnQuit.SetClickCallback(BackeToUITeachLevelChoose);
        _positionSlider.onValueChanged.AddListener(OnSeek);
        BroadcastManager.AddListener<ENETWORKTYPE,ENETWORKTYPE>((ushort)ESYSTEMTYPE.NETWORKSTATE, OnNetworkStateChanged);
    }

    public override void OnDestroy() {
        base.OnDestroy();
        _btnBack.RemoveClickCallback(OnBtnBackClick);
        _btnShowBar.onClick.RemoveListener(OnBtnShowBarClick);
        _btnPause.RemoveClickCallback(OnBtnPauseClick);
        _btnPlay.RemoveClickCallback(OnBtnPlayClick);
        _btnQuit.RemoveClickCallback(BackeToUITeachLevelChoose);
        _positionSlider.onValueChanged.RemoveListener(OnSeek);
        BroadcastManager.RemoveListener<ENETWORKTYPE, ENETWORKTYPE>((ushort)ESYSTEMTYPE.NETWORKSTATE, OnNetworkStateChanged);
    }

    public override void OnVisible() {
        base.OnVisible();
        // The control bar and back button start hidden each time the view becomes visible.
        HideBar();
    }

    protected override void GetIntentHandle(UIIntent intent) {
        string moduleID = "";
        string lessonID = "";
        string levelID = "";
        string url = "";
        int index = 0;
        // Missing extras keep their defaults: empty strings and index 0.
        if (intent.ExistExtra("moduleID")) {
            moduleID = (string)intent.GetExtra("moduleID");
        }
        if (intent.ExistExtra("lessonID")) {
            lessonID = (string)intent.GetExtra("lessonID");
        }
        if (intent.ExistExtra("levelID")) {
            levelID = (string)intent.GetExtra("levelID");
        }
        if (intent.ExistExtra("index")) {
            index = (int)intent.GetExtra("index");
        }
        if (intent.ExistExtra("url")) {
            url = (string)intent.GetExtra("url");
        }
        _currentArchive = new LevelArchiveData(ELEVELTYPE.Video, levelID, moduleID, lessonID, index);

        // An empty URL never prepares a video. The player sees a toast and is sent straight back,
        // although the music call below still runs.
        if (!string.IsNullOrEmpty(url)) {
            _videoController.AddOnPreparedCallback(OnVideoPrepared);
            _videoController.AddOnFinishedCallback(OnVideoFinished);

            _videoController.Prepare(url, false, true);
            _prepareTimeOutCheck = StartCoroutine(IE_PrepareTimeOutCheck());
        } else {
            CommonUtil.ShowToast("正在努力开发中~");
            BackeToUITeachLevelChoose();
        }

        AudioManager.Instance.PushMusic();
    }

    public override void OnStop() {
        base.OnStop();
        AudioManager.Instance.PlayMusic();
    }

    public override void OnBackPressed() {
        OnBtnBackClick();
    }

    void OnNetworkStateChanged(ENETWORKTYPE last,ENETWORKTYPE current) {
        CheckNetState(current);
    }

    void CheckNetState(ENETWORKTYPE state) {
        if (_isTipWinShow) {
            return;
        }
        // The checks run in priority order: no network shows a tip; mobile data with the operation
        // network switch off shows a tip, but only the first time; in any other case a paused
        // video resumes.
        if (state == ENETWORKTYPE.NONE) {
            ShowNoneNetTip();
        } else if (state == ENETWORKTYPE.MOBILE && !ProxyPlayer.Instance.OperationNetSwitch && !_isMobileTipShowed) {
            ShowMobileNetTip();
        } else if (!_videoController.IsPlaying) {
            _videoController.Play();
        }
    }

    void ShowNoneNetTip() {
        _videoController.Pause();
        _isTipWinShow = true;
        UIIntent intent = new UIIntent(EUITYPE.TipWindow);
        intent.PutExtra("tipWindowType", TipWindowType.Normal);
        intent.PutExtra("content", "网络连接不通畅\r\n请检查网络");
        intent.PutExtra("btnOkName", "重试");
        // Retry closes the tip and reads the network state again, which can open the same tip
        // again if the network is still down.
        Callback btnOkCallback = () => {
            UIManager.Instance.CloseUI(EUITYPE.TipWindow);
            _isTipWinShow = false;
            CheckNetState(DeviceManager.Instance.CheckNetworkState());
        };
        intent.PutExtra("btnOkCallback", btnOkCallback);
        intent.PutExtra("btnCancelName","退出");
        Callback btnCancelCallback = () => {
                _isTipWinShow = false;
                BackeToUITeachLevelChoose();
                UIManager.Instance.CloseUI(EUITYPE.TipWindow);
            };
        intent.PutExtra("btnCancelCallback", btnCancelCallback);
        UIManager.Instance.OpenUI(intent);
    }

    void ShowMobileNetTip() {
        _videoController.Pause();
        _isMobileTipShowed = true;
        _isTipWinShow = true;
        UIIntent intent = new UIIntent(EUITYPE.TipWindow);
        intent.PutExtra("tipWindowType", TipWindowType.Normal);
        intent.PutExtra("content", "您正在使用运营商网络\n是否继续使用？");
        intent.PutExtra("btnOkName", "继续");
        Callback btnOkCallback = () => {
            UIManager.Instance.CloseUI(EUITYPE.TipWindow);
            _isTipWinShow = false;
            CheckNetState(DeviceManager.Instance.CheckNetworkState());
        };
        intent.PutExtra("btnOkCallback", btnOkCallback);
        intent.PutExtra("btnCancelName", "退出");
        Callback btnCancelCallback = () => {
                _isTipWinShow = false;
                BackeToUITeachLevelChoose();
                UIManager.Instance.CloseUI(EUITYPE.TipWindow);
            };
        intent.PutExtra("btnCancelCallback", btnCancelCallback);
        UIManager.Instance.OpenUI(intent);
    }

    /// <summary>
    /// Only hides the bar. The auto-hide flag is left as it is.
    /// </summary>
    void HideBar() {
        _progressBar.SetActive(false);
        _btnBack.gameObject.SetActive(false);
    }

    void OnBtnShowBarClick() {
        // Toggles the bar. Showing it starts a fresh five-second countdown, while hiding it leaves
        // the timer running without clearing it.
        bool toSet = !_progressBar.activeSelf;
        _progressBar.SetActive(toSet);
        _btnBack.gameObject.SetActive(toSet);

        if (toSet) {
            _timerOfHideBar = 0;
            _isHideBarTimerStarted = true;
        }
    }

    void OnBtnPauseClick() {
        _timerOfHideBar = 0;

        // Pausing stops the auto-hide countdown so the bar stays visible. Resuming starts the
        // countdown again and swaps the button sprite to match.
        if (_videoController.IsPlaying) {
            _videoController.Pause();
            _btnPause.Btn.image.sprite = _imgPlayBtn;
            _isHideBarTimerStarted = false;
        } else {
            _videoController.Play();
            _btnPause.Btn.image.sprite = _imgPauseBtn;
            _isHideBarTimerStarted = true;
        }
    }

    void OnSeek(float value) {
        _timerOfHideBar = 0;
        // The slider value is copied to the preview slider and forwarded to Seek unchanged.
        _previewSlider.value = value;
        _videoController.Seek(value);
    }

    /// <summary>
    /// Used as the exit path. It pauses the video and shows the quit panel instead of leaving at
    /// once; the quit panel's buttons either resume or go back.
    /// </summary>
    void OnExit() {
        _videoController.Pause();
        _btnPause.Btn.image.sprite = _imgPlayBtn;
        _quitPannel.SetActive(true);
        HideBar();
    }

    void OnBtnPlayClick() {
        _videoController.Play();
        _btnPause.Btn.image.sprite = _imgPauseBtn;
        // The quit panel is hidden at the end of the frame rather than straight away.
        Delay.DelayEndOfFrame(this, () => {
            _quitPannel.SetActive(false);
        });
    }
    void SetVideoCurTime()
    {
        // Splits seconds into hours, minutes and seconds, but shows only minutes and seconds. For
        // 3725 seconds that gives 1, 2 and 5, which displays as "02:05".
        _curHour = (int)((float)_videoController.Time / (float)3600);
        _curMin = ((int)((float)_videoController.Time - _curHour * 3600)) / 60;
        _curSec = (int)((float)_videoController.Time - _curHour * 3600 - _curMin * 60);
        _txtCurTime.text = string.Format("{0:D2}:{1:D2}", _curMin, _curSec);
    }
    void SetVideoTotalTime()
    {
        _clipHour = (int)((float)_videoController.Duration / (float)3600);
        _clipMin = ((int)((float)_videoController.Duration - _clipHour * 3600)) / 60;
        _clipSec = (int)((float)_videoController.Duration - _clipHour * 3600 - _clipMin * 60);
        _txtTotalTime.text = string.Format("{0:D2}:{1:D2}", _clipMin, _clipSec);
    }
    
    private IEnumerator IE_PrepareTimeOutCheck() {
        // If the video is still not prepared after 45 seconds, a network toast is shown and the
        // view returns to level selection.
        yield return new WaitForSeconds(45f);
        Debug.LogError("视频准备超时");
        CmdNetStageWarring.ShowNoneNetWorkToast();
        BackeToUITeachLevelChoose();
    }

    void OnBtnBackClick() {
        OnExit();
    }

    private void OnVideoPrepared() {
        // Stopping the timeout first keeps the coroutine from sending the player away after
        // playback has already started.
        if (_prepareTimeOutCheck != null) {
            StopCoroutine(_prepareTimeOutCheck);
        }
        UIManager.Instance.CloseUI(EUITYPE.LoadingSimple);
        _rawImage.DOFade(1f, 0.7f);
        _videoController.Play();
        SetVideoTotalTime();
        // The network is checked again now that playback has started, so mobile or offline tips
        // can pause it straight away.
        CheckNetState(DeviceManager.Instance.CheckNetworkState());
        UmengHandle.Instance.StartLevel(GetUmengLevelID());
    }

    private void OnVideoFinished() {
        ProxyPlayer.Instance.AddTodayLearnPlayTimes();
        _currentArchive.UpdateTime = TimeUtility.GetTimeStamp(System.DateTime.Now);
        if (ProxyPlayer.Instance.IsLogin) {
            UploadResultData();
        } else {
            // Offline completions award 5 coins only when no archive exists yet for this level.
            // With 20 coins, a first run saves 25 and a repeat run saves 20.
            int targetCoinCnt = ProxyGame.Instance.TeachArchive.GetLevelArchive(_currentArchive.LevelID) == null ? ProxyPlayer.Instance.CurrentUserInfo.GameInfo.CoinTotal + 5 : ProxyPlayer.Instance.CurrentUserInfo.GameInfo.CoinTotal;
            SaveArchive(targetCoinCnt, _currentArchive);
        }
        UmengHandle.Instance.FinishLevel(GetUmengLevelID());
    }

    private void UploadResultData() {
        // With no network, the retry tip is shown instead of uploading, and _isWaitting stays
        // false.
        if (DeviceManager.Instance.NetworkState == ENETWORKTYPE.NONE) {
            ShowTipWindow();
            return;
        }
        _isWaitting = true;
        UIManager.Instance.OpenUI(EUITYPE.LoadingSimple, ui => {
            ProxyNetData.Instance.UploadSingleTeachArchive(ProxyPlayer.Instance.CurrentUserInfo.PAuth, _currentArchive.ModuleID, _currentArchive.LessonID, _currentArchive.IndexInLesson,
            _currentArchive.LevelID, _currentArchive.TopicCount, _currentArchive.UpdateTime, (int)_currentArchive.Type, OnUplaodDataDone);
        });
    }

    private void OnUplaodDataDone(HttpHandle handle) {
        if (handle != null) {
            Debug.Log("核心教学关卡结算接口回调：" + handle.Result);
        }
        // Replies that arrive after the player chose not to save, or after the reply has already
        // been handled, are dropped here.
        if (!_isWaitting) {
            return;
        }
        _isWaitting = false;
        UIManager.Instance.CloseUI(EUITYPE.LoadingSimple);

        NetResultData resultData = CmdRequestData.GetResultData(handle,false);
        if(resultData.ErrorCode==EERRORCODE.RequestSuccess){
            //刷新关卡存档数据
            var targetCoinCnt = ProxyPlayer.Instance.CurrentUserInfo.GameInfo.CoinTotal;
            // The coin total from the server is used when it is present; otherwise the local total
            // is kept, which makes needShowAdd false.
            if (resultData.ResultData != null && resultData.ResultData.Contains("coin_total")) {
                targetCoinCnt = System.Convert.ToInt32(resultData.ResultData["coin_total"]);
            }
            SaveArchive(targetCoinCnt, _currentArchive);
            return;
        }

        // When the login handler takes care of the error, the view leaves. Any other failure
        // offers a retry.
        if (LoginManager.Instance.DealLoginException(resultData.ErrorCode)) {
            BackeToUITeachLevelChoose();
            return;
        }
        ShowTipWindow();
    }

    private void SaveArchive(int targetCoinCnt, LevelArchiveData archive) {
        // The starting total must be read before it is overwritten below. needShowAdd is true only
        // when the target is higher, for example 25 against 20.
        var initCoinCnt = ProxyPlayer.Instance.CurrentUserInfo.GameInfo.CoinTotal;
        //是否首次通关荣升到新的 等级需要出现弹框
        bool needShowAdd = targetCoinCnt > initCoinCnt;

        ProxyGame.Instance.TeachArchive.SaveLevelArchive(archive);
        ProxyPlayer.Instance.CurrentUserInfo.GameInfo.CoinTotal = targetCoinCnt;
        ProxyPlayer.Instance.SaveLocalUserInfo();
        Debug.LogFormat("核心教学视频关卡结算：存档保存 【金币总数】{0}，【是否首次通关】{1}",targetCoinCnt,needShowAdd);

        UIIntent intent = new UIIntent(EUITYPE.TeachGameOver);
        intent.PutExtra("needShowAdd", needShowAdd);
        intent.PutExtra("initCoinCnt", initCoinCnt);
        // The game-over screen is always told that 5 coins were added, together with the level,
        // experience and next-level experience taken before it opens.
        intent.PutExtra("addCoinCnt", 5);
        intent.PutExtra("initGrade", ProxyPlayer.Instance.CurrentUserInfo.GameInfo.UserLevel);
        intent.PutExtra("initEXPValue", ProxyPlayer.Instance.CurrentUserInfo.GameInfo.EXP);
        intent.PutExtra("nextEXPValue", XmlManager.Instance.UserLevelData.GetLevelExp(ProxyPlayer.Instance.CurrentUserInfo.GameInfo.UserLevel+1));
        UIManager.Instance.OpenUI(intent);
        // The game-over screen stays up for three seconds before the view returns to level
        // selection and closes it.
        Delay.DelayInvoke(this, () => {
            BackeToUITeachLevelChoose();
            UIManager.Instance.CloseUI(EUITYPE.TeachGameOver);
        }, 3f, true);

		UmengHandle.Instance.Event (UmengEvent.teach_video_end,null);
    }

    private void ShowTipWindow() {
        UIIntent intent = new UIIntent(EUITYPE.TipWindow);
        intent.PutExtra("tipWindowType", TipWindowType.Normal);
        intent.PutExtra("content", "没有网络了\n点一点重试，保存本关数据");
        Callback btnCancelCallback = () => {
            UIManager.Instance.CloseUI(EUITYPE.TipWindow);
            _isWaitting = false;
            BackeToUITeachLevelChoose();
        };
        intent.PutExtra("btnCancelName", "不保存");
        intent.PutExtra("btnCancelCallback", btnCancelCallback);
        intent.PutExtra("btnOkName", "重试");
        Callback btnOkCallback = () => {
            // Retry acts only when the network check passes. Otherwise the tip stays open.
            if(CmdNetStageWarring.CheckNetStage()){
                UIManager.Instance.CloseUI(EUITYPE.TipWindow);
                UploadResultData();
            }
        };
        intent.PutExtra("btnOkCallback", btnOkCallback);
        UIManager.Instance.OpenUI(intent);
    }

    /// <summary>
    /// Closes this view and keeps a loading UI up until the level chooser reports it has finished
    /// loading. The chooser is told it is being returned to from a game.
    /// </summary>
    void BackeToUITeachLevelChoose() {
        UIManager.Instance.CloseUI(EUITYPE.LessonVideo);
        UIManager.Instance.OpenUI(EUITYPE.LoadingSimple);
        UIIntent intent = new UIIntent(EUITYPE.TeachLevelChoose);
        intent.PutExtra("isBackFromGame", true);
        intent.LoadDoneCallback = ui => {
            UIManager.Instance.CloseUI(EUITYPE.LoadingSimple);
        };
        UIManager.Instance.OpenUI(intent);
    }

	/// <summary>
	/// The analytics id uses a 1-based index, so IndexInLesson 0 produces
	/// "teachVideo-&lt;module&gt;-&lt;lesson&gt;-1".
	/// </summary>
	string GetUmengLevelID(){
		return "teachVideo-"+_currentArchive.ModuleID+"-"+_currentArchive.LessonID+"-"+(_currentArchive.IndexInLesson+1);
	}
    
}
