/*
 * Shows the player's profile (head, name, sex icon, coins, level experience) above a task list
 * fetched from the server, and lets the player claim one or all task rewards or open the level
 * reward, head dress and profile editor screens. Entry through GetIntentHandle or a successful
 * login broadcast runs Init and then the IBegin coroutine, which fills the profile, may show a
 * one-time guide, and then fetches tasks in IUpdateContent. Each server call registers a broadcast
 * listener that removes itself on the first reply, opens a loading UI, and sends the request from
 * that UI's open callback. The inherited _handelAble flag gates input: each click handler returns
 * while it is false and clears it before starting work, and reply, timer or popup callbacks set it
 * back.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using UnityFramework;

public class UITask : UIBase
{
    [SerializeField]
    private HeadDisplayer _headDisplayer;
    [SerializeField]
    private CoinDisplayer _coinDisplayer;
    [SerializeField]
    private EXPDisplayer _expDisplayer;
    [SerializeField]
    private Text _nameTxt;
    [SerializeField]
    private Image _sexImg;
    [SerializeField]
    private UIButton _editorInfoBtn;
    [SerializeField]
    private UIButton _levelRewardBtn;
    [SerializeField]
    private UIButton _headBtn;
    [SerializeField]
    private UIButton _returnBtn;
    /// <summary>
    /// Profile editor overlay; while it is active, OnBackPressed hands the back key to it instead
    /// of leaving the panel.
    /// </summary>
    [SerializeField]
    private EditUserInfo _editUser;
    /// <summary>
    /// Scaled down together with _scrollViewRect in AdapterUI on screens shorter than 720 units.
    /// </summary>
    [SerializeField]
    private Transform _editUserFrame;
    [SerializeField]
    private RectTransform _contentFrameRect;
    [SerializeField]
    private RectTransform _scrollViewRect;
    /// <summary>
    /// Coin reward overlay shown by ShowCoinAwardPanel for two seconds; the back key is ignored
    /// while it is active.
    /// </summary>
    [SerializeField]
    private GameObject _coinAwardPanel;
    [SerializeField]
    private Text _coinAwardTxt;
    [SerializeField]
    private UIButton _toLoginBtn;
    [SerializeField]
    private GameObject _noLoginContent;
    [SerializeField]
    private UIButton _refreshTaskBtn;
    [SerializeField]
    private GameObject _getTaskFailContent;
    [SerializeField]
    private UIButton _getAllRewardBtn;
    [SerializeField]
    private GameObject _getAllRewardBgEnable;
    [SerializeField]
    private GameObject _getAllRewardBgDisable;
    [SerializeField]
    private Text _getAllRewardTxt;
    [SerializeField]
    private RectTransform _taskContent;
    /// <summary>
    /// Each task row is an instance of this prefab under _taskParent, and its TaskItem component is
    /// what gets stored in _taskItemDic.
    /// </summary>
    [SerializeField]
    private GameObject _taskItemPrefab;
    [SerializeField]
    private RectTransform _taskParent;
    /// <summary>
    /// Maps task id to its row so server replies that carry task ids can update the matching row;
    /// rebuilt on each successful task fetch.
    /// </summary>
    private Dictionary<string, TaskItem> _taskItemDic;
    [SerializeField]
    private ResProvider _resProvider;
    /// <summary>
    /// Set only when the panel is entered from the main menu, and cleared once IBegin has played
    /// the welcome clip.
    /// </summary>
    private bool _isNeedWelcomeSound;

    #region api_public

    /// <summary>
    /// Runs once per instance: layout scaling, click and broadcast listeners, and the row
    /// dictionary are set up here, not on each entry, and the listeners are removed again in
    /// OnDestroy.
    /// </summary>
    public override void OnCreate()
    {
        base.OnCreate();
        AdapterUI();
        AddListener();
        _taskItemDic = new Dictionary<string, TaskItem>();
    }

    #endregion

    #region override

    /// <summary>
    /// Called on each entry with an intent. Input is disabled before IBegin starts, so clicks are
    /// ignored until the profile, optional guide and task list have finished loading.
    /// </summary>
    protected override void GetIntentHandle(UIIntent intent)
    {
        base.GetIntentHandle(intent);
        // The extra is cast to EUITYPE, so a caller that sets "EnterType" must store an EUITYPE
        // value; the ExistExtra check short-circuits when it is absent.
        if (intent.ExistExtra("EnterType") && (EUITYPE)intent.GetExtra("EnterType") == EUITYPE.MainMenu)
        {
            _isNeedWelcomeSound = true;
        }
        _handelAble = false;
        Init();
        StartCoroutine(IBegin());
        UmengHandle.Instance.Event(UmengEvent.mission_enter);
    }

    /// <summary>
    /// Back key priority: the profile editor closes first; while the coin overlay is up the key
    /// does nothing, since that overlay hides itself after its delay; otherwise it behaves like the
    /// return button and is subject to the same _handelAble check.
    /// </summary>
    public override void OnBackPressed()
    {
        if (_editUser.gameObject.activeSelf)
        {
            _editUser.OnBackPressed();
        }
        else if (_coinAwardPanel.gameObject.activeSelf)
        {
            return;
        }
        else
        {
            OnReturnClick();
        }
    }

    public override void  OnDestroy()
    {
        base.OnDestroy();
        RemoveListener();
    }

    #endregion

    /// <summary>
    /// Fits the layout to short screens. Example: with a root height of 640, per = 640/720 ≈ 0.889,
    /// both frames shrink to 0.889 scale, and if the scroll view sits 100 units from the top its
    /// height becomes (640 − 100)/0.889 ≈ 607.5 local units, which after scaling spans the
    /// remaining 540 units. At 720 or taller, per stays 1 and nothing is scaled. localScale is
    /// multiplied, so this must run only once.
    /// </summary>
    private void AdapterUI()
    {
        float per = 1;
        if (UIRoot.UIRootSize.y < 720)
        {
            per = UIRoot.UIRootSize.y / 720.0f;
            _editUserFrame.transform.localScale *= per;
            _scrollViewRect.transform.localScale *= per;
        }
        float height = (UIRoot.UIRootSize.y - Mathf.Abs(_scrollViewRect.anchoredPosition.y)) / per;
        _scrollViewRect.sizeDelta = new Vector2(_scrollViewRect.sizeDelta.x, height);
    }

    private void AddListener()
    {
        _editorInfoBtn.SetClickCallback(OnEditorInfoClick);
        _levelRewardBtn.SetClickCallback(OnLevelRewardClick);
        _headBtn.SetClickCallback(OnHeadClick);
        _returnBtn.SetClickCallback(OnReturnClick);
        _toLoginBtn.SetClickCallback(OnToLoginClick);
        _refreshTaskBtn.SetClickCallback(OnRefreshTaskClick);
        _getAllRewardBtn.SetClickCallback(OnGetAllRewardClick);
        // The login broadcast carries a success flag that OnLoginDone uses to reload the panel or
        // just re-enable input.
        BroadcastManager.AddListener<bool>((ushort)HallMsgId.RefreshMenuByLoginInfo, OnLoginDone);
    }

    /// <summary>
    /// Mirrors AddListener; delegates made from the same method on the same instance compare equal,
    /// so each removal matches its registration.
    /// </summary>
    private void RemoveListener()
    {
        _editorInfoBtn.RemoveClickCallback(OnEditorInfoClick);
        _levelRewardBtn.RemoveClickCallback(OnLevelRewardClick);
        _headBtn.RemoveClickCallback(OnHeadClick);
        _returnBtn.RemoveClickCallback(OnReturnClick);
        _toLoginBtn.RemoveClickCallback(OnToLoginClick);
        _refreshTaskBtn.RemoveClickCallback(OnRefreshTaskClick);
        _getAllRewardBtn.RemoveClickCallback(OnGetAllRewardClick);
        BroadcastManager.RemoveListener<bool>((ushort)HallMsgId.RefreshMenuByLoginInfo, OnLoginDone);
    }

    /// <summary>
    /// 初始化UI
    /// </summary>
    private void Init()
    {
        // Hides both overlays and all three content states (task list, fetch failure, not logged
        // in), so IUpdateContent alone decides which state is shown.
        _coinAwardPanel.gameObject.SetActive(false);
        _editUser.gameObject.SetActive(false);
        _taskContent.gameObject.SetActive(false);
        _getTaskFailContent.gameObject.SetActive(false);
        _noLoginContent.gameObject.SetActive(false);

        _getTaskFailContent.gameObject.SetActive(false);
        _taskContent.gameObject.SetActive(false);
        _noLoginContent.gameObject.SetActive(false);
    }

    /// <summary>
    /// 开始
    /// </summary>
    private IEnumerator IBegin()
    {
        // Profile, level and coin display are filled from cached user data before any network
        // request, so they appear at once.
        UpdateUserInfo();
        UpdateLevelInfo();
        _coinDisplayer.Init(GetUserInfo().GameInfo.CoinTotal);
        if (IsNeedGuide())
        {
            UmengHandle.Instance.Event(UmengEvent.guide_begin, "任务板");
            // Yielding the nested enumerator runs the guide coroutine to completion before
            // continuing; the guide is marked as seen only after it closes, so if this coroutine
            // stops during the guide it is shown again next time.
            yield return IShowGuide();
            SetHaveGuide();
            UmengHandle.Instance.Event(UmengEvent.guide_end, "任务板");
        }
        // Waits for the task fetch reply; input is re-enabled after it whether the fetch succeeded
        // or failed, so the refresh button stays usable.
        yield return IUpdateContent();
        _handelAble = true;
        if (_isNeedWelcomeSound)
        {
            AudioManager.Instance.PlaySound(_resProvider.GetAudioClip("Welcome"));
            _isNeedWelcomeSound = false;
        }
    }

    /// <summary>
    /// PlayerPrefs.GetInt returns 0 for a missing key, so the guide is needed on first run and
    /// until SetHaveGuide stores 1.
    /// </summary>
    private bool IsNeedGuide()
    {
        return PlayerPrefs.GetInt(_guidekey) != 1;
    }

    private void SetHaveGuide()
    {
        // Save writes the preference to disk right away instead of waiting for application exit.
        PlayerPrefs.SetInt(_guidekey, 1);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Opens the guide UI and polls each frame until the guide invokes the "EndCallback" extra,
    /// which clears the captured waiting flag; the guide UI must call it or IBegin never proceeds.
    /// </summary>
    private IEnumerator IShowGuide()
    {
        bool waiting = true;
        UIIntent intent = new UIIntent(EUITYPE.TaskGuide);
        Callback endCallback = delegate ()
        {
            waiting = false;
        };
        intent.PutExtra("EndCallback", endCallback);
        UIManager.Instance.OpenUI(intent);

        while (waiting)
        {
            yield return null;
        }
    }

    private void UpdateUserInfo()
    {
        UserAccountInfo userInfo = GetUserInfo();
        _headDisplayer.Init(userInfo.UserIconId, userInfo.GameInfo.HeadDress, true);
        _nameTxt.text = userInfo.UserName;
        // Only a sex value of 2 selects the "Women" sprite; any other value, including unset ones,
        // shows "Man".
        _sexImg.sprite = userInfo.UserSex == 2 ? _resProvider.GetSprite("Women") : _resProvider.GetSprite("Man");
    }

    /// <summary>
    /// 更新等级信息
    /// </summary>
    private void UpdateLevelInfo()
    {
        UserAccountInfo userInfo = GetUserInfo();
        int currentLevel = ProxyPlayer.Instance.CurrentUserInfo.GameInfo.UserLevel;
        int curLevelExp = ProxyPlayer.Instance.CurrentUserInfo.GameInfo.EXP;
        // The bar needs the experience threshold of the next level: at level 5 the table is asked
        // for level 6's value, and the displayer receives (5, current exp, that threshold).
        int needLevelExp = XmlManager.Instance.UserLevelData.GetLevelExp(currentLevel + 1);
        _expDisplayer.SetData(currentLevel, curLevelExp, needLevelExp);
    }

    /// <summary>
    /// 更新奖励按钮状态
    /// </summary>
    private void UpdateAwardState()
    {
        // Stops any running pulse before deciding again, and resets scale and rotation so a new
        // pulse doesn't start from a half-scaled button.
        if (_awardScaleCor != null)
        {
            StopCoroutine(_awardScaleCor);
            if (_awardScaleTweener != null)
            {
                _awardScaleTweener.Kill();
                _levelRewardBtn.transform.localScale = Vector3.one;
                _levelRewardBtn.transform.eulerAngles = Vector3.zero;
            }
        }
        if (ProxyTask.Instance.TaskInfo.HaveWaitGetLevelReward)
        {
            _levelRewardBtn.GetComponent<Image>().sprite = _resProvider.GetSprite("HaveLevelAward");
            // The handle is kept so the next call to this method can stop the pulse.
            _awardScaleCor = StartCoroutine(IScaleAwardSprite());
        }
        else
        {
            _levelRewardBtn.GetComponent<Image>().sprite = _resProvider.GetSprite("NoLevelAward");
        }
        // The two sprites may differ in size, so the image is resized to whichever one is now
        // assigned.
        _levelRewardBtn.GetComponent<Image>().SetNativeSize();
    }

    /// <summary>
    /// 更新内容
    /// </summary>
    private IEnumerator IUpdateContent(Callback endCallback = null)
    {
        // All three content states are hidden while a fetch runs, and exactly one is shown when it
        // ends.
        _getTaskFailContent.gameObject.SetActive(false);
        _taskContent.gameObject.SetActive(false);
        _noLoginContent.gameObject.SetActive(false);

        // Stays false when logged out, so the loop below never yields and endCallback runs before
        // StartCoroutine returns.
        bool waiting = false;
        if (ProxyPlayer.Instance.IsLogin)
        {
            waiting = true;
            #region 从服务器获得任务

            // Declared as null first so the lambda can refer to itself when it unsubscribes; C#
            // doesn't allow a variable to be used in its own initializer.
            Callback<NetResultData> getTaskRewardDone = null;
            getTaskRewardDone = (NetResultData result) =>
            {
                UIManager.Instance.CloseUI(EUITYPE.LoadingSimple);
                // Unsubscribing on the first reply keeps later TaskDone broadcasts from running
                // this handler again.
                BroadcastManager.RemoveListener<NetResultData>((ushort)TaskMsgId.TaskDone, getTaskRewardDone);
                
                if (result.ErrorCode == EERRORCODE.RequestSuccess)
                {
                    #region 销毁已有任务
                    foreach (KeyValuePair<string, TaskItem> item in _taskItemDic)
                    {
                        // DestroyImmediate removes old rows from _taskParent now, so the height
                        // sums below count only the new rows; a deferred Destroy would leave them
                        // as children until the end of the frame.
                        DestroyImmediate(item.Value.gameObject);
                    }
                    _taskItemDic.Clear();
                    #endregion

                    #region 生成任务
                    List<TaskMessage> tasks = ProxyTask.Instance.TaskInfo.TaskList;
                    for (int i = 0; i < tasks.Count; i++)
                    {
                        TaskItem item = Instantiate(_taskItemPrefab, _taskParent).GetComponent<TaskItem>();
                        // Writes a 1-based position into the shared task message (the third task
                        // gets 3), and it is set before InitTask reads the message.
                        tasks[i].Index = i+1;
                        item.InitTask(tasks[i], OnTaskBtnClick);
                        item.gameObject.SetActive(true);
                        // Task ids must be unique within the list, because Dictionary.Add throws
                        // on a duplicate key.
                        _taskItemDic.Add(tasks[i].Id, item);
                    }
                    #endregion

                    #region 更新领取奖励按钮状态
                    UpdateAwardState();
                    #endregion
                    UpdateAllRewardState();
                    // The task list must be active before resizing, because SetRectYSizeByChild
                    // counts only active children; each call reads child heights as they are at
                    // that moment, so a container is resized after any container inside it.
                    _taskContent.gameObject.SetActive(true);
                    SetRectYSizeByChild(_taskParent, float.MinValue);
                    SetRectYSizeByChild(_taskContent, float.MinValue);
                    SetRectYSizeByChild(_contentFrameRect, float.MinValue);
                }
                else
                {
                    // Login-related error codes are handled by LoginManager; only codes it doesn't
                    // handle show the server message as a toast.
                    if (!LoginManager.Instance.DealLoginException(result.ErrorCode))
                    {
                        CommonUtil.ShowToast(result.Msg);
                    }
                    _getTaskFailContent.gameObject.SetActive(true);
                    SetRectYSizeByChild(_contentFrameRect, float.MinValue);
                }

                // Clearing the flag lets the polling loop below end on its next frame.
                waiting = false;
            };

            // The listener is registered before the loading UI opens, and the request is sent only
            // from the loading UI's open callback, so a reply can't arrive before anything is
            // listening.
            BroadcastManager.AddListener<NetResultData>((ushort)TaskMsgId.TaskDone, getTaskRewardDone);

            UIManager.Instance.OpenUI(EUITYPE.LoadingSimple, delegate (UIBase ui)
            {
                ProxyTask.Instance.OnGetTaskFormServer();
            });

            #endregion
        }
        else
        {
            _noLoginContent.gameObject.SetActive(true);
            SetRectYSizeByChild(_contentFrameRect, float.MinValue);
        }
        while (waiting)
        {
            yield return null;
        }
        // Only the refresh button passes a callback, which it uses to re-enable input after the
        // fetch.
        endCallback?.Invoke();
    }

    /// <summary>
    /// 更新一键领取按钮状态
    /// </summary>
    private void UpdateAllRewardState()
    {
        // exist is true if any row waits for its reward to be claimed; allHaveReward stays true
        // only if no row is waiting or unfinished. Example: states {claimed, unfinished} give
        // exist false and allHaveReward false, so the button is disabled but keeps the claim-all
        // label. With no rows both loops are skipped, and the button shows the claimed label.
        Button allRewardBtn = _getAllRewardBtn.GetComponent<Button>();
        bool exist = false;
        bool allHaveReward = true;
        foreach (KeyValuePair<string, TaskItem> item in _taskItemDic)
        {
            if (item.Value.TaskMessage.TaskState == TaskState.WaitGetReward)
            {
                exist = true;
                allHaveReward = false;
            }
            else if (item.Value.TaskMessage.TaskState == TaskState.Unfinished)
            {
                allHaveReward = false;
            }
        }
        if (exist)
        {
            _getAllRewardBgEnable.SetActive(true);
            _getAllRewardBgDisable.SetActive(false);
            _getAllRewardTxt.text = "一键领取";
            // Enables or disables the Button component along with swapping the enabled and
            // disabled backgrounds.
            allRewardBtn.enabled = true;
        }
        else
        {
            _getAllRewardBgDisable.SetActive(true);
            _getAllRewardBgEnable.SetActive(false);
            allRewardBtn.enabled = false;
            if (allHaveReward)
            {
                _getAllRewardTxt.text = "已领取";
            }
            else
            {
                _getAllRewardTxt.text = "一键领取";
            }
        }
    }

    #region clickHandle

    /// <summary>
    /// 点击头像
    /// </summary>
    private void OnHeadClick()
    {
        if (!_handelAble)
        {
            return;
        }
        UmengHandle.Instance.Event(UmengEvent.mission_button, "头像");
        // The network check runs before input is disabled, so when offline the toast shows and
        // input stays enabled.
        if (!CmdNetStageWarring.CheckNetStage())
        {
            CmdNetStageWarring.ShowNoneNetWorkToast();
            return;
        }
        // Input comes back through GetHeadDressInfo's failure path or the login tip's close path;
        // success leaves the panel.
        _handelAble = false;
        if (ProxyPlayer.Instance.IsLogin)
        {
            GetHeadDressInfo();
        }
        else
        {
            ShowLoginTip();
        }
    }

    /// <summary>
    /// 点击返回
    /// </summary>
    private void OnReturnClick()
    {
        if (!_handelAble)
        {
            return;
        }
        UmengHandle.Instance.Event(UmengEvent.mission_out);
        _handelAble = false;
        GoToUI(EUITYPE.MainMenu);
    }
    
    /// <summary>
    /// 点击编辑信息按钮
    /// </summary>
    private void OnEditorInfoClick()
    {
        if (!_handelAble)
        {
            return;
        }
        UmengHandle.Instance.Event(UmengEvent.mission_button, "信息编辑");
        _handelAble = false;
        if (ProxyPlayer.Instance.IsLogin)
        {
            // The editor's callback re-enables input whatever the result, but refreshes the name,
            // head and sex icon only when editing reported success.
            _editUser.Show((bool result)=>
            {
                if (result)
                {
                    UpdateUserInfo();                 
                }
                _handelAble = true;
            });
        }
        else
        {
            ShowLoginTip();
        }
    }

    /// <summary>
    /// 点击等级奖励
    /// </summary>
    private void OnLevelRewardClick()
    {
        if (!_handelAble)
        {
            return;
        }
        if (!CmdNetStageWarring.CheckNetStage())
        {
            CmdNetStageWarring.ShowNoneNetWorkToast();
            return;
        }
        _handelAble = false;
        if (ProxyPlayer.Instance.IsLogin)
        {
            GetTaskRewardInfo();
        }
        else
        {
            ShowLoginTip();
        }
    }

    /// <summary>
    /// 点击一键领取
    /// </summary>
    private void OnGetAllRewardClick()
    {
        if (!_handelAble)
        {
            return;
        }
        if (!CmdNetStageWarring.CheckNetStage())
        {
            CmdNetStageWarring.ShowNoneNetWorkToast();
            return;
        }
        UmengHandle.Instance.Event(UmengEvent.mission_button, "一键领取");
        _handelAble = false;
        GetAllReward();
    }

    /// <summary>
    /// 点击去登录
    /// </summary>
    private void OnToLoginClick()
    {
        if (!_handelAble)
        {
            return;
        }
        if (!CmdNetStageWarring.CheckNetStage())
        {
            CmdNetStageWarring.ShowNoneNetWorkToast();
            return;
        }
        UmengHandle.Instance.Event(UmengEvent.Login_enter, "任务板");
        // Input stays disabled until the login broadcast reaches OnLoginDone.
        _handelAble = false;
        LoginManager.Instance.OpenLoginPage();
    }

    /// <summary>
    /// 点击刷新任务按钮
    /// </summary>
    private void OnRefreshTaskClick()
    {
        if (!_handelAble)
        {
            return;
        }
        if (!CmdNetStageWarring.CheckNetStage())
        {
            CmdNetStageWarring.ShowNoneNetWorkToast();
            return;
        }
        _handelAble = false;
        // Unlike initial entry, a refresh re-enables input through IUpdateContent's end callback
        // instead of IBegin.
        StartCoroutine(IUpdateContent(delegate ()
        {
            _handelAble = true;
        }));
    }

    /// <summary>
    /// 任务按钮点击事件回调
    /// </summary>
    private void OnTaskBtnClick(TaskItem taskItem)
    {
        if (!_handelAble)
        {
            return;
        }
        if (!CmdNetStageWarring.CheckNetStage())
        {
            CmdNetStageWarring.ShowNoneNetWorkToast();
            return;
        }
        _handelAble = false;
        // Unfinished rows act as shortcuts: coin-spending tasks open the head dress shop, and
        // three task types map to a screen (e.g. FinishExerciseOnce → ExerciseChoose). A type with
        // no mapping just re-enables input. Waiting rows claim the reward, and claimed rows only
        // re-enable input.
        switch (taskItem.TaskMessage.TaskState)
        {
            case TaskState.Unfinished:
                {
                    if (taskItem.TaskMessage.TaskType == TaskType.CostCoin)
                    {
                        GetHeadDressInfo();
                    }
                    else
                    {
                        EUITYPE uiType = EUITYPE.None;
                        if (taskItem.TaskMessage.TaskType == TaskType.FinishTeachLevelOnce)
                        {
                            uiType = EUITYPE.TeachLevelChoose;
                        }
                        if (taskItem.TaskMessage.TaskType == TaskType.FinishExerciseOnce)
                        {
                            uiType = EUITYPE.ExerciseChoose;
                        }
                        if (taskItem.TaskMessage.TaskType == TaskType.DressMathWorldOnce)
                        {
                            uiType = EUITYPE.MathWorldCityList;
                        }
                        if (uiType != EUITYPE.None)
                        {
                            GoToUI(uiType);
                        }
                        else
                        {
                            _handelAble = true;
                        }
                    }
                    // Logged for every unfinished-row click, including types with no screen
                    // mapped.
                    UmengHandle.Instance.Event(UmengEvent.mission_button, "去完成");
                }
                break;
            case TaskState.WaitGetReward:
                {
                    GetTaskReward(taskItem);
                    UmengHandle.Instance.Event(UmengEvent.mission_button, "领取奖励");
                }
                break;
            case TaskState.HavedGetReward:
                _handelAble = true;
                break;
            default:
                break;
        }
    }

    #endregion

    /// <summary>
    /// 获得头像信息
    /// </summary>
    private void GetHeadDressInfo()
    {
        // Same request pattern as IUpdateContent, for head dress data. On success the panel goes
        // to the head dress screen and closes, so input isn't re-enabled; on failure it is
        // re-enabled here.
        Callback<NetResultData> getVideoCoursesDone = null;
        getVideoCoursesDone = (NetResultData result) =>
        {
            UIManager.Instance.CloseUI(EUITYPE.LoadingSimple);
            BroadcastManager.RemoveListener<NetResultData>((ushort)TaskMsgId.HeadDressDone, getVideoCoursesDone);
            
            if (result.ErrorCode == EERRORCODE.RequestSuccess)
            {
                GoToUI(EUITYPE.HeadDress);
                UmengHandle.Instance.Event(UmengEvent.head_enter, "任务板");
            }
            else
            {
                if (!LoginManager.Instance.DealLoginException(result.ErrorCode))
                {
                    CommonUtil.ShowToast(result.Msg);
                }
                _handelAble = true;
            }
        };

        BroadcastManager.AddListener<NetResultData>((ushort)TaskMsgId.HeadDressDone, getVideoCoursesDone);

        UIManager.Instance.OpenUI(EUITYPE.LoadingSimple, delegate (UIBase ui)
        {
            ProxyTask.Instance.OnGetHeadDressFormServer();
        });
    }

    /// <summary>
    /// 获取任务奖励情况
    /// </summary>
    private void GetTaskRewardInfo()
    {
        // Requests level reward data and opens the level reward screen on success; on failure it
        // shows the error and re-enables input.
        Callback<NetResultData> getRewardDone = null;
        getRewardDone = (NetResultData result) =>
        {
            UIManager.Instance.CloseUI(EUITYPE.LoadingSimple);
            BroadcastManager.RemoveListener<NetResultData>((ushort)TaskMsgId.GetLevelRewardDone, getRewardDone);

            if (result.ErrorCode == EERRORCODE.RequestSuccess)
            {
                GoToUI(EUITYPE.LevelReward);
                UmengHandle.Instance.Event(UmengEvent.prize_enter, "任务板");
            }
            else
            {
                if (!LoginManager.Instance.DealLoginException(result.ErrorCode))
                {
                    CommonUtil.ShowToast(result.Msg);
                }
                _handelAble = true;
            }
        };

        BroadcastManager.AddListener<NetResultData>((ushort)TaskMsgId.GetLevelRewardDone, getRewardDone);

        UIManager.Instance.OpenUI(EUITYPE.LoadingSimple, delegate (UIBase ui)
        {
            ProxyTask.Instance.OnGetLevelRewardInfoFormServer();
        });
    }

    /// <summary>
    /// 领取任务奖励
    /// </summary>
    private void GetTaskReward(TaskItem taskItem)
    {
        // Claims one task's reward. The reply's "id" picks the row whose state is updated; an
        // unknown id is only logged, and the coin overlay still shows. "coin_total" is the new
        // coin total, not the amount earned.
        Callback<NetResultData> getTaskRewardDone = null;
        getTaskRewardDone = (NetResultData result) =>
        {
            UIManager.Instance.CloseUI(EUITYPE.LoadingSimple);
            BroadcastManager.RemoveListener<NetResultData>((ushort)TaskMsgId.GetTaskDone, getTaskRewardDone);

            if (result.ErrorCode == EERRORCODE.RequestSuccess)
            {
                Hashtable data = result.ResultData;
                string taskId = HashtableUtility.GetSafeStringValue(data, "id");
                if (_taskItemDic.ContainsKey(taskId))
                {
                    _taskItemDic[taskId].UpdateTaskState();
                }
                else
                {
                    XMDebug.LogError("领取的奖励id客户端不存在", taskId);
                }
                int coinTotal = HashtableUtility.GetSafeIntValue(data, "coin_total");
                // On success, input is re-enabled by ShowCoinAwardPanel after its delay, not here.
                ShowCoinAwardPanel(coinTotal);
                UpdateAllRewardState();
            }
            else
            {
                if (!LoginManager.Instance.DealLoginException(result.ErrorCode))
                {
                    CommonUtil.ShowToast(result.Msg);
                }
                _handelAble = true;
            }
        };

        BroadcastManager.AddListener<NetResultData>((ushort)TaskMsgId.GetTaskDone, getTaskRewardDone);

        UIManager.Instance.OpenUI(EUITYPE.LoadingSimple, delegate (UIBase ui)
        {
            ProxyTask.Instance.GetTaskRewardFromServer(taskItem.TaskMessage.Id);
        });
    }

    /// <summary>
    /// 领取所有任务奖励
    /// </summary>
    private void GetAllReward()
    {
        Callback<NetResultData> GetAllTaskRewardDone = null;
        // Claims every waiting reward. Each id in "task_id_array" updates its row, and unknown ids
        // are only logged. A missing or empty array skips the coin overlay and just re-enables
        // input.
        GetAllTaskRewardDone = (NetResultData result) =>
        {
            UIManager.Instance.CloseUI(EUITYPE.LoadingSimple);
            BroadcastManager.RemoveListener<NetResultData>((ushort)TaskMsgId.GetAllTaskDone, GetAllTaskRewardDone);

            if (result.ErrorCode == EERRORCODE.RequestSuccess)
            {
                Hashtable data = result.ResultData;
                string[] taskIds = HashtableUtility.GetArrayValueByArrayList<string>(data, "task_id_array");
                if (taskIds != null && taskIds.Length > 0)
                {
                    for (int i = 0; i < taskIds.Length; i++)
                    {
                        if (_taskItemDic.ContainsKey(taskIds[i]))
                        {
                            _taskItemDic[taskIds[i]].UpdateTaskState();
                        }
                        else
                        {
                            XMDebug.LogError("领取的奖励id客户端不存在", taskIds[i]);
                        }
                    }
                    // Writes to the first Text found under the button; UpdateAllRewardState below
                    // then sets _getAllRewardTxt, so if both are the same component this value is
                    // overwritten.
                    _getAllRewardBtn.GetComponentInChildren<Text>().text = "【已完成】";
                    int coinTotal = HashtableUtility.GetSafeIntValue(data, "coin_total");
                    ShowCoinAwardPanel(coinTotal);
                    UpdateAllRewardState();
                }
                else
                {
                    _handelAble = true;
                }
            }
            else
            {
                if (!LoginManager.Instance.DealLoginException(result.ErrorCode))
                {
                    CommonUtil.ShowToast(result.Msg);
                }
                _handelAble = true;
            }
        };

        BroadcastManager.AddListener<NetResultData>((ushort)TaskMsgId.GetAllTaskDone, GetAllTaskRewardDone);

        UIManager.Instance.OpenUI(EUITYPE.LoadingSimple, delegate (UIBase ui)
        {
            ProxyTask.Instance.OnGetAllTaskRewardFromServer();
        });
    }
    
    /// <summary>
    /// 设定父容物的Y大小，根据所有子物体的大小之和
    /// </summary>
    private void SetRectYSizeByChild(RectTransform rect, float minY = float.MinValue)
    {
        float height = 0;
        // Enumerating a Transform gives only its direct children, and each must be a RectTransform
        // or the cast in foreach throws. Example: active children of 120 and 120 and an inactive
        // one of 80 give 240.
        foreach (RectTransform child in rect)
        {
            if (child.gameObject.activeSelf)
            {
                height += child.sizeDelta.y;
            }
        }
        // minY is a lower bound; callers pass float.MinValue, so in practice the sum is never
        // raised.
        if (height < minY)
        {
            height = minY;
        }
        // Only the height changes; the width stays as it was.
        rect.sizeDelta = new Vector2(rect.sizeDelta.x, height);
    }
    
    /// <summary>
    /// 取得用户信息
    /// </summary>
    private UserAccountInfo GetUserInfo()
    {
        // Reads the current user from ProxyPlayer on each call, so callers see any update made
        // since the last read.
        return ProxyPlayer.Instance.CurrentUserInfo;
    }

    /// <summary>
    /// 返回到指定界面
    /// </summary>
    private void GoToUI(EUITYPE uITYPE)
    {
        _handelAble = false;
        UIIntent intent = new UIIntent(uITYPE);
        // This panel is closed only after the target UI finishes loading, so the screen isn't left
        // empty in between; input stays disabled until then.
        intent.LoadDoneCallback = delegate (UIBase ui)
        {
            UIManager.Instance.CloseUI(this);
        };
        UIManager.Instance.OpenUI(intent);
    }

    /// <summary>
    /// 显示登录框
    /// </summary>
    private void ShowLoginTip()
    {
        UIIntent intent = new UIIntent(EUITYPE.TipWindow);
        intent.PutExtra("tipWindowType", TipWindowType.Normal);
        intent.PutExtra("title", "登录提示");
        intent.PutExtra("content", "为了学习进度保存和多设备共享\n请先登录哦");
        // The close and cancel buttons share this path: input is re-enabled and the tip is closed.
        Callback closeCallback = delegate ()
        {
            _handelAble = true;
            UIManager.Instance.CloseUI(EUITYPE.TipWindow);
        };
        intent.PutExtra("btnCloseCallback", closeCallback);
        intent.PutExtra("btnOkName", "登录");
        Callback loginCallback = delegate ()
        {
            // When offline, the OK button shows a toast and leaves the tip open; otherwise it
            // opens the login page, and input waits for OnLoginDone.
            if (!CmdNetStageWarring.CheckNetStage())
            {
                CmdNetStageWarring.ShowNoneNetWorkToast();
                return;
            }
            UmengHandle.Instance.Event(UmengEvent.Login_enter, "任务板");
            LoginManager.Instance.OpenLoginPage();
            UIManager.Instance.CloseUI(EUITYPE.TipWindow);
        };
        intent.PutExtra("btnOkCallback", loginCallback);
        intent.PutExtra("btnCancelName", "取消");
        Callback cancelCallback = delegate ()
        {
            closeCallback();
        };
        intent.PutExtra("btnCancelCallback", cancelCallback);
        UIManager.Instance.OpenUI(intent);
    }


    /// <summary>
    /// 展示金币奖励
    /// </summary>
    private void ShowCoinAwardPanel(int coin)
    {
        // Shows the gain as the server total minus the cached total, never below zero: cached 500
        // and server 650 show "X150", and a server total of 400 shows "X0".
        _coinAwardTxt.text = "X" + Mathf.Clamp(coin - ProxyPlayer.Instance.CurrentUserInfo.GameInfo.CoinTotal, 0, int.MaxValue).ToString();
        _coinAwardPanel.gameObject.SetActive(true);
        AudioManager.Instance.PlaySound(_resProvider.GetAudioClip("GetCoin"));
        // After two seconds the overlay hides, input returns, and the cached total is replaced
        // with the server total and saved; the cached value is still the old one when the gain is
        // computed above.
        Delay.DelayInvoke(this, () =>
        {
            _handelAble = true;
            _coinAwardPanel.gameObject.SetActive(false);
            ProxyPlayer.Instance.CurrentUserInfo.GameInfo.CoinTotal = coin;
            ProxyPlayer.Instance.SaveLocalUserInfo();
        }, 2.0f);
    }

    /// <summary>
    /// 处理功能区显示
    /// </summary>
    private void OnLoginDone(bool result)
    {
        // On success the whole entry flow runs again (reset, profile, guide check, task fetch)
        // with input disabled until it finishes; on failure only input is re-enabled.
        if (result)
        {
            _handelAble = false;
            Init();
            StartCoroutine(IBegin());
        }
        else
        {
            _handelAble = true;
        }
    }


    //领取任务奖励按钮缩放图片协程
    private Coroutine _awardScaleCor;
    //按钮缩放补间动画
    private Tweener _awardScaleTweener;
    /// <summary>
    /// Loops until UpdateAwardState stops it: with timer 1, one 1-second pulse, a 1-second wait,
    /// another pulse, and a 2-second wait, so each 3-second cycle has two pulses.
    /// </summary>
    private IEnumerator IScaleAwardSprite()
    {
        float timer = 1.0f;
        while (true)
        {
            ScaleHandleCallback(timer);
            yield return new WaitForSeconds(timer);
            ScaleHandleCallback(timer);
            yield return new WaitForSeconds(timer * 2);
        }
    }

    /// <summary>
    /// 放大
    /// </summary>
    private void ScaleHandleCallback(float index)
    {
        // A pulse of duration index grows the button to 1.2 over index/2 and then shrinks it back
        // over index/2 (0.5 s each for index 1). The field is reassigned to the shrink tween, so
        // UpdateAwardState kills whichever phase is running.
        _awardScaleTweener = _levelRewardBtn.transform.DOScale(new Vector3(1.2f, 1.2f, 1.2f), index / 2).OnComplete(() =>
        {
            _awardScaleTweener = _levelRewardBtn.transform.DOScale(Vector3.one, index / 2);
        });
    }

    /// <summary>
    /// The PlayerPrefs key that records the guide as seen; a different value would make the guide
    /// show again on every device.
    /// </summary>
    private const string _guidekey = "UITaskGuideKey";

}
