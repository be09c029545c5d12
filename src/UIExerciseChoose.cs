/*
 * Lists the exercise games in a scroller, ends the list with a coming-soon placeholder, and starts
 * a chosen game once the network, login and purchase checks pass. A cell tap runs
 * OnScrollerItemClick, which opens a loading UI and asks ProxyPlayer for the purchase state.
 * OnCheckPayDone then either calls EnterGame or opens an upgrade dialog. The inherited _handelAble
 * flag gates taps, and each path that stays on this screen sets it back to true. On the first
 * visit a coroutine plays a guide over the first cell and launches that exercise as a guide level;
 * UIExerciseGameOver later saves the key that stops the guide from repeating.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityFramework;

public class UIExerciseChoose : UIBase
{
    /// <summary>
    /// UIExerciseGameOver writes this PlayerPrefs key after the guide run; while it is absent,
    /// every OnVisible starts the guide again.
    /// </summary>
    public const string SAVEKEY_GUIDE_SHOWED = "ExerciseGuideShowed";
    /// <summary>
    /// Prefix of a per-exercise PlayerPrefs key: the exercise ID is appended, and the time of the
    /// tap is stored under it.
    /// </summary>
    public const string SAVE_KEY_EXERCISE_GAME_CLICK = "ExerciseGameClick";
    /// <summary>
    /// Sprite names are this prefix plus the exercise ID, so an ID of 3 looks up UI_ExerciseImg_3
    /// in _imgs.
    /// </summary>
    private const string IMG_NAME = "UI_ExerciseImg_";

    [SerializeField]
    private UIButton _btnBack;
    [SerializeField]
    private CoinDisplayer _coinDisplayer;
    [SerializeField]
    private YScroller _scroller;
    [SerializeField]
    private ResProvider _imgs;
    [SerializeField]
    private Sprite _imgComingSoon;
    [SerializeField]
    private GuideItem _guideItem;
    [SerializeField]
    private GameObject _guide;
    [SerializeField]
    private GameObject _guideHand;
    [SerializeField]
    private Transform _mask;

    /// <summary>
    /// Keeps a repeated OnCreate from registering the button, scroller and broadcast callbacks
    /// twice.
    /// </summary>
    private bool _isAddListener;
    /// <summary>
    /// Exercises from ProxyGame followed by one null entry, which is the coming-soon placeholder
    /// shown as the last cell.
    /// </summary>
    private List<ExerciseInfo> _scrolerDatas;
    /// <summary>
    /// Index of the tapped exercise. OnCheckPayDone receives only the purchase result, so it reads
    /// this to know which exercise to enter.
    /// </summary>
    private int _selectIndex;
    /// <summary>
    /// True from the start of the guide until the guide level is launched; while true, the back key
    /// is ignored.
    /// </summary>
    private bool _isShowingGuide;

    public override void OnCreate()
    {
        base.OnCreate();

        _coinDisplayer.Init(ProxyPlayer.Instance.CurrentUserInfo.GameInfo.CoinTotal, true);

        if (!_isAddListener)
        {
            _isAddListener = true;

            _btnBack.SetClickCallback(OnBtnBackClick);
            _scroller.SetOnCellViewShowCallback(SetCellView);

            // A successful login or an ExerciseListRefrash event rebuilds the data and redraws the
            // cells.
            BroadcastManager.AddListener<bool>((ushort) UIEvent.LoginDone, LoginCallback);
            BroadcastManager.AddListener((ushort) UIEvent.ExerciseListRefrash, Refresh);
        }
    }

    public override void OnDestroy()
    {
        base.OnDestroy();

        if (_isAddListener)
        {
            _btnBack.RemoveClickCallback(OnBtnBackClick);

            BroadcastManager.RemoveListener<bool>((ushort) UIEvent.LoginDone, LoginCallback);
            BroadcastManager.RemoveListener((ushort) UIEvent.ExerciseListRefrash, Refresh);

            _isAddListener = false;
        }

        _scroller.Release();
    }

    public override void OnVisible()
    {
        base.OnVisible();

        // The data is rebuilt before ShowGuide runs, because the guide coroutine reads the first
        // entry of _scrolerDatas.
        UpdateScrollDatas();

        UmengHandle.Instance.Event(UmengEvent.exercise);

        ShowGuide();
    }

    public override void OnStop()
    {
        base.OnStop();
    }

    public override void OnResume()
    {
        // Taps blocked by an earlier click are allowed again whenever this UI resumes.
        _handelAble = true;
    }

    public override void OnBackPressed()
    {
        // The back key does nothing while the guide runs, so the guide cannot be left half done.
        if (!_isShowingGuide)
            OnBtnBackClick();
    }

    private void LoginCallback(bool isSuccess)
    {
        if (isSuccess)
            Refresh();
    }

    private void Refresh()
    {
        // SetData gives the scroller only the new count; Refresh then redraws the visible cells
        // through SetCellView.
        UpdateScrollDatas();
        _scroller.Refresh();
    }

    private void OnBtnBackClick()
    {
        // Drops repeat taps. The flag stays false because this screen closes once the main menu
        // has opened.
        if (!_handelAble)
            return;
        _handelAble = false;

        // This screen is closed only in the open callback, after the main menu exists.
        UIManager.Instance.OpenUI(EUITYPE.MainMenu, (ui) =>
        {
            UIManager.Instance.CloseUI(EUITYPE.ExerciseChoose);
        });

        UmengHandle.Instance.Event(UmengEvent.exercise_return);
    }

    private void UpdateScrollDatas()
    {
        // A new list is built each time, so the scroller count always equals the current number of
        // exercises plus one.
        _scrolerDatas = new List<ExerciseInfo>();
        _scrolerDatas.AddRange(ProxyGame.Instance.GetAllExerciseInfo());
        // The trailing null marks the placeholder. With 3 exercises the count is 4, and index 3 is
        // the coming-soon cell.
        _scrolerDatas.Add(null);
        _scroller.SetData(_scrolerDatas.Count, null);
    }

    private void SetCellView(YScrollerCellView cell, int dataIndex)
    {
        var item = (ExerciseChooseScrollItem) cell;
        ExerciseInfo d = _scrolerDatas[dataIndex];
        // The placeholder is found by its position, not by a null check; its null data goes to the
        // cell along with the coming-soon sprite.
        if (dataIndex == _scrolerDatas.Count - 1)
        {
            item.SetData(d, _imgComingSoon, OnScrollerItemClick);
            return;
        }
        item.SetData(d, _imgs.GetSprite(IMG_NAME + d.ID), OnScrollerItemClick);
    }

    private void OnScrollerItemClick(int dataIndex)
    {
        if (!_handelAble)
            return;
        // Taps stay blocked until a branch below either leaves the screen or enables them again.
        _handelAble = false;

        var info = _scrolerDatas[dataIndex];
        // A tap on the placeholder does nothing and leaves input open.
        if (info != null)
        {
            UmengHandle.Instance.Event(UmengEvent.exercise_game_enter, info.Data.Name);

            // An exercise that has no game data only gets the in-development toast.
            if (info.GameData == null)
            {
                CommonUtil.ShowToast("正在努力开发中~");

                _handelAble = true;
                return;
            }

            // For a marked exercise, the tap time is saved under its per-ID key and the cells are
            // redrawn. This runs before the network and login checks, so it happens even if the
            // game is not entered.
            if (info.Mark != null)
            {
                PlayerPrefs.SetString(SAVE_KEY_EXERCISE_GAME_CLICK + info.ID, TimeUtility.GetTimeStamp(System.DateTime.Now));
                PlayerPrefs.Save();
                _scroller.Refresh();
            }

            // Network and login are checked before the server is asked about the purchase; each
            // failure enables taps again.
            if (!CmdNetStageWarring.CheckNetStage())
            {
                CmdNetStageWarring.ShowNoneNetWorkToast();

                _handelAble = true;
                return;
            }

            if (!ProxyPlayer.Instance.IsLogin)
            {
                OpenLoginWin();

                _handelAble = true;
                return;
            }

            _selectIndex = dataIndex;

            // The purchase check starts only after the loading UI has opened; OnCheckPayDone
            // closes that UI.
            UIManager.Instance.OpenUI(EUITYPE.LoadingSimple, (ui) =>
            {
                ProxyPlayer.Instance.CheckSectionPayed(OnCheckPayDone);
            });
        }
        else
        {
            _handelAble = true;
        }
    }

    private void OnCheckPayDone(EERRORCODE code, ELESSONBUYSTATE buyState,bool neesShowExpireWin)
    {
        UIManager.Instance.CloseUI(EUITYPE.LoadingSimple);
        // Taps stay blocked unless a branch below enables them again; a successful EnterGame
        // leaves them blocked as the game starts.
        _handelAble = false;
        if (LoginManager.Instance.DealLoginException(code))
        {
            _handelAble = true;
            return;
        }

        // Free exercises ignore buyState. Only the offline-continue code stops them, and it shows
        // the no-network toast.
        if (_scrolerDatas[_selectIndex].IsFree)
        {
            //离线可继续进入
            if (code == EERRORCODE.BuyStatusEmptyOfflineContinue)
            {
                _handelAble = true;
                CmdNetStageWarring.ShowNoneNetWorkToast();
                return;
            }

            EnterGame(_scrolerDatas[_selectIndex]);

        }
        else
        {
            // For paid exercises, Yes enters the game and Expire and No open the upgrade dialog.
            // Any other state shows the no-network toast.
            switch (buyState)
            {
                case ELESSONBUYSTATE.Yes:
                    EnterGame(_scrolerDatas[_selectIndex]);
                    break;
                case ELESSONBUYSTATE.Expire:
                    _handelAble = true;
                    // neesShowExpireWin selects the expire entry way with showType 2; otherwise
                    // the dialog gets the same payload as the No case.
                    if (neesShowExpireWin)
                    {
                        //以前付过的累计付费课时过期
                        UIIntent intentExpire = new UIIntent(EUITYPE.UpgradeDialog);
                        intentExpire.PutExtra("enterWay", EPAYMENTENTERWAY.BuyExercise_Expire);
                        intentExpire.PutExtra("showType", 2);
                        UIManager.Instance.OpenUI(intentExpire);
                    }
                    else
                    {
                        //以前没付过的累计付费课时过期
                        UIIntent intent = new UIIntent(EUITYPE.UpgradeDialog);
                        intent.PutExtra("enterWay", EPAYMENTENTERWAY.BuyExercise_Upgrade);
                        intent.PutExtra("showType", 1);
                        UIManager.Instance.OpenUI(intent);
                    }
                  
                    break;
                case ELESSONBUYSTATE.No:
                    _handelAble = true;
                    UIIntent intent2 = new UIIntent(EUITYPE.UpgradeDialog);
                    intent2.PutExtra("enterWay", EPAYMENTENTERWAY.BuyExercise_Upgrade);
                    intent2.PutExtra("showType", 1);
                    UIManager.Instance.OpenUI(intent2);
                    break;
                default:
                    _handelAble = true;
                    CmdNetStageWarring.ShowNoneNetWorkToast();
                    break;
            }
            
        }
       
    }

    private void EnterGame(ExerciseInfo info)
    {
        if (info == null)
        {
            _handelAble = true;
            return;
        }

        if (info.GameData == null)
        {
            CommonUtil.ShowToast("正在努力开发中~");

            _handelAble = true;
            return;
        }

        GameIntent intent = new GameIntent();
        intent.Type = EGAME_TYPE.Exercise;
        intent.ID = info.ID;
        intent.Index = info.Data.Index;
        // The rookie guide flag comes from ProxyGame's first-entry check for this exercise ID.
        intent.NeedRookieGuide = ProxyGame.Instance.IsFirstEnter(EGAME_TYPE.Exercise, info.ID);
        intent.HistoryScore = info.UserInfo.Score;
        intent.GameID = info.GameData.Id;

        GameController.Instance.Begin(intent);


        UmengHandle.Instance.Event(UmengEvent.exercise_enter);
    }

    /// <summary>
    /// Builds a two-button tip window. Cancel and close only close it. Login opens the login page
    /// and closes the window only when the network is up; otherwise it shows the no-network toast
    /// and leaves the window open.
    /// </summary>
    private void OpenLoginWin()
    {
        //打开提示窗口
        UIIntent tipWindowUIIntent = new UIIntent(EUITYPE.TipWindow);

        tipWindowUIIntent.PutExtra("tipWindowType", TipWindowType.Normal);
        tipWindowUIIntent.PutExtra("title", "登录提示");
        tipWindowUIIntent.PutExtra("content", "为了学习进度保存和多设备共享\n请先登录哦");
        Callback callback = () =>
        {
            UIManager.Instance.CloseUI(EUITYPE.TipWindow);


        };
        tipWindowUIIntent.PutExtra("btnCancelName", "取消");
        tipWindowUIIntent.PutExtra("btnCancelCallback", callback);
        tipWindowUIIntent.PutExtra("btnCloseCallback", callback);
        tipWindowUIIntent.PutExtra("btnOkName", "登录");

        Callback callback1 = () =>
        {
            if (CmdNetStageWarring.CheckNetStage())
            {

                UmengHandle.Instance.Event(UmengEvent.Login_enter, "挑战练习");

                LoginManager.Instance.OpenLoginPage();
                UIManager.Instance.CloseUI(EUITYPE.TipWindow);
            }
            else
            {
                CmdNetStageWarring.ShowNoneNetWorkToast();

            }
        };

        tipWindowUIIntent.PutExtra("btnOkCallback", callback1);

        UIManager.Instance.OpenUI(tipWindowUIIntent);
    }

    private bool ShowGuide()
    {
        // The guide runs whenever the key is missing; the stored value itself is never read.
        bool isFirst = !PlayerPrefs.HasKey(SAVEKEY_GUIDE_SHOWED);

        if (isFirst)
        {
            _isShowingGuide = true;

            // Returns true when the guide was started here.
            StartCoroutine(IE_Guide());

            UmengHandle.Instance.Event(UmengEvent.guide_begin, "挑战练习");
        }

        return isFirst;
    }

    private IEnumerator IE_Guide()
    {
        _guide.SetActive(true);
        // Waits for the end of the frame before reading the first cell's position, which comes
        // after the data set in OnVisible.
        yield return new WaitForEndOfFrame();

        _mask.position = _scroller.GetItemPos(0);
        // The mask is placed over the first cell and the guide item's animation is awaited. The
        // hand then points at the same spot for one second.
        yield return _guideItem.Play();

        _guideHand.transform.position = _mask.position;
        _guideHand.SetActive(true);

        yield return new WaitForSeconds(1);
        _guideHand.SetActive(false);

        // Relies on index 0 being a real exercise with game data, not the placeholder.
        ExerciseInfo info = _scrolerDatas[0];

        GameIntent intent = new GameIntent();
        // The guide level skips the purchase, network and login checks and sets no rookie guide
        // flag.
        intent.IsGuideLevel = true;
        intent.Type = EGAME_TYPE.Exercise;
        intent.ID = info.ID;
        intent.Index = info.Data.Index;
        intent.HistoryScore = info.UserInfo.Score;
        intent.GameID = info.GameData.Id;

        // Cleared just before the game starts, so the back key works again.
        _isShowingGuide = false;
        GameController.Instance.Begin(intent);
    }
}
