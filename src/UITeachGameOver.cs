/*
 * Shows the end-of-lesson result and, optionally, animates coin and experience rewards flying into
 * their displayers. GetIntentHandle reads the starting values and reward amounts from the intent,
 * fills the displayers and badge texts through SetData, then starts IE_Anima. That coroutine plays
 * the pass sound and reveals the result animation. When rewards are requested, it lays out and
 * then animates the coin badge and the EXP badge in turn. It can finish with a guide clip.
 */
using DG.Tweening;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityFramework;

public class UITeachGameOver : UIBase
{
    [SerializeField] private GameObject _anima;
    [SerializeField] private CoinDisplayer _coinDisplayer;
    [SerializeField] private EXPDisplayer _expDisplayer;
    [SerializeField] private Text _txtAddCoin;
    [SerializeField] private Text _txtAddEXP;
    [SerializeField] private HorizontalLayoutGroup _addObjHL;
    [SerializeField] private Transform _addCoin;
    [SerializeField] private Transform _addEXP;
    [SerializeField] private AudioClip _audioGamePass;
    [SerializeField] private AudioClip _audioGuide;

    private bool _needPlayGuideAudio;
    private bool _needShowAdd;
    private int _initCoinCnt;
    private int _addCoinCnt;
    private int _initGrade;
    private int _initEXPValue;
    private int _nextEXPValue;
    private int _addEXPValue;

    /// <summary>
    /// Unloads the audio data of both serialized clips when the window is destroyed and clears the
    /// references.
    /// </summary>
    public override void OnDestroy()
    {
        if(_audioGamePass != null)
        {
            _audioGamePass.UnloadAudioData();
            _audioGamePass = null;
        }

        if(_audioGuide != null)
        {
            _audioGuide.UnloadAudioData();
            _audioGuide = null;
        }
    }

    /// <summary>
    /// The back key is ignored on this screen.
    /// </summary>
    public override void OnBackPressed()
    {
        
    }

    /// <summary>
    /// Reward amounts are read only when needShowAdd is true; any value whose extra is missing
    /// keeps its previous value, zero for a new window.
    /// </summary>
    protected override void GetIntentHandle(UIIntent intent)
    {
        if (intent.ExistExtra("needPlayGuideAudio"))
        {
            _needPlayGuideAudio = (bool)intent.GetExtra("needPlayGuideAudio");
        }
        if (intent.ExistExtra("needShowAdd"))
        {
            _needShowAdd = (bool)intent.GetExtra("needShowAdd");
            if (_needShowAdd)
            {
                if (intent.ExistExtra("addCoinCnt"))
                {
                    _addCoinCnt = (int)intent.GetExtra("addCoinCnt");
                }
                if (intent.ExistExtra("addEXPCnt"))
                {
                    _addEXPValue = (int)intent.GetExtra("addEXPCnt");
                }
            }
        }
        if (intent.ExistExtra("initCoinCnt"))
        {
            _initCoinCnt = (int)intent.GetExtra("initCoinCnt");
        }
        if (intent.ExistExtra("initGrade"))
        {
            _initGrade = (int)intent.GetExtra("initGrade");
        }
        if (intent.ExistExtra("initEXPValue"))
        {
            _initEXPValue = (int)intent.GetExtra("initEXPValue");
        }
        if (intent.ExistExtra("nextEXPValue"))
        {
            _nextEXPValue = (int)intent.GetExtra("nextEXPValue");
        }
        SetData();

        StartCoroutine(IE_Anima());
    }

    /// <summary>
    /// The displayers are set to the values before the reward, and the badge texts to the amounts
    /// to be added.
    /// </summary>
    private void SetData()
    {
        _coinDisplayer.Init(_initCoinCnt, false);
        _expDisplayer.SetData(_initGrade, _initEXPValue, _nextEXPValue);
        _txtAddCoin.text = _addCoinCnt.ToString();
        _txtAddEXP.text = _addEXPValue.ToString();
    }

    IEnumerator IE_Anima()
    {
        AudioManager.Instance.PlaySound(_audioGamePass);

        _anima.SetActive(true);
        if (_needShowAdd)
        {
            yield return new WaitForSeconds(.5f);
            // The layout group is enabled for one frame only: it arranges whichever badges have a
            // positive amount and is disabled after the end of that frame, so their positions stay
            // fixed when a badge is later hidden.
            _addObjHL.enabled = true;
            if (_addCoinCnt > 0)
            {
                _addCoin.gameObject.SetActive(true);
            }
            if (_addEXPValue > 0)
            {
                _addEXP.gameObject.SetActive(true);
            }
            yield return new WaitForEndOfFrame();
            _addObjHL.enabled = false;

            yield return new WaitForSeconds(.5f);
            if (_addCoinCnt > 0)
            {
                _addCoin.gameObject.SetActive(false);
                // The coin badge is hidden and its position becomes the start point of the
                // displayer's animation. Waiting 0.4 seconds less than the returned duration lets
                // the EXP animation begin before the coin animation ends: a duration of 1.2 waits
                // 0.8 seconds.
                float _addCoinAnimDuration = _coinDisplayer.ShowCoinGetAnima(_addCoin.position, _addCoinCnt);
                yield return new WaitForSeconds(_addCoinAnimDuration - .4f);
            }
            if (_addEXPValue > 0)
            {
                _addEXP.gameObject.SetActive(false);
                float _addEXPAnimDuration = _expDisplayer.ShowEXPGetAnima(_addEXP.position, _addEXPValue);
                // The EXP wait adds 0.2 seconds, so the guide clip starts only after that
                // animation has finished.
                yield return new WaitForSeconds(_addEXPAnimDuration + .2f);
            }
        }
        // With no rewards to show, the guide clip follows the pass sound at once.
        if (_needPlayGuideAudio)
        {
            AudioManager.Instance.PlaySound(_audioGuide);
        }
    }
}
