namespace UnityFramework
{
    /// <summary>
    /// The device's network state.
    /// </summary>
    public enum ENETWORKTYPE
    {
        NONE,
        MOBILE,
        WIFI,
    }
}
