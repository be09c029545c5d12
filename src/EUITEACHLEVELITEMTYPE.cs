/// <summary>
/// What a cell of the lesson picker shows.
/// </summary>
public enum EUITEACHLEVELITEMTYPE
{
    Empty,
    ComingSoon,
    ModuleName,
    FreeLevel,
    /// <summary>The parent-video cell (家长必看视频).</summary>
    Suggest,
    /// <summary>A lesson.</summary>
    Normal,
}
