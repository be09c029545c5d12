// Stand-in for the game's server: a user's game progress.
using System.Collections.Generic;

namespace GameServer
{
    /// <summary>A user's game progress (the client's UserGameInfo).</summary>
    public class GameInfo
    {
        public int CoinTotal;
        public int UserLevel = 1;
        /// <summary>Experience within the current level.</summary>
        public int Exp;
        public string HeadDress = "";
        public string LastDressCityId = "";
        /// <summary>The math-world cities unlocked (the unlock request).</summary>
        public List<string> UnlockCityIds = new List<string>();
        /// <summary>End of the trial course, Unix seconds; 0 is none.</summary>
        public long ExperienceDueDate;
        public bool ExperienceOpened;
    }
}
