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
        public const string GetTask = "get_task";
        public const string GetTaskReward = "get_task_reward";
        public const string GetAllTaskReward = "get_all_task_reward";
        public const string GetHeadDress = "get_head_dress";
        public const string UpdateHeadDress = "update_head_dress";
        public const string GetLevelRewardInfo = "get_level_reward_info";
        public const string GetLevelReward = "get_level_reward";
        public const string UpdateUserInfo = "update_user_info";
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
