// Stand-in for the game's server: the state it keeps.
using System.Collections.Generic;

namespace GameServer
{
    /// <summary>Everything the server keeps, loaded from seed.json (snake_case keys).</summary>
    public class ServerState
    {
        public int PauthValidDays = 30;
        public string HotVersion = "1";
        public List<User> Users = new List<User>();

        /// <summary>Null when no user has the id.</summary>
        public User FindUser(string id)
        {
            return Users.Find(u => u.Id == id);
        }
    }
}
