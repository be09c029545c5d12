using UnityEngine;

/// <summary>
/// Base of a YScroller cell. The scroller sets DataIndex to the data index the cell shows before
/// it calls the show callback; the cell has no messages of its own.
/// </summary>
public class YScrollerCellView : MonoBehaviour
{
    public int DataIndex { get; internal set; }
}
