/*
 * Shows the result screen of an exercise run using the extras in its intent, then either restarts
 * the same exercise or returns to the exercise list. GetIntentHandle picks the win or lose panel.
 * A win runs a coroutine that plays the coin animation. For the guide run, the coroutine also
 * plays the guide audio, saves the guide-shown key that UIExerciseChoose checks, and returns to
 * the list. Restart repeats the list screen's network and purchase checks, then starts a new game
 * and closes this screen; an unpaid or expired purchase opens the upgrade dialog and sends the
 * player back to the list.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityFramework;

public class UIExerciseGameOver : UIBase
{
    [SerializeField]
    private UIButton _btnBack;
    [SerializeField]
    private CoinDisplayer _coinDisplayer;

    [SerializeField]
    private Animator _winAnima;
    [SerializeField]
    private Text _txtWinScore;
    [SerializeField]
    private Text _txtWinHistoryScore;
    [SerializeField]
    private Text _txtAddCoinCnt;
    [SerializeField]
    private UIButton _btnWinRestart;
    [SerializeField]
    private Transform _coin;

    [SerializeField]
    private Animator _loseAnima;
    [SerializeField]
    private Text _txtLoseScore;
    [SerializeField]
    private Text _txtLoseHistoryScore;
    [SerializeField]
    private UIButton _btnLoseRestart;

    [SerializeField]
    private AudioClip _audioGameWin;
    [SerializeField]
    private AudioClip _audioGameLose;
    [SerializeField]
    private AudioClip _audioGuide;

    /// <summary>
    /// Exercise ID from the intent, used to look up _info the first time restart is pressed.
    /// </summary>
    private string _id;
    private ExerciseInfo _info;
    /// <summary>
    /// Coins won in this run, shown on the win panel and animated into the coin display.
    /// </summary>
    private int _addCoinCnt;
    /// <summary>
    /// Set only from the isGuide extra. It hides the back and win-restart buttons and blocks the
    /// back key.
    /// </summary>
    private bool _isGuide;

    public override void OnCreate()
    {
        base.OnCreate();

        _btnBack.SetClickCallback(OnBtnBackClick);
        _btnWinRestart.SetClickCallback(OnBtnRestartClick);
        _btnLoseRestart.SetClickCallback(OnBtnRestartClick);
    }

    public override void OnDestroy()
    {
        base.OnDestroy();

        _btnBack.RemoveClickCallback(OnBtnBackClick);
        _btnWinRestart.RemoveClickCallback(OnBtnRestartClick);
        _btnLoseRestart.RemoveClickCallback(OnBtnRestartClick);

        if (_audioGameWin != null)
        {
            _audioGameWin.UnloadAudioData();
            _audioGameWin = null;
        }
        if (_audioGameLose != null)
        {
            _audioGameLose.UnloadAudioData();
            _audioGameLose = null;
        }
        if (_audioGuide != null)
        {
            _audioGuide.UnloadAudioData();
            _audioGuide = null;
        }
    }

    public override void OnVisible()
    {
        base.OnVisible();

        UmengHandle.Instance.Event(UmengEvent.exercise_end);
    }

    protected override void GetIntentHandle(UIIntent intent)
    {
        base.GetIntentHandle(intent);

        // Every extra is optional: a missing one leaves the field unchanged, or defaults to 0 or
        // false.
        if (intent.ExistExtra("isGuide"))
            _isGuide = (bool) intent.GetExtra("isGuide");

        if (_isGuide)
        {
            _btnBack.gameObject.SetActive(false);
            _btnWinRestart.gameObject.SetActive(false);
        }

        if (intent.ExistExtra("id"))
            _id = (string) intent.GetExtra("id");
        if (intent.ExistExtra("addCoinCnt"))
            _addCoinCnt = (int) intent.GetExtra("addCoinCnt");

        int historyScore = 0;
        if (intent.ExistExtra("historyScore"))
            historyScore = (int) intent.GetExtra("historyScore");
        int currentScore = 0;
        if (intent.ExistExtra("currentScore"))
            currentScore = (int) intent.GetExtra("currentScore");

        int showCoinCnt = 0;
        if (intent.ExistExtra("showCoinCnt"))
            showCoinCnt = (int) intent.GetExtra("showCoinCnt");

        // The displayer starts from the coin count passed in the intent, not from the player's
        // stored total.
        _coinDisplayer.Init(showCoinCnt, false);

        bool isWin = false;
        if (intent.ExistExtra("isWin"))
            isWin = (bool) intent.GetExtra("isWin");

        if (isWin)
        {
            _loseAnima.gameObject.SetActive(false);
            _winAnima.gameObject.SetActive(true);

            _txtWinScore.text = currentScore.ToString();
            _txtWinHistoryScore.text = historyScore.ToString();
            _txtAddCoinCnt.text = _addCoinCnt.ToString();

            // The win sound plays inside the coroutine; the lose sound plays here straight away.
            StartCoroutine(IE_WinAnima());
        }
        else
        {
            AudioManager.Instance.PlaySound(_audioGameLose, false);

            _winAnima.gameObject.SetActive(false);
            _loseAnima.gameObject.SetActive(true);
            _loseAnima.SetBool("Access", true);

            _txtLoseScore.text = currentScore.ToString();
            _txtLoseHistoryScore.text = historyScore.ToString();
        }
    }

    public override void OnStop()
    {
        base.OnStop();
    }

    public override void OnBackPressed()
    {
        if (!_isGuide)
            OnBtnBackClick();
    }

    private IEnumerator IE_WinAnima()
    {
        AudioManager.Instance.PlaySound(_audioGameWin, false);

        _winAnima.SetBool("Access", true);
        // After 1.5 seconds the coin count text is hidden, and the coin animation starts from the
        // position of _coin.
        yield return new WaitForSeconds(1.5f);
        _txtAddCoinCnt.gameObject.SetActive(false);
        float dura = _coinDisplayer.ShowCoinGetAnima(_coin.position, _addCoinCnt);
        // Waits 0.5 seconds less than the animation lasts, so an animation of 2.0 seconds gives a
        // wait of 1.5 seconds before the coin is hidden.
        yield return new WaitForSeconds(dura - 0.5f);
        _coin.gameObject.SetActive(false);

        if (_isGuide)
        {
            // A one-second pause, then six seconds for the guide audio before the key is saved.
            yield return new WaitForSeconds(1);
            AudioManager.Instance.PlaySound(_audioGuide, false);
            yield return new WaitForSeconds(6);

            //播放完指导音效
            if (_isGuide)
            {
                // Once this key is set, UIExerciseChoose no longer starts the guide.
                PlayerPrefs.SetInt(UIExerciseChoose.SAVEKEY_GUIDE_SHOWED, 1);
                PlayerPrefs.Save();

                UmengHandle.Instance.Event(UmengEvent.guide_end, "挑战练习");
            }
            BackeToUIExerciseChoose();
        }
    }

    private void OnBtnBackClick()
    {
        BackeToUIExerciseChoose();
    }

    private void OnBtnRestartClick()
    {
        // _info is fetched once by ID and kept. If no exercise is found, the restart is ignored
        // without any message.
        if (_info == null)
            _info = ProxyGame.Instance.GetExerciseInfo(_id);

        if (_info == null)
            return;

        if (!CmdNetStageWarring.CheckNetStage())
        {
            CmdNetStageWarring.ShowNoneNetWorkToast();
            return;
        }

        // Same order as the list screen: the loading UI opens first, and the purchase check runs
        // in its callback.
        UIManager.Instance.OpenUI(EUITYPE.LoadingSimple, (ui) =>
        {
            ProxyPlayer.Instance.CheckSectionPayed(OnCheckPayDone);
        });
    }

    private void OnCheckPayDone(EERRORCODE code, ELESSONBUYSTATE buyState,bool neesShowExpireWin)
    {
        UIManager.Instance.CloseUI(EUITYPE.LoadingSimple);

        // A login error that DealLoginException handles sends the player back to the list instead
        // of staying here.
        if (LoginManager.Instance.DealLoginException(code))
        {
            BackeToUIExerciseChoose();
            return;
        }

        // _info is set here, because this callback is reached only after OnBtnRestartClick has
        // found it.
        if (_info.IsFree)
        {
            RestartGame(_info);
        }
        else
        {
            // Expire and No open the upgrade dialog and also return to the list; any other state
            // shows the no-network toast and stays on this screen.
            switch (buyState)
            {
                case ELESSONBUYSTATE.Yes:
                    RestartGame(_info);
                    break;
                case ELESSONBUYSTATE.Expire:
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
                   
                    BackeToUIExerciseChoose();
                    break;
                case ELESSONBUYSTATE.No:
                    UIIntent intent2 = new UIIntent(EUITYPE.UpgradeDialog);
                    intent2.PutExtra("enterWay", EPAYMENTENTERWAY.BuyExercise_Upgrade);
                    intent2.PutExtra("showType", 1);
                    UIManager.Instance.OpenUI(intent2);
                    BackeToUIExerciseChoose();
                    break;
                default:

                    CmdNetStageWarring.ShowNoneNetWorkToast();
                    break;
            }
        }
    }

    private void RestartGame(ExerciseInfo info)
    {
        GameIntent intent = new GameIntent();
        intent.Type = EGAME_TYPE.Exercise;
        intent.ID = info.ID;
        intent.Index = info.Data.Index;
        intent.NeedRookieGuide = ProxyGame.Instance.IsFirstEnter(EGAME_TYPE.Exercise, info.ID);
        intent.HistoryScore = info.UserInfo.Score;
        intent.GameID = info.GameData.Id;

        // The new game begins before this screen is closed.
        GameController.Instance.Begin(intent);

        UIManager.Instance.CloseUI(EUITYPE.ExerciseGameOver);
    }

    private void BackeToUIExerciseChoose()
    {
        // Quits the game and closes this screen. It then shows a loading UI, which is closed once
        // the list screen has opened.
        GameController.Instance.Quit();
        UIManager.Instance.CloseUI(EUITYPE.ExerciseGameOver);
        UIManager.Instance.OpenUI(EUITYPE.LoadingSimple);
        UIManager.Instance.OpenUI(EUITYPE.ExerciseChoose,(ui)=> 
        {
            UIManager.Instance.CloseUI(EUITYPE.LoadingSimple);
        });
    }
}
