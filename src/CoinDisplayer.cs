using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows a coin count; when it follows the player, it keeps showing the player's coin total.
/// </summary>
public class CoinDisplayer : MonoBehaviour
{
    [SerializeField] private Text _txtCoin;
    private bool _followPlayer;

    public void Init(int coinCount, bool followPlayer = true)
    {
        _followPlayer = followPlayer;
        _txtCoin.text = coinCount.ToString();
    }

    private void Update()
    {
        if (_followPlayer)
        {
            _txtCoin.text = ProxyPlayer.Instance.CurrentUserInfo.GameInfo.CoinTotal.ToString();
        }
    }
}
