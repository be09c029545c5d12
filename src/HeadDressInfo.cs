using System.Collections.Generic;

/// <summary>
/// The head decorations the player owns. The list is only ever changed in place.
/// </summary>
public class HeadDressInfo
{
    public List<string> HaveDressIdList { get; } = new List<string>();
}
