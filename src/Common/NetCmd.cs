namespace Common.Const
{
    /// <summary>
    /// Command names of the server protocol: a command is an HTTP POST of a form to
    /// ServerUrl + name (NetworkManager.SendCmd). HotFile is a GET of ServerUrl + HotFile + file name.
    /// </summary>
    public static class NetCmd
    {
        public const string Login = "login";
        public const string PayStatus = "pay_status";
        public const string ExperienceOpened = "experience_opened";
        public const string UploadTeachArchive = "upload_teach_archive";
        public const string UploadExerciseArchive = "upload_exercise_archive";
        public const string HotManifest = "hot_manifest";
        public const string HotFile = "hot/";
    }
}
