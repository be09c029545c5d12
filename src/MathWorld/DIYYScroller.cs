namespace MathWorld
{
    /// <summary>
    /// The scroller of a DIY dress list; its cells are DIYDressItem.
    /// </summary>
    public class DIYYScroller : YScroller
    {
    }
}
