namespace UnityFramework
{
    /// <summary>
    /// Look of the TipWindow screen, passed as its "tipWindowType" extra.
    /// </summary>
    public enum TipWindowType
    {
        Normal,
    }
}
