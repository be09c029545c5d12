using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A coin counter; a gain flies a coin from where it was earned into the counter, which then
/// shows the new count. Following player data, it shows the cached coin total whenever that
/// changes.
/// </summary>
public class CoinDisplayer : MonoBehaviour
{
    [SerializeField]
    private Text _txtCoin;
    [SerializeField]    //飞向计数的金币
    private Transform _flyCoin;

    private int _coinCnt;
    private bool _followPlayerData;

    public void Init(int coinCnt, bool followPlayerData = true)
    {
        _followPlayerData = followPlayerData;
        _flyCoin.gameObject.SetActive(false);
        SetCoin(coinCnt);
    }

    private void Update()
    {
        if (_followPlayerData && ProxyPlayer.Instance.CurrentUserInfo.GameInfo.CoinTotal != _coinCnt)
        {
            SetCoin(ProxyPlayer.Instance.CurrentUserInfo.GameInfo.CoinTotal);
        }
    }

    /// <summary>Returns the animation's length in seconds.</summary>
    public float ShowCoinGetAnima(Vector3 startWorldPos, int addCnt)
    {
        int target = _coinCnt + addCnt;
        _flyCoin.position = startWorldPos;
        _flyCoin.gameObject.SetActive(true);
        _flyCoin.DOMove(_txtCoin.transform.position, 0.8f).SetEase(Ease.InOutQuad).OnComplete(() =>
        {
            _flyCoin.gameObject.SetActive(false);
            SetCoin(target);
        });
        return 1.2f;
    }

    private void SetCoin(int coinCnt)
    {
        _coinCnt = coinCnt;
        _txtCoin.text = coinCnt.ToString();
    }
}
