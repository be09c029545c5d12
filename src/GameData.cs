/// <summary>
/// The game that plays a content item; items without one are still being made.
/// </summary>
public class GameData
{
    public string Id;
}
