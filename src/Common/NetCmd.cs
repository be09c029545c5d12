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
        public const string MathCityArchive = "math_city_archive";
        public const string MathUnlockCity = "math_unlock_city";
        public const string MathDressAsset = "math_dress_asset";
        public const string MathBuyDress = "math_buy_dress";
        public const string MathUploadLand = "math_upload_land";
        public const string MathRemoveNewTag = "math_remove_new_tag";
        public const string HotManifest = "hot_manifest";
        public const string HotFile = "hot/";
    }
}
