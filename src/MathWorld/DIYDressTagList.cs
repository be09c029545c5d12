using UnityEngine;

namespace MathWorld
{
    /// <summary>
    /// A DIY tab: its button, the dress list it shows and that list's dress type.
    /// </summary>
    public class DIYDressTagList : MonoBehaviour
    {
        public UIButton Btn;
        public DIYDressList DressList;
        public LandDressType DressType;
        public string GuideKey;
        [SerializeField] private GameObject _selected;

        /// <summary>The selected tab is marked and shows its list.</summary>
        public void SelectState(bool selected)
        {
            _selected.SetActive(selected);
            DressList.gameObject.SetActive(selected);
        }
    }
}
