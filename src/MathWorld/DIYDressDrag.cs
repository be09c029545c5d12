/*
 * Begin sets the sprite and shows the object, then a coroutine converts the pointer position to a
 * UI world point each frame. When the drag ends, the coroutine hides the object and reports the
 * final position.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityFramework;

namespace MathWorld
{
    /// <summary>
    /// The dress under the finger: Begin follows the pointer already down, giving onDrag each
    /// frame and onDragUp once when it is lifted, in UI world positions.
    /// </summary>
    public class DIYDressDrag : MonoBehaviour
    {
        [SerializeField] private Image _dressImg;
        private Action<MathWorldDressData, Vector2> _onDrag;
        private Action<MathWorldDressData, Vector2, bool> _onDragUp;

        public void Init(Action<MathWorldDressData, Vector2> onDrag, Action<MathWorldDressData, Vector2, bool> onDragUp)
        {
            _onDrag = onDrag;
            _onDragUp = onDragUp;
            gameObject.SetActive(false);
        }

        public void Begin(MathWorldDressData dressData, bool isFromDressPanel)
        {
            _dressImg.sprite = ProxyMathWorld.Instance.GetDressSprite(dressData.Type, dressData.Id);
            gameObject.SetActive(true);
            StartCoroutine(IFollow(dressData, isFromDressPanel));
        }

        private IEnumerator IFollow(MathWorldDressData dressData, bool isFromDressPanel)
        {
            Vector2 pos;
            do
            {
                // The first touch is read; with no touch, the mouse position is used.
                Vector3 pointer = Input.touchCount > 0 ? (Vector3)Input.GetTouch(0).position : Input.mousePosition;
                pos = UIManager.Instance.UICamera().ScreenToWorldPoint(pointer);
                transform.position = pos;
                _onDrag(dressData, pos);
                yield return null;
            }
            while (Input.touchCount > 0);
            gameObject.SetActive(false);
            // This reports the position from the last frame, not a fresh read; isFromDressPanel is
            // passed through unchanged from Begin.
            _onDragUp(dressData, pos, isFromDressPanel);
        }
    }
}
