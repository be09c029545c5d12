namespace UnityFramework
{
    /// <summary>
    /// Where an AssetItem's load stands.
    /// </summary>
    public enum EASSETSTAGE
    {
        NONE,
        LOADING,
        LOADED,
        LOAD_FAILED,
    }
}
