namespace UnityFramework
{
    /// <summary>What an HttpHandle does with its URL.</summary>
    public enum EHTTPACTIONHANDLETYPE
    {
        /// <summary>Posts the handle's Form; the reply text goes to Result.</summary>
        POST,
        /// <summary>Gets the URL's body into the file Path/FileName.</summary>
        LOADFILE,
    }
}
