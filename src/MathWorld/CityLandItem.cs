/*
 * Draws one land of a city map from its LandArchive. Each image takes its dress sprite from
 * ProxyMathWorld, and an image with no id or no sprite is hidden. A tap passes the item itself up,
 * so the caller can read LandId.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace MathWorld
{
    /// <summary>
    /// A land on the city map, drawn from its archive: house, roof and the decoration slots
    /// ("1".. in slot order).
    /// </summary>
    public class CityLandItem : MonoBehaviour
    {
        [SerializeField] private string _landId;
        [SerializeField] private UIButton _btn;
        [SerializeField] private Image _houseImg;
        [SerializeField] private Image _roofImg;
        [SerializeField] private Image[] _decorateImg;

        public string LandId
        {
            get { return _landId; }
        }

        public void Init(Callback<CityLandItem> onClick)
        {
            _btn.SetClickCallback(() => onClick(this));
        }

        /// <summary>A null archive shows the land empty.</summary>
        public void UpdateView(LandArchive archive)
        {
            SetImage(_houseImg, LandDressType.House, archive != null ? archive.HouseId : null);
            SetImage(_roofImg, LandDressType.Roof, archive != null ? archive.RoofId : null);
            for (int i = 0; i < _decorateImg.Length; i++)
            {
                string id = null;
                if (archive != null)
                {
                    // Slot keys start at "1", so _decorateImg[0] shows DecorateDic["1"]. A missing
                    // key leaves id null, and that image is hidden.
                    archive.DecorateDic.TryGetValue((i + 1).ToString(), out id);
                }
                SetImage(_decorateImg[i], LandDressType.Decorate, id);
            }
        }

        public void ShakeHouse()
        {
            // Four yoyo loops of 0.2 s each grow the house to 1.1 and back twice, which takes 0.8
            // s in all.
            _houseImg.transform.DOScale(1.1f, 0.2f).SetLoops(4, LoopType.Yoyo);
        }

        private void SetImage(Image img, LandDressType type, string id)
        {
            img.sprite = string.IsNullOrEmpty(id) ? null : ProxyMathWorld.Instance.GetDressSprite(type, id);
            // The image is also hidden when the sprite lookup fails, for example before the dress
            // bundle is loaded, because GetDressSprite then gives null.
            img.gameObject.SetActive(img.sprite != null);
        }
    }
}
