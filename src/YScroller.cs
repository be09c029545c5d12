using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Recycling vertical list. This object's RectTransform is the visible area (like a ScrollRect's
/// viewport); _content, a direct child, is sized to hold every cell and moved up to scroll. Cells
/// flow in rows left to right within the visible width; only the cells of visible rows exist, and
/// they are reused as the content scrolls.
/// </summary>
public class YScroller : MonoBehaviour, IDragHandler
{
    [SerializeField] private YScrollerCellView _cellTemplate;
    [SerializeField] private RectTransform _content;
    [SerializeField] private Vector2 _spacing;

    private Callback<YScrollerCellView, int> _onCellViewShow;
    // Each cell's rect from the content's top-left corner, y going down.
    private Rect[] _cellRects = new Rect[0];
    private float _contentHeight;
    // How far the content is moved up from the top.
    private float _scroll;
    private float _tweenFrom, _tweenTo, _tweenDuration, _tweenLeft;
    private readonly SortedDictionary<int, YScrollerCellView> _shown = new SortedDictionary<int, YScrollerCellView>();
    private readonly List<YScrollerCellView> _free = new List<YScrollerCellView>();

    private RectTransform Viewport => (RectTransform)transform;

    public void SetOnCellViewShowCallback(Callback<YScrollerCellView, int> onShow)
    {
        _onCellViewShow = onShow;
    }

    /// <summary>
    /// Lays out count cells, each of the template's size when cellSizes is null, keeps the scroll
    /// position if it still fits, and calls the show callback for every visible cell.
    /// </summary>
    public void SetData(int count, Vector2[] cellSizes = null)
    {
        // A template placed in the tree is only a pattern, so it is hidden.
        if (_cellTemplate.transform.parent != null && _cellTemplate.gameObject.activeSelf)
        {
            _cellTemplate.gameObject.SetActive(false);
        }
        float width = Viewport.sizeDelta.x;
        Vector2 templateSize = ((RectTransform)_cellTemplate.transform).sizeDelta;
        _cellRects = new Rect[count];
        float x = 0, y = 0, rowHeight = 0;
        for (int i = 0; i < count; i++)
        {
            Vector2 size = cellSizes != null ? cellSizes[i] : templateSize;
            if (x > 0 && x + size.x > width + 0.01f)
            {
                y += rowHeight + _spacing.y;
                x = 0;
                rowHeight = 0;
            }
            _cellRects[i] = new Rect(x, y, size.x, size.y);
            x += size.x + _spacing.x;
            rowHeight = Math.Max(rowHeight, size.y);
        }
        _contentHeight = y + rowHeight;
        _content.sizeDelta = new Vector2(width, _contentHeight);
        _tweenLeft = 0;
        SetScroll(_scroll, true);
    }

    public void Refresh()
    {
        SetScroll(_scroll, true);
    }

    public void Release()
    {
        foreach (YScrollerCellView cell in _shown.Values)
        {
            Destroy(cell.gameObject);
        }
        foreach (YScrollerCellView cell in _free)
        {
            Destroy(cell.gameObject);
        }
        _shown.Clear();
        _free.Clear();
        _cellRects = new Rect[0];
        _contentHeight = _scroll = _tweenLeft = 0;
    }

    /// <summary>
    /// The world position the cell of that data index has at the current scroll, shown or not.
    /// </summary>
    public Vector3 GetItemPos(int dataIndex)
    {
        Vector3 local = CellLocalPos(dataIndex), scale = _content.lossyScale, p = _content.position;
        return new Vector3(p.x + local.x * scale.x, p.y + local.y * scale.y, p.z);
    }

    /// <summary>
    /// Scrolls so that the cell's row is offset below the top (as far as the content allows),
    /// at once or linearly over duration seconds of game time.
    /// </summary>
    public void JumpToPos(int dataIndex, float duration = 0f, float offset = 0f)
    {
        float target = _cellRects.Length == 0 ? 0 : _cellRects[Mathf.Clamp(dataIndex, 0, _cellRects.Length - 1)].y - offset;
        _tweenLeft = 0;
        if (duration <= 0)
        {
            SetScroll(target, false);
            return;
        }
        _tweenFrom = _scroll;
        _tweenTo = ClampScroll(target);
        _tweenDuration = _tweenLeft = duration;
    }

    /// <summary>The shown cell with the lowest data index, null when there is none.</summary>
    public YScrollerCellView TopCell()
    {
        foreach (YScrollerCellView cell in _shown.Values)
        {
            return cell;
        }
        return null;
    }

    public void OnDrag(PointerEventData eventData)
    {
        ScrollRect scrollRect = GetComponent<ScrollRect>();
        if (scrollRect != null && !scrollRect.vertical)
        {
            return;
        }
        _tweenLeft = 0;
        SetScroll(_scroll + eventData.delta.y / Viewport.lossyScale.y, false);
    }

    // Also follows a change of the visible area's size.
    private void Update()
    {
        if (_tweenLeft > 0)
        {
            _tweenLeft -= Time.deltaTime;
            // Stops on the frame that reaches the duration, despite float rounding.
            if (_tweenLeft < 0.0001f)
            {
                _tweenLeft = 0;
            }
            _scroll = _tweenTo + (_tweenFrom - _tweenTo) * _tweenLeft / _tweenDuration;
        }
        SetScroll(_scroll, false);
    }

    private float ClampScroll(float scroll)
    {
        return Math.Max(0, Math.Min(scroll, _contentHeight - Viewport.sizeDelta.y));
    }

    /// <summary>
    /// Moves the content, hides the cells that left the visible area and shows the ones that
    /// entered it; with showAll every visible cell gets the show callback again.
    /// </summary>
    private void SetScroll(float scroll, bool showAll)
    {
        _scroll = ClampScroll(scroll);
        RectTransform viewport = Viewport;
        Vector2 size = viewport.sizeDelta, pivot = viewport.pivot, contentPivot = _content.pivot;
        // The content's top-left corner sits at the visible area's top-left corner, moved up by the scroll.
        _content.localPosition = new Vector3((contentPivot.x - pivot.x) * size.x, (1 - pivot.y) * size.y - (1 - contentPivot.y) * _contentHeight + _scroll, _content.localPosition.z);
        float bottom = _scroll + size.y;
        foreach (int index in new List<int>(_shown.Keys))
        {
            if (index >= _cellRects.Length || !IsVisible(index, bottom))
            {
                _shown[index].gameObject.SetActive(false);
                _free.Add(_shown[index]);
                _shown.Remove(index);
            }
        }
        for (int i = 0; i < _cellRects.Length; i++)
        {
            if (!IsVisible(i, bottom))
            {
                continue;
            }
            bool isNew = !_shown.TryGetValue(i, out YScrollerCellView cell);
            if (isNew)
            {
                cell = TakeCell();
                _shown[i] = cell;
                cell.DataIndex = i;
                RectTransform rect = (RectTransform)cell.transform;
                rect.sizeDelta = new Vector2(_cellRects[i].width, _cellRects[i].height);
                rect.localPosition = CellLocalPos(i);
            }
            if (isNew || showAll)
            {
                _onCellViewShow?.Invoke(cell, i);
            }
        }
    }

    private bool IsVisible(int index, float bottom)
    {
        Rect r = _cellRects[index];
        return r.y < bottom && r.y + r.height > _scroll;
    }

    private YScrollerCellView TakeCell()
    {
        YScrollerCellView cell;
        if (_free.Count > 0)
        {
            cell = _free[_free.Count - 1];
            _free.RemoveAt(_free.Count - 1);
        }
        else
        {
            cell = Instantiate(_cellTemplate, _content);
        }
        cell.gameObject.SetActive(true);
        return cell;
    }

    /// <summary>The cell's position in the content, for the pivot the template has.</summary>
    private Vector3 CellLocalPos(int index)
    {
        Rect r = _cellRects[index];
        Vector2 cellPivot = ((RectTransform)_cellTemplate.transform).pivot, contentPivot = _content.pivot;
        float left = -contentPivot.x * _content.sizeDelta.x, top = (1 - contentPivot.y) * _contentHeight;
        return new Vector3(left + r.x + cellPivot.x * r.width, top - r.y - (1 - cellPivot.y) * r.height, 0);
    }
}
