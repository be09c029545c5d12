/*
 * Shows the in-game overlay for an exercise: lives, score, question counter and an info panel. All
 * of them are updated by broadcast events rather than by direct calls. The back button and the
 * back key broadcast CommonGameTryQuitGame instead of closing anything, and only while input is
 * enabled; ChangeUIHandleAble events switch that for this UI type. During a run, the first score
 * that beats the history score gets a highlight, a scale pulse and a sound, once per run.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using UnityFramework;

public class UIExerciseGame : UIBase
{
    [SerializeField]
    private UIButton _btnBack;

    [SerializeField]
    private GameObject _infoPannel;
    [SerializeField]
    private Image[] _imgHP;
    [SerializeField]
    private Sprite _hpImg;
    [SerializeField]
    private Sprite _hpGoneImg;
    [SerializeField]
    private Text _txtTopic;
    [SerializeField]
    private Text _txtScore;
    [SerializeField]
    private Color _winScoreCol;
    [SerializeField]
    private AudioClip _audioBreak;

    /// <summary>
    /// Keeps a repeated OnCreate from registering the button and the five broadcast callbacks
    /// twice.
    /// </summary>
    private bool _isAddListener;
    /// <summary>
    /// Set once the history score is beaten, so the highlight and sound fire only once until a
    /// score of 0 resets it.
    /// </summary>
    private bool _alreadyWin;

    public override void OnCreate()
    {
        base.OnCreate();

        if (!_isAddListener)
        {
            _isAddListener = true;

            _btnBack.SetClickCallback(OnBtnBackClick);

            BroadcastManager.AddListener<bool, EUITYPE>((ushort) UIEvent.ChangeUIHandleAble, SetHandleAble);
            BroadcastManager.AddListener<int>((ushort) UIEvent.ExerciseHPChange, OnHPChange);
            BroadcastManager.AddListener<int, bool>((ushort) UIEvent.ExerciseScoreChange, OnScoreChange);
            BroadcastManager.AddListener<int, int>((ushort) UIEvent.ExerciseTopicSwitch, OnTopicSwitch);
            BroadcastManager.AddListener<bool>((ushort) UIEvent.ExerciseIsShowInfo, ShowOrHideInfo);
        }
    }

    public override void OnDestroy()
    {
        base.OnDestroy();

        if (_isAddListener)
        {
            _btnBack.RemoveClickCallback(OnBtnBackClick);

            BroadcastManager.RemoveListener<bool, EUITYPE>((ushort) UIEvent.ChangeUIHandleAble, SetHandleAble);
            BroadcastManager.RemoveListener<int>((ushort) UIEvent.ExerciseHPChange, OnHPChange);
            BroadcastManager.RemoveListener<int, bool>((ushort) UIEvent.ExerciseScoreChange, OnScoreChange);
            BroadcastManager.RemoveListener<int, int>((ushort) UIEvent.ExerciseTopicSwitch, OnTopicSwitch);
            BroadcastManager.RemoveListener<bool>((ushort) UIEvent.ExerciseIsShowInfo, ShowOrHideInfo);

            _isAddListener = false;
        }

        if (_audioBreak != null)
        {
            // The clip's audio data is unloaded and the reference cleared, so a second destroy
            // skips this step.
            _audioBreak.UnloadAudioData();
            _audioBreak = null;
        }
    }

    public override void OnVisible()
    {
        base.OnVisible();
    }

    public override void OnStop()
    {
        base.OnStop();
    }

    public override void OnBackPressed()
    {
        OnBtnBackClick();
    }

    private void SetHandleAble(bool handleAble, EUITYPE uiType)
    {
        // Events meant for other UI types are ignored.
        if (UIType == uiType)
            _handelAble = handleAble;
    }

    private void OnBtnBackClick()
    {
        if (!_handelAble)
            return;

        // Quitting is left to whatever listens for this event.
        BroadcastManager.Broadcast((ushort) UIEvent.CommonGameTryQuitGame);
    }

    private void OnHPChange(int hp)
    {
        // With 3 icons and an hp of 1, icon 0 shows the full sprite and icons 1 and 2 show the
        // gone sprite; an hp above the icon count fills every icon.
        for (int i = 0; i < _imgHP.Length; i++)
        {
            if (i < hp)
            {
                _imgHP[i].sprite = _hpImg;
            }
            else
            {
                _imgHP[i].sprite = _hpGoneImg;
            }
        }
    }

    private void OnScoreChange(int score, bool higherThanHistory)
    {
        // A score of 0 resets the highlight, so the next time the history score is beaten the
        // effect triggers again.
        if (score == 0)
        {
            _alreadyWin = false;
            _txtScore.color = Color.white;
        }
        _txtScore.text = score.ToString();
        if (higherThanHistory && !_alreadyWin)
        {
            _alreadyWin = true;
            _txtScore.color = _winScoreCol;
            // Two yoyo loops scale the text up to 1.5 and back, 0.3 seconds each way.
            _txtScore.transform.DOScale(1.5f, 0.3f).SetLoops(2, LoopType.Yoyo);

            AudioManager.Instance.PlaySound(_audioBreak, true);
        }
    }

    private void OnTopicSwitch(int currentIndex, int totalCount)
    {
        _txtTopic.text = string.Format("题目：{0}/{1}", currentIndex, totalCount);
    }

    private void ShowOrHideInfo(bool isShow)
    {
        _infoPannel.SetActive(isShow);
    }
}
