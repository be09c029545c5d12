using System.Collections;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using UnityFramework;

/// <summary>
/// Shows a coin count, and animates a gain by flying icons to _endPos while the count steps up.
/// Following player data, the count shows the cached coin total whenever that changes.
/// </summary>
public class CoinDisplayer : MonoBehaviour
{
    [SerializeField]
    private Text _txtCoin;
    [SerializeField]
    private Image[] _icons;
    [SerializeField]
    private GameObject _acquireAnima;
    [SerializeField]
    private Transform _endPos;
    [SerializeField]
    private AudioClip _audioGet;

    private int _currentCoin;
    private int _targetCoin;
    private bool _followPlayerData;

    public void Init(int coinCnt, bool followPlayerData = true)
    {
        _followPlayerData = followPlayerData;
        SetCoin(coinCnt);
    }

    private void Update()
    {
        if (_followPlayerData && ProxyPlayer.Instance.CurrentUserInfo.GameInfo.CoinTotal != _currentCoin)
        {
            SetCoin(ProxyPlayer.Instance.CurrentUserInfo.GameInfo.CoinTotal);
        }
    }

    private void SetCoin(int value)
    {
        _currentCoin = value;
        _txtCoin.text = value.ToString();
    }

    /// <summary>Returns the seconds the caller waits, as EXPDisplayer.ShowEXPGetAnima does.</summary>
    public float ShowCoinGetAnima(Vector3 startPos, int addValue)
    {
        _targetCoin = _currentCoin + addValue;
        StartCoroutine(IE_CoinGetAnima(startPos, addValue));
        return 1.2f;
    }

    private IEnumerator IE_CoinGetAnima(Vector3 startPos, int addValue)
    {
        // Each icon adds its share; the last one sets the exact target.
        int cnt = addValue / _icons.Length;
        for (int i = 0; i < _icons.Length; i++)
        {
            var index = i;
            GameObject icon = _icons[i].gameObject;
            _icons[i].transform.position = startPos;
            icon.SetActive(true);
            _icons[i].transform.DOMove(_endPos.position, 0.8f).SetEase(Ease.InOutQuad).OnComplete(() =>
            {
                _acquireAnima.SetActive(false);
                _acquireAnima.SetActive(true);
                icon.SetActive(false);
                SetCoin(index == _icons.Length - 1 ? _targetCoin : _currentCoin + cnt);
                AudioManager.Instance.PlaySound(_audioGet);
            });
            yield return new WaitForSeconds(0.1f);
        }
    }
}
