using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A cell of the exercise picker: the exercise's picture (or the coming-soon picture for the
/// trailing cell, whose info is null and which takes no taps); a tap reports the cell's data
/// index.
/// </summary>
public class ExerciseChooseScrollItem : YScrollerCellView
{
    [SerializeField]
    private Image _img;
    [SerializeField]
    private UIButton _btn;

    private Callback<int> _onClick;

    public void SetData(ExerciseInfo info, Sprite img, Callback<int> onClick)
    {
        // The button is hooked on the first SetData, so the scroller's hidden template never is.
        if (_onClick == null)
        {
            _btn.SetClickCallback(() => _onClick(DataIndex));
        }
        _onClick = onClick;
        _btn.Btn.enabled = info != null;
        _img.sprite = img;
    }
}
