/*
 * Shows a land plot's roof, house and decoration slots, and lets dragged dress items be previewed
 * on it before the player confirms them. Init connects the callbacks and buttons, picks the ground
 * sprite and hides the drop zones, then calls UpdateView, which rebuilds the images from the
 * stored archive and starts a new PreviewArchive. While an item is dragged, DragHandle shows the
 * drop zones when the pointer is over the area, and DragUpHandle works out which slot was hit,
 * writes it into PreviewArchive through PreviewDress and shows the OK and undo buttons. Undo and
 * DressResult reload the stored archive, which drops any unconfirmed preview. A decoration placed
 * during the current session can be picked up again through OnPointerDown.
 */
using DG.Tweening;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace MathWorld
{
    public class DIYDressPanel : MonoBehaviour, IPointerDownHandler
    {
        [SerializeField]
        private Image _roofImg;
        [SerializeField]
        private Image _houseImg;
        [SerializeField]
        private Image[] _decorateImg;
        /// <summary>
        /// Screen area that decides, during a drag, whether the drop zones for the dragged type are
        /// shown.
        /// </summary>
        [SerializeField]
        private RectTransform _areaCheck;
        [SerializeField]
        private RectTransform _roofConstituency;
        [SerializeField]
        private RectTransform _houseConstituency;
        [SerializeField]
        private RectTransform[] _decorateConstituency;
        [SerializeField]
        private Sprite[] _groundArray;
        [SerializeField]
        private Image _groundImg;
        [SerializeField]
        private UIButton _okBtn;
        [SerializeField]
        private UIButton _undoBtn;
        [SerializeField]
        private Animator _finishAnimat;
        /// <summary>
        /// Working archive that receives previewed changes. UpdateView builds a new instance from
        /// the stored archive, so unconfirmed edits are lost whenever it runs.
        /// </summary>
        public LandArchive PreviewArchive { get; private set; }

        private string _landId;
        private string _cityId;
        private Action _clickDressCallback;
        private Action _undoDressCallback;
        /// <summary>
        /// Checked before OK, undo and pointer-down are handled; when it returns false those inputs
        /// are ignored.
        /// </summary>
        private Func<bool> _getHandelAble;
        /// <summary>
        /// Type, dress id and one-based slot key of the decoration last picked up in OnPointerDown.
        /// Item2 is set to null once it has been put back, so the restore happens only once.
        /// </summary>
        private (LandDressType, string, string) _lastDrag;
        private Action<MathWorldDressData, string> _onDressPanelDressDrag;
        /// <summary>
        /// Zero-based indices of decoration slots filled since the last reload; only these can be
        /// picked up again. Undo and DressResult clear it.
        /// </summary>
        private List<int> _canDragDecorateIndex = new List<int>();

        public void Init(string cityId, string landId, Action dressCallback, Action undoDressCallback, Func<bool> getHandelAble, Action<MathWorldDressData, string> onDressPanelDressDrag)
        {
            _cityId = cityId;
            _landId = landId;
            _clickDressCallback = dressCallback;
            _undoDressCallback = undoDressCallback;
            _onDressPanelDressDrag = onDressPanelDressDrag;
            _getHandelAble = getHandelAble;
            _okBtn.SetClickCallback(OnOKClick);
            _undoBtn.SetClickCallback(OnUndoClick);
            OperateBtnActive(false);
            // A city id that fails to parse leaves 0 here.
            int cityIdInt = 0;
            int.TryParse(_cityId, out cityIdInt);
            // City "3" selects sprite index 2. An unparsable id gives 0 - 1 = -1, which is clamped
            // to 0, and ids past the array end use the last sprite.
            _groundImg.sprite = _groundArray[Mathf.Clamp(cityIdInt - 1, 0, _groundArray.Length - 1)];
            _groundImg.gameObject.SetActive(true);
            // Drop zones stay hidden until a drag enters _areaCheck.
            SetConstituency(LandDressType.Decorate, false);
            SetConstituency(LandDressType.Roof, false);
            SetConstituency(LandDressType.House, false);
            UpdateView();
        }

        private void OnDestroy()
        {
            _okBtn.RemoveClickCallback(OnOKClick);
            _undoBtn.RemoveClickCallback(OnUndoClick);
        }

        private void OperateBtnActive(bool active)
        {
            _okBtn.gameObject.SetActive(active);
            _undoBtn.gameObject.SetActive(active);
        }

        /// <summary>
        /// Discards the preview by reloading from the stored archive, then clears the pickable
        /// slots.
        /// </summary>
        private void OnUndoClick()
        {
            if (_getHandelAble())
            {
                OperateBtnActive(false);
                UpdateView();
                if (_undoDressCallback != null)
                {
                    _undoDressCallback.Invoke();
                }
                UmengHandle.Instance.Event(UmengEvent.world_diy_button, "取消");
                _canDragDecorateIndex.Clear();
            }
        }

        /// <summary>
        /// Only forwards the confirmation. Hiding the buttons and reloading happen later, in
        /// DressResult.
        /// </summary>
        private void OnOKClick()
        {
            if (_getHandelAble())
            {
                if (_clickDressCallback != null)
                {
                    _clickDressCallback.Invoke();
                }
                UmengHandle.Instance.Event(UmengEvent.world_diy_button, "打钩");
            }
        }

        public void UpdateView()
        {
            LandArchive landArchive = ProxyMathWorld.Instance.GetLandArchive(_cityId, _landId);
            if (landArchive != null)
            {
                SetImage(_roofImg, LandDressType.Roof, landArchive.RoofId);
                SetImage(_houseImg, LandDressType.House, landArchive.HouseId);
                for (int i = 0; i < _decorateImg.Length; i++)
                {
                    string value = null;
                    // Decoration keys are one-based slot strings: _decorateImg[0] reads key "1".
                    if (landArchive.DecorateDic.TryGetValue((i + 1).ToString(), out value))
                    {
                        SetImage(_decorateImg[i], LandDressType.Decorate, value);
                    }
                    else
                    {
                        SetImage(_decorateImg[i], LandDressType.Decorate, null);
                    }
                }
                // A new LandArchive is built from the stored one's hashtable form, so
                // PreviewArchive is a separate object from the stored archive.
                PreviewArchive = new LandArchive(landArchive.ToHashtable());
            }
            else
            {
                // With no stored archive, the preview starts empty for this land id and every
                // image is hidden.
                PreviewArchive = new LandArchive(_landId);
                ClearView();
            }
        }

        public void ClearView()
        {
            _roofImg.sprite = null;
            _roofImg.gameObject.SetActive(false);
            _houseImg.sprite = null;
            _houseImg.gameObject.SetActive(false);
            for (int i = 0; i < _decorateImg.Length; i++)
            {
                _decorateImg[i].sprite = null;
                _decorateImg[i].gameObject.SetActive(false);
            }
        }

        private void SetImage(Image img, LandDressType landDress, string id)
        {
            // A null or empty id clears the sprite and hides the image. IsHaveHouse relies on
            // this.
            if (!string.IsNullOrEmpty(id))
            {
                img.sprite = ProxyMathWorld.Instance.GetDressSprite(landDress, id);
                img.gameObject.SetActive(true);
            }
            else
            {
                img.sprite = null;
                img.gameObject.SetActive(false);
            }
        }

        private void SetConstituency(LandDressType dressType, bool active)
        {
            switch (dressType)
            {
                case LandDressType.Roof:
                    _roofConstituency.gameObject.SetActive(active);
                    break;
                case LandDressType.House:
                    _houseConstituency.gameObject.SetActive(active);
                    break;
                case LandDressType.Decorate:
                    for (int i = 0; i < _decorateConstituency.Length; i++)
                    {
                        _decorateConstituency[i].gameObject.SetActive(active);
                    }
                    break;
                default:
                    break;
            }
        }

        public void DragHandle(MathWorldDressData dressData, Vector2 vec)
        {
            // Roof and decoration drags are ignored until a house is shown.
            if (dressData.Type != LandDressType.House && !IsHaveHouse()) return;
            bool isIn = RectTransformUtility.RectangleContainsScreenPoint(_areaCheck, vec);
            SetConstituency(dressData.Type, isIn);
        }

        /// <summary>
        /// Returns whether the item was dropped on a zone of its own type, together with the id
        /// that zone held in the preview before the drop (null if it was empty). preId is read
        /// before PreviewDress overwrites the slot.
        /// </summary>
        public (bool isIn, string preId) DragUpHandle(MathWorldDressData dressData, Vector2 vec, bool isFromDressPanel)
        {
            bool isIn = false;
            string preId = null;
            if (dressData.Type != LandDressType.House && !IsHaveHouse())
            {
                return (isIn, null);
            }
            string decorateId = null;
            switch (dressData.Type)
            {
                case LandDressType.Roof:
                    isIn = RectangleContainsScreenPoint(_roofConstituency, vec);
                    preId = PreviewArchive.RoofId;
                    break;
                case LandDressType.House:
                    isIn = RectangleContainsScreenPoint(_houseConstituency, vec);
                    preId = PreviewArchive.HouseId;
                    break;
                case LandDressType.Decorate:
                    // For decorations, the chosen slot is the nearest one whose zone contains the
                    // point.
                    int index = GetClickDecorateIndex(vec);
                    if (index != -1)
                    {
                        isIn = true;
                        // Slot index 0 maps to key "1".
                        decorateId = (index + 1).ToString();
                        if (PreviewArchive.DecorateDic.ContainsKey(decorateId.ToString()))
                        {
                            preId = PreviewArchive.DecorateDic[decorateId.ToString()];
                        }
                    }
                    break;
                default:
                    break;
            }
            if (isIn)
            {
                PreviewDress(dressData.Type, dressData.Id, decorateId);
                OperateBtnActive(true);
            }
            else
            {
                // A decoration that was picked up and then dropped outside every slot goes back to
                // its earlier slot, using the data saved in _lastDrag.
                if (isFromDressPanel && !string.IsNullOrEmpty(_lastDrag.Item2))
                {
                    PreviewDress(_lastDrag.Item1, _lastDrag.Item2, _lastDrag.Item3);
                    _lastDrag.Item2 = null;
                }
            }
            // The zones are hidden after every release, whether it hit or missed.
            SetConstituency(dressData.Type, false);
            return (isIn, preId);
        }

        /// <summary>
        /// Checks each decoration zone, or any of its child rects, for the point, and keeps the
        /// zone whose centre is closest. Because the test is &lt;=, a tie goes to the later index.
        /// Returns -1 when no zone contains the point.
        /// </summary>
        private int GetClickDecorateIndex(Vector2 vec)
        {
            float dis = float.MaxValue;
            int index = -1;
            for (int i = 0; i < _decorateConstituency.Length; i++)
            {
                if (RectangleContainsScreenPoint(_decorateConstituency[i], vec))
                {
                    Vector2 pos = _decorateConstituency[i].transform.position;
                    float disVec = Vector2.Distance(vec, pos);
                    if (disVec <= dis)
                    {
                        dis = disVec;
                        index = i;
                    }
                }
            }
            return index;
        }

        /// <summary>
        /// key is the one-based slot string and is only used for decorations. For example, key "2"
        /// selects _decorateImg[1]. A null or empty dressId removes that slot from the preview and
        /// hides its image.
        /// </summary>
        private void PreviewDress(LandDressType dressType, string dressId, string key)
        {
            Image dressImg = null;
            switch (dressType)
            {
                case LandDressType.Roof:
                    PreviewArchive.RoofId = dressId;
                    dressImg = _roofImg;
                    break;
                case LandDressType.House:
                    PreviewArchive.HouseId = dressId;
                    dressImg = _houseImg;
                    break;
                case LandDressType.Decorate:
                    dressImg = _decorateImg[Convert.ToInt32(key) - 1];
                    if (!string.IsNullOrEmpty(dressId))
                    {
                        // The slot becomes pickable for the rest of the session.
                        if (!_canDragDecorateIndex.Contains(Convert.ToInt32(key) - 1))
                        {
                            _canDragDecorateIndex.Add(Convert.ToInt32(key) - 1);
                        }
                        PreviewArchive.DecorateDic[key] = dressId;
                    }
                    else
                    {
                        if (PreviewArchive.DecorateDic.ContainsKey(key))
                        {
                            PreviewArchive.DecorateDic.Remove(key);
                        }
                    }
                    break;
                default:
                    break;
            }
            SetImage(dressImg, dressType, dressId);
        }

        /// <summary>
        /// The point counts as inside if it is in the rect or, searched recursively, in any child
        /// RectTransform, so a zone can be made of several child shapes.
        /// </summary>
        private bool RectangleContainsScreenPoint(RectTransform rect, Vector2 vec)
        {
            bool isIn = false;
            isIn = RectTransformUtility.RectangleContainsScreenPoint(rect, vec);
            if (!isIn)
            {
                foreach (Transform item in rect.transform)
                {
                    isIn = RectangleContainsScreenPoint(item.GetComponent<RectTransform>(), vec);
                    if (isIn)
                    {
                        break;
                    }
                }
            }
            return isIn;
        }

        /// <summary>
        /// A successful result plays the finish animation. In both cases the view is reloaded from
        /// the stored archive, so after a failure the preview is simply dropped.
        /// </summary>
        public void DressResult(bool result)
        {
            OperateBtnActive(false);
            if (result)
            {
                _finishAnimat.SetTrigger("Finish");
            }
            UpdateView();
            _canDragDecorateIndex.Clear();
        }

        public bool IsHaveHouse()
        {
            // Checks the shown sprite rather than an archive, so a house that is only previewed
            // also counts.
            return _houseImg.sprite != null;
        }

        public bool IsHaveWaitKeep()
        {
            // A visible OK button means there is an unconfirmed preview.
            return _okBtn.gameObject.activeSelf;
        }

        public void ShakeOkBtn()
        {
            // Scales to 1.15 over 0.2 s, then back to 1 over another 0.2 s.
            _okBtn.transform.DOScale(new Vector3(1.15f, 1.15f, 1.15f), 0.2f).OnComplete(() => _okBtn.transform.DOScale(Vector3.one, 0.2f));
        }

        /// <summary>
        /// Picks a decoration back up from a slot filled this session. The slot is emptied in the
        /// preview, saved in _lastDrag so a missed drop can restore it, and removed from the
        /// pickable list. The callback receives the dress data and the id the stored archive holds
        /// for that slot, or null if it holds none.
        /// </summary>
        public void OnPointerDown(PointerEventData eventData)
        {
            if (!_getHandelAble())
                return;
            var index = GetClickDecorateIndex(UnityFramework.UIManager.Instance.UICamera().ScreenToWorldPoint(Input.mousePosition));
            if (index != -1)
            {
                if (_canDragDecorateIndex.Contains(index))
                {
                    var key = (index + 1).ToString();
                    if (PreviewArchive.DecorateDic.ContainsKey(key) && !string.IsNullOrEmpty(PreviewArchive.DecorateDic[key]))
                    {
                        var dressData = ProxyMathWorld.Instance.DressXmlData.GetDataById(LandDressType.Decorate, PreviewArchive.DecorateDic[key]);
                        string originDressId = null;
                        LandArchive sourceArchive = ProxyMathWorld.Instance.GetLandArchive(_cityId, _landId);
                        if (sourceArchive != null && sourceArchive.DecorateDic.ContainsKey(key))
                        {
                            originDressId = sourceArchive.DecorateDic[key];
                        }
                        PreviewDress(LandDressType.Decorate, null, key);
                        _lastDrag = (LandDressType.Decorate, dressData.Id, key);
                        _canDragDecorateIndex.Remove(index);
                        _onDressPanelDressDrag?.Invoke(dressData, originDressId);
                    }
                }
            }
        }

        public UIButton GetOkBtn()
        {
            return _okBtn;
        }

        public Vector3 GetHousePos()
        {
            // Moves up from the house image's position by half its height times lossyScale.x. For
            // example, a height of 200 at scale 0.5 gives an offset of 50.
            return _houseImg.transform.position + new Vector3(0, _houseImg.transform.lossyScale.x * _houseImg.rectTransform.sizeDelta.y / 2, 0);
        }

        /// <summary>
        /// Plays the finish animation and hides the buttons without reloading the view.
        /// </summary>
        public void OnGuideOk()
        {
            _finishAnimat.SetTrigger("Finish");
            OperateBtnActive(false);
        }
    }
}
