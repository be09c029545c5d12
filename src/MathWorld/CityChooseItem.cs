using UnityEngine;
using UnityEngine.UI;

namespace MathWorld
{
    /// <summary>
    /// A city on the list's ring: its state's look (one object per state, the unlock level with
    /// the lock) and the unlock animation. Index is its ring slot, 0 being the front.
    /// </summary>
    public class CityChooseItem : MonoBehaviour
    {
        [SerializeField] private string _cityId;
        [SerializeField] private UIButton _btn;
        [SerializeField] private Text _unlockLevelTxt;
        [SerializeField] private GameObject _lock;
        [SerializeField] private GameObject _waitUnLock;
        [SerializeField] private GameObject _develop;
        [SerializeField] private Animator _unlockAnimator;

        public string CityId
        {
            get { return _cityId; }
        }

        public CityChooseState State { get; private set; }

        public int Index { get; set; }

        public void Init(int unlockLevel, Callback<CityChooseItem> onClick)
        {
            _unlockLevelTxt.text = unlockLevel + "级解锁";
            _btn.SetClickCallback(() => onClick(this));
        }

        /// <summary>Shows the state's look; a running unlock animation stops.</summary>
        public void ChangeState(CityChooseState state)
        {
            State = state;
            _unlockAnimator.gameObject.SetActive(false);
            _lock.SetActive(state == CityChooseState.Lock);
            _unlockLevelTxt.gameObject.SetActive(state == CityChooseState.Lock);
            _waitUnLock.SetActive(state == CityChooseState.WaitUnLock);
            _develop.SetActive(state == CityChooseState.Develop);
        }

        /// <summary>Puts the city between two ring points, t of the way from from to to.</summary>
        public void Move(Transform from, Transform to, float t)
        {
            transform.localPosition = from.localPosition + (to.localPosition - from.localPosition) * t;
            transform.localScale = from.localScale + (to.localScale - from.localScale) * t;
        }

        /// <summary>Starts the unlock animation and gives its length in seconds.</summary>
        public float PlayUnlockAnimat()
        {
            _unlockAnimator.gameObject.SetActive(true);
            return _unlockAnimator.GetCurrentAnimatorClipInfo(0)[0].clip.length;
        }
    }
}
