using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One owned decoration in the head dress list; a click reports its data index.
/// </summary>
public class MyHeadDressItem : YScrollerCellView
{
    [SerializeField]
    private Image _iconImg;
    [SerializeField]
    private GameObject _selectedObj;
    [SerializeField]
    private UIButton _btn;

    private Callback<int> _onClick;

    private void Awake()
    {
        _btn.SetClickCallback(() => _onClick(DataIndex));
    }

    public void SetData(Sprite icon, bool isSelected, Callback<int> onClick)
    {
        _iconImg.sprite = icon;
        _selectedObj.SetActive(isSelected);
        _onClick = onClick;
    }
}
