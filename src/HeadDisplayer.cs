/*
 * Shows a user's avatar and its optional decoration, taking sprites by id from two resource
 * providers and falling back to id "1" when an id has no sprite. Init can be called repeatedly.
 * With followPlayerData it subscribes once to the head and decoration update broadcasts, whose
 * handlers read the current player's data; without it, or on destroy, those subscriptions are
 * removed.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityFramework;

/// <summary>
/// 头像展示
/// </summary>
public class HeadDisplayer : MonoBehaviour
{
    [SerializeField] //用户头像
    private Image _headImg;
    [SerializeField] //用户头像挂件
    private Image _headDressImg;

    [SerializeField] //用户头像资源
    private ResProvider _headRes;
    [SerializeField] //用户头像挂件资源
    private ResProvider _headDressRes;

    /// <summary>
    /// Guards against adding the same listeners twice and against removing listeners that were
    /// never added.
    /// </summary>
    private bool _isEventAdd;

    public void Init(string headId ,string headDressId ,bool followPlayerData, bool isShowHeadDress = true)
    {
        SetHead(headId);
        if (isShowHeadDress)
        {
            _headDressImg.gameObject.SetActive(true);
            // When the decoration is hidden, headDressId is not looked up at all.
            SetHeadDress(headDressId);
        }
        else
        {
            _headDressImg.gameObject.SetActive(false);
        }

        if (followPlayerData)
        {
            if (!_isEventAdd)
            {
                BroadcastManager.AddListener(EngineEvent.ON_HEAD_UPDATE, OnHeadUpdate);
                BroadcastManager.AddListener(EngineEvent.ON_HEAD_DRESS_UPDATE, OnHeadDressUpdate);
                _isEventAdd = true;
            }
        }
        else
        {
            // Calling Init later without following drops any subscription made by an earlier call.
            if (_isEventAdd)
            {
                BroadcastManager.RemoveListener(EngineEvent.ON_HEAD_UPDATE, OnHeadUpdate);
                BroadcastManager.RemoveListener(EngineEvent.ON_HEAD_DRESS_UPDATE, OnHeadDressUpdate);
                _isEventAdd = false;
            }
        }
    }

    private void OnDestroy()
    {
        if (_isEventAdd)
        {
            BroadcastManager.RemoveListener(EngineEvent.ON_HEAD_UPDATE, OnHeadUpdate);
            BroadcastManager.RemoveListener(EngineEvent.ON_HEAD_DRESS_UPDATE, OnHeadDressUpdate);
            _isEventAdd = false;
        }
    }

    private void SetHead(string id)
    {
        var head = _headRes.GetSprite(id);
        if (head == null)
        {
            head = _headRes.GetSprite("1");   //当找不到头像资源时，使用第一个默认的头像图片
            // The missing id is logged after the fallback sprite has been taken.
            XMDebug.LogError("头像资源没找到", id);
        }

        _headImg.sprite = head;
    }

    private void SetHeadDress(string id)
    {
        var headDress = _headDressRes.GetSprite(id);

        if (headDress == null)
        {
            headDress = _headDressRes.GetSprite("1");    //当找不到头像挂件资源时，使用第一个默认的头像挂件图片
            XMDebug.LogError("头像挂件资源没找到", id);
        }

        _headDressImg.sprite = headDress;
        
    }

    private void OnHeadUpdate()
    {
        // Reads from the current player rather than from the id passed to Init, so the image
        // follows the player's own avatar changes.
        SetHead(ProxyPlayer.Instance.CurrentUserInfo.UserIconId);
    }

    private void OnHeadDressUpdate()
    {
        SetHeadDress(ProxyPlayer.Instance.CurrentUserInfo.GameInfo.HeadDress);
    }
}
