/*
 * Runs a looping tutorial in which a hand sprite presses at a start point and slides to an end
 * point, with a click target placed at the start. BeginGuide positions and arms DIYGuideClick,
 * stores the callbacks and starts IMove. Each IMove pass animates one press-move-release and then
 * counts it. If the player has not pressed the target, the second pass makes the dress sprite
 * appear and disables the click, and the third pass ends the loop by calling the auto-drag
 * callback with the end position. Once the player has pressed, the loop repeats until
 * StopHandMove.
 */
using DG.Tweening;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace MathWorld
{
    public class DIYGuide : MonoBehaviour
    {
        [SerializeField]
        private Sprite[] _handSprite;
        [SerializeField]
        private Image _handImg;
        [SerializeField]
        private DIYGuideClick _guideClick;
        [SerializeField]
        private Image _dressImg;

        private Coroutine _corGuide;
        private Callback<Vector2> _autoDragEndCallback;
        private Callback<MathWorldDressData> _pointerDownCallback;
        private int _guideTimer;
        /// <summary>
        /// After this many passes without a press, the dress image starts following the hand.
        /// </summary>
        private const int _guideTimerMaxTimer = 2;
        private bool _isHavedDrag;
        private MathWorldDressData _dressData;

        private void Start()
        {
            _dressImg.gameObject.SetActive(false);
            _handImg.gameObject.SetActive(false);
        }

        public void BeginGuide(MathWorldDressData dressData, Callback<MathWorldDressData> pointerDownCallback, Vector2 sizeDelta, Vector3 beginPos, Vector3 endPos, Callback<Vector2> autoEndDragCallback)
        {
            _dressData = dressData;
            _guideClick.transform.position = beginPos;
            _guideClick.transform.GetComponent<RectTransform>().sizeDelta = sizeDelta;
            _guideClick.Init(dressData, PointerDownCallback);
            _guideClick.gameObject.SetActive(true);
            _pointerDownCallback = pointerDownCallback;
            _autoDragEndCallback = autoEndDragCallback;
            _guideTimer = 0;
            _isHavedDrag = false;
            _handImg.gameObject.SetActive(true);
            gameObject.SetActive(true);
            _corGuide = StartCoroutine(IMove(beginPos, endPos));
        }

        private void PointerDownCallback(MathWorldDressData dressData)
        {
            _isHavedDrag = true;
            if (_pointerDownCallback != null)
            {
                _pointerDownCallback.Invoke(dressData);
            }
        }

        /// <summary>
        /// Multiplies the current scale, so repeated calls compound: 0.5 applied twice gives 0.25.
        /// </summary>
        public void AdaptiveDressImgScale(float scale)
        {
            _dressImg.transform.localScale *= scale;
        }

        /// <summary>
        /// Used as the tween duration in seconds and as the wait that matches it.
        /// </summary>
        private float _moveSpeed = 1f;
        private IEnumerator IMove(Vector3 beginPos, Vector3 endPos)
        {
            _handImg.transform.position = beginPos;
            yield return new WaitForSeconds(0.5f);
            // _handSprite[1] is shown while pressing and _handSprite[0] after release, so the
            // array needs both entries.
            _handImg.sprite = _handSprite[1];
            yield return new WaitForSeconds(0.5f);
            _handImg.transform.DOMove(endPos, _moveSpeed).SetEase(Ease.Linear);
            // The dress image moves with the hand only once it has been shown, from the third pass
            // on.
            if (_dressImg.gameObject.activeSelf)
            {
                _dressImg.transform.DOMove(endPos, _moveSpeed).SetEase(Ease.Linear);
            }
            yield return new WaitForSeconds(_moveSpeed);
            yield return new WaitForSeconds(0.2f);
            _handImg.sprite = _handSprite[0];
            yield return new WaitForSeconds(0.5f);
            _guideTimer++;
            if (_isHavedDrag)
            {
                // After a player press the counter no longer ends the loop.
                _corGuide = StartCoroutine(IMove(beginPos, endPos));
            }
            else if(_guideTimer == _guideTimerMaxTimer)
            {
                var dressSp = ProxyMathWorld.Instance.GetDressSprite(_dressData.Type, _dressData.Id);
                _dressImg.sprite = dressSp;
                _dressImg.SetNativeSize();
                _dressImg.transform.position = beginPos;
                _dressImg.gameObject.SetActive(true);
                _guideClick.SetHandelAble(false);
                _corGuide = StartCoroutine(IMove(beginPos, endPos));
            }
            else if(_guideTimer == 3)
            {
                // Third pass with no press: the guide stops restarting and reports the end
                // position.
                if (_autoDragEndCallback != null)
                {
                    _autoDragEndCallback.Invoke(endPos);
                }
            }
            else
            {
                _corGuide = StartCoroutine(IMove(beginPos, endPos));
            }
        }

        /// <summary>
        /// Stops the current pass and hides the click target and dress image. It does nothing if no
        /// coroutine handle is stored.
        /// </summary>
        public void StopHandMove()
        {
            if (_corGuide != null)
            {
                StopCoroutine(_corGuide);
                _guideClick.gameObject.SetActive(false);
                _dressImg.gameObject.SetActive(false);
                _corGuide = null;
            }
        }
    }
}
