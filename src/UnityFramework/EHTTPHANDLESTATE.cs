namespace UnityFramework
{
    public enum EHTTPHANDLESTATE
    {
        LOADING,
        DONE,
        /// <summary>The transfer failed (no connection, an HTTP error or a file that could not be written).</summary>
        FAIL,
        /// <summary>Abort was called; the handle calls back no more.</summary>
        ABORT,
    }
}
