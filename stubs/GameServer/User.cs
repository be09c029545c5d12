// Stand-in for the game's server: an account.
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace GameServer
{
    /// <summary>An account: sign-in, profile, play-time settings, progress and uploaded archives.</summary>
    public class User
    {
        public string Id;
        public string Mobile;
        public string Password;
        public string UserName;
        public int UserSex;
        public string UserIconId;
        /// <summary>Minutes of play before the rest tip; -1 is no limit.</summary>
        public int RestTime = -1;
        /// <summary>Lessons a day; -1 is unlimited.</summary>
        public int RestPlayTimes = -1;
        /// <summary>Whether lessons may stream over mobile data without a warning.</summary>
        public bool OperationNetSwitch;
        public GameInfo GameInfo = new GameInfo();
        /// <summary>Archives by level id (lessons) and by exercise type: the fields as posted.</summary>
        public Dictionary<string, Dictionary<string, string>> TeachArchives = new Dictionary<string, Dictionary<string, string>>();
        public Dictionary<string, Dictionary<string, string>> ExerciseArchives = new Dictionary<string, Dictionary<string, string>>();
        /// <summary>The task board, as the client reads it (TaskMessage).</summary>
        public List<UserTask> Tasks = new List<UserTask>();
        /// <summary>Ids of the owned head decorations.</summary>
        public List<string> HeadDresses = new List<string>();
        /// <summary>The levels whose reward was claimed.</summary>
        public List<int> LevelRewards = new List<int>();
        /// <summary>Math world: saved lands by city and land id; dresses owned and not placed, and the new ones, by type and id.</summary>
        public Dictionary<string, Dictionary<string, Land>> Cities = new Dictionary<string, Dictionary<string, Land>>();
        public Dictionary<string, Dictionary<string, int>> Dresses = new Dictionary<string, Dictionary<string, int>>();
        public Dictionary<string, List<string>> NewTags = new Dictionary<string, List<string>>();

        /// <summary>Never seeded: only Server.SetPaid changes it.</summary>
        [JsonIgnore]
        public bool Paid;

        /// <summary>The user as the client reads it (UserAccountInfo).</summary>
        public object View()
        {
            return new
            {
                id = Id,
                user_name = UserName,
                user_sex = UserSex,
                user_icon_id = UserIconId,
                rest_time = RestTime,
                rest_play_times = RestPlayTimes,
                operation_net_switch = OperationNetSwitch,
                game_info = GameInfo,
            };
        }
    }
}
