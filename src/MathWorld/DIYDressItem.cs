/*
 * Shows one dress item as a scroller cell: its sprite, an optional new tag, and then an owned
 * count, a coin price or a disabled tag, chosen from the count and reward flag given to SetData.
 * SetData must run before UpdateView or a press, because both read the DressData and callback it
 * stores. A press starts a coroutine that follows the first touch. It reports the cell's DataIndex
 * to the stored callback only when the touch moves mainly sideways.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace MathWorld
{
    /// <summary>
    /// 衣物子节点
    /// </summary>
    public class DIYDressItem : YScrollerCellView, IPointerDownHandler
    {
        /// <summary>
        /// 装扮物图片
        /// </summary>
        [SerializeField] private Image _dressImg;
        
        /// <summary>
        /// 金币Icon
        /// </summary>
        [SerializeField] private GameObject _coinIcon;
        
        /// <summary>
        /// 金币文本
        /// </summary>
        [SerializeField] private Text _coinTxt;
        
        /// <summary>
        /// 数量Icon
        /// </summary>
        [SerializeField] private GameObject _countIcon;
        
        /// <summary>
        /// 数量文本
        /// </summary>
        [SerializeField] private Text _countTxt;
        
        /// <summary>
        /// new标签
        /// </summary>
        [SerializeField] private GameObject _newTag;

        /// <summary>
        /// 不可选标签
        /// </summary>
        [SerializeField] private GameObject _disableTag;

        /// <summary>
        /// 装扮物点击回调
        /// </summary>
        private Action<int> _onClickCallback;

        /// <summary>
        /// 是否展示new标签
        /// </summary>
        public bool IsNewDress { get; private set; }
        
        /// <summary>
        /// 是否为奖励衣服
        /// </summary>
        private bool _isRewardDress;
        
        /// <summary>
        /// 装扮数据
        /// </summary>
        public MathWorldDressData DressData { get; private set; }

        public void SetData(MathWorldDressData dressData, int count, Action<int> onClick, bool isNewDress, bool isRewardDress)
        {
            // The list calls this each time the scroller shows this cell for a data index, so a
            // recycled cell is fully overwritten here.
            DressData = dressData;
            _onClickCallback = onClick;
            IsNewDress = isNewDress;
            _isRewardDress = isRewardDress;
            UpdateView(count);
        }

        /// <summary>
        /// 更新控件
        /// </summary>
        /// <param name="count"></param>
        public void UpdateView(int count)
        {
            _dressImg.sprite = ProxyMathWorld.Instance.GetDressSprite(DressData.Type, DressData.Id);
            // Every indicator is reset first so that a reused cell keeps nothing from the item it
            // showed before.
            _countIcon.gameObject.SetActive(false);
            _countTxt.text = null;
            _coinIcon.gameObject.SetActive(false);
            _coinTxt.text = null;
            _disableTag.gameObject.SetActive(false);
            _newTag.gameObject.SetActive(IsNewDress);
            // There are four cases. An owned non-reward item shows its count. An owned reward item
            // shows neither count nor price. An unowned reward item shows the disabled tag, which
            // also blocks presses. An unowned non-reward item shows its coin price. Zero and
            // negative counts both count as unowned.
            if (count > 0)
            {
                if (!_isRewardDress)
                {
                    _countTxt.text = count.ToString();
                    _countIcon.gameObject.SetActive(true);    
                }
            }
            else
            {
                //道具类装扮物处理
                if (_isRewardDress)
                {
                    _disableTag.gameObject.SetActive(true);
                }
                else
                {
                    _coinTxt.text = DressData.Coin.ToString();
                    _coinIcon.gameObject.SetActive(true);    
                }
            }
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            // The disabled tag also acts as the press guard, so an unowned reward item never
            // starts the tracking coroutine.
            if (!_disableTag.gameObject.activeSelf)
            {
                StartCoroutine(IOnDressClick());    
            }
        }

        private System.Collections.IEnumerator IOnDressClick()
        {
            Vector2 currentPos = Vector2.zero;
            if (Input.touchCount > 0)
                currentPos = Input.GetTouch(0).position;
            else
                currentPos = Input.mousePosition;
            // The threshold is in screen pixels. For example, a move from (100, 200) to (140, 210)
            // gives offsetX 40 and offsetY 10, which counts as a click. A move to (105, 250) gives
            // offsetY 50 and ends with no callback.
            float dragDistance = 30;
            Vector2 movedPos = Vector2.zero;
            // The loop runs only while a touch is held. With no touch it ends at once, and lifting
            // the finger before either threshold is passed also ends it without a callback.
            while (Input.touchCount > 0)
            {
                if (Input.touchCount > 0)
                    movedPos = Input.GetTouch(0).position;
                else
                    movedPos = Input.mousePosition;
                var offsetY = Mathf.Abs(currentPos.y - movedPos.y);
                var offsetX = Mathf.Abs(currentPos.x - movedPos.x);
                //横向拖动视为点击
                if (offsetX > offsetY && offsetX > dragDistance)
                {
                    // Only the index is passed; the list looks up its own data for this cell.
                    _onClickCallback?.Invoke(DataIndex);
                    yield break;
                }
                //竖向拖动
                if (offsetY > offsetX && offsetY > dragDistance)
                {
                    yield break;
                }
                yield return null;
            }
        }
    }
}
