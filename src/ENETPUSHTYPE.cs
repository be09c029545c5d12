/// <summary>
/// Head dress replies, cast to ushort; each carries a NetResultData. All broadcast ids share one
/// ushort space.
/// </summary>
public enum ENETPUSHTYPE : ushort
{
    BUYHEADDRESS = 3501,
    UPDATEHEADDRESS = 3502,
}
