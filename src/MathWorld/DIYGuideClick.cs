/*
 * Forwards a pointer press on the guide target, together with the dress data given to Init, to a
 * callback, but only while clicks are enabled.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;

namespace MathWorld
{
    public class DIYGuideClick : MonoBehaviour, IPointerDownHandler
    {
        private Action<MathWorldDressData> _pointerDownCallback;
        private MathWorldDressData _dressData;
        private bool _isCanClick;

        public void Init(MathWorldDressData dressData, Action<MathWorldDressData> pointerDownCallback)
        {
            _dressData = dressData;
            _pointerDownCallback = pointerDownCallback;
            SetHandelAble(true);
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            if (_isCanClick)
            {
                if (_pointerDownCallback != null)
                {
                    _pointerDownCallback.Invoke(_dressData);
                }
            }
        }

        /// <summary>
        /// DIYGuide turns clicks off once it starts dragging the dress image itself; Init turns
        /// them back on.
        /// </summary>
        public void SetHandelAble(bool bo)
        {
            _isCanClick = bo;
        }
    }
}
