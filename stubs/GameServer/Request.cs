// Stand-in for the game's server: a posted command.
using System.Collections.Generic;

namespace GameServer
{
    /// <summary>One posted command: its form fields and, once the pauth is checked, its user.</summary>
    public class Request
    {
        public Dictionary<string, string> Form { get; }
        public User User { get; set; }

        public Request(Dictionary<string, string> form)
        {
            Form = form;
        }

        /// <summary>A missing field gives "".</summary>
        public string Get(string key)
        {
            return Form.TryGetValue(key, out string value) && value != null ? value : "";
        }

        /// <summary>A missing or non-numeric field gives 0.</summary>
        public int GetInt(string key)
        {
            int.TryParse(Get(key), out int value);
            return value;
        }
    }
}
