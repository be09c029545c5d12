namespace UnityFramework
{
    /// <summary>
    /// System broadcast ids, cast to ushort. All broadcast ids share one ushort space.
    /// </summary>
    public enum ESYSTEMTYPE : ushort
    {
        /// <summary>
        /// Payload (ENETWORKTYPE last, ENETWORKTYPE current).
        /// </summary>
        NETWORKSTATE = 1101,
    }
}
