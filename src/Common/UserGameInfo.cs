/*
 * Reads a user's game progress from the server's "game_info" hashtable through HashtableUtility
 * and writes it back with ToHash under the same keys. The constructor takes each field from its
 * own key and gives it a default when that key is absent. ToHash builds a fresh table on every
 * call.
 */
using System.Collections;
using System.Collections.Generic;
using UnityFramework;

namespace Common.Data
{
    /// <summary>A user's game progress, the "game_info" object of the server's user.</summary>
    public class UserGameInfo
    {
        public int CoinTotal { get; set; }
        public int UserLevel { get; set; }
        /// <summary>Experience within the current level.</summary>
        public int EXP { get; set; }
        public string HeadDress { get; set; }
        public string LastDressCityId { get; set; }
        /// <summary>End of the trial course, Unix seconds (TimeUtility's stamp); 0 is none.</summary>
        public long ExperienceDueDate { get; set; }
        /// <summary>The trial notice has been opened (ProxyPlayer.SetOpenedExperienceActivete).</summary>
        public bool ExperienceOpened { get; set; }
        /// <summary>The math-world cities the server has unlocked.</summary>
        public List<string> UnlockCityIds { get; set; }

        public UserGameInfo(Hashtable ht)
        {
            CoinTotal = HashtableUtility.GetSafeIntValue(ht, "coin_total");
            // A missing "user_level" key, or a null table, starts the user at level 1 rather than
            // at whatever GetSafeIntValue would give.
            UserLevel = ht != null && ht.ContainsKey("user_level") ? HashtableUtility.GetSafeIntValue(ht, "user_level") : 1;
            EXP = HashtableUtility.GetSafeIntValue(ht, "exp");
            HeadDress = HashtableUtility.GetSafeStringValue(ht, "head_dress");
            LastDressCityId = HashtableUtility.GetSafeStringValue(ht, "last_dress_city_id");
            long dueDate;
            // The due date is read as text and parsed. When the text is not a number, TryParse
            // leaves dueDate at 0, which means there is no trial.
            long.TryParse(HashtableUtility.GetSafeStringValue(ht, "experience_due_date"), out dueDate);
            ExperienceDueDate = dueDate;
            // Only a boxed boolean true counts. A string "true" or the number 1 read here gives
            // false.
            ExperienceOpened = ht != null && true.Equals(ht["experience_opened"]);
            // When the array is absent, the list starts empty instead of null. The list is a new
            // List, separate from the array it is built from.
            UnlockCityIds = new List<string>(HashtableUtility.GetArrayValueByArrayList<string>(ht, "unlock_city_ids") ?? new string[0]);
        }

        public Hashtable ToHash()
        {
            Hashtable ht = new Hashtable();
            ht["coin_total"] = CoinTotal;
            ht["user_level"] = UserLevel;
            ht["exp"] = EXP;
            ht["head_dress"] = HeadDress;
            ht["last_dress_city_id"] = LastDressCityId;
            ht["experience_due_date"] = ExperienceDueDate;
            ht["experience_opened"] = ExperienceOpened;
            ht["unlock_city_ids"] = UnlockCityIds;
            return ht;
        }
    }
}
