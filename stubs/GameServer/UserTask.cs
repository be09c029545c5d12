// Stand-in for the game's server: a task of a user's board.
namespace GameServer
{
    /// <summary>One task of a user's board. TaskType and TaskState are the client's enum values.</summary>
    public class UserTask
    {
        public string Id;
        public string Name;
        public int TaskType;
        /// <summary>0 unfinished, 1 waiting for its reward, 2 reward claimed.</summary>
        public int TaskState;
        public int Coin;
    }
}
