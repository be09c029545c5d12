// Stand-in for the game's server: the task board's requests.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace GameServer
{
    /// <summary>The task board's requests: tasks and their rewards, head decorations, level rewards and the profile edit.</summary>
    public static class TaskHandlers
    {
        const int WaitGetReward = 1, HavedGetReward = 2;
        /// <summary>The ItemRewardType of a head decoration.</summary>
        const int HeadDressReward = 1;

        /// <summary>The game's level table (Config/GameData.xml), the rewards' source.</summary>
        static readonly List<XElement> s_Levels = XDocument.Load(Path.Combine(Server.RepoRoot, "Assets", "Resources", "Config", "GameData.xml")).Root.Elements("UserLevel").ToList();

        public static void Register(Server server)
        {
            server.Add("get_task", request => Reply.Ok(new { task_list = request.User.Tasks, have_wait_get_level_reward = s_Levels.Any(l => Claimable(request.User, l)) }));

            // id -> the claimed id and the new coin total.
            server.Add("get_task_reward", request =>
            {
                UserTask task = request.User.Tasks.Find(t => t.Id == request.Get("id") && t.TaskState == WaitGetReward);
                if (task == null)
                    return Reply.Error(Reply.ParamError, "该任务没有可领取的奖励");
                Claim(request.User, task);
                return Reply.Ok(new { id = task.Id, coin_total = request.User.GameInfo.CoinTotal });
            });

            server.Add("get_all_task_reward", request =>
            {
                List<UserTask> waiting = request.User.Tasks.FindAll(t => t.TaskState == WaitGetReward);
                waiting.ForEach(t => Claim(request.User, t));
                return Reply.Ok(new { task_id_array = waiting.ConvertAll(t => t.Id), coin_total = request.User.GameInfo.CoinTotal });
            });

            server.Add("get_head_dress", request => Reply.Ok(new { have_dress_id_array = request.User.HeadDresses }));

            // head_dress_id: only an owned decoration can be worn.
            server.Add("update_head_dress", request =>
            {
                if (!request.User.HeadDresses.Contains(request.Get("head_dress_id")))
                    return Reply.Error(Reply.ParamError, "没有这个头像装扮");
                request.User.GameInfo.HeadDress = request.Get("head_dress_id");
                return Reply.Ok(null);
            });

            server.Add("get_level_reward_info", request => Reply.Ok(new { haved_get_level_array = request.User.LevelRewards }));

            // level: a reached level's reward, once: its coins, or a head decoration it gives.
            server.Add("get_level_reward", request =>
            {
                User user = request.User;
                XElement row = s_Levels.Find(l => (int)l.Attribute("Level") == request.GetInt("level"));
                if (row == null || !Claimable(user, row))
                    return Reply.Error(Reply.ParamError, "该等级奖励不能领取");
                user.LevelRewards.Add((int)row.Attribute("Level"));
                user.GameInfo.CoinTotal += (int)row.Attribute("CoinReward");
                if ((int)row.Attribute("ItemRewardType") == HeadDressReward && !user.HeadDresses.Contains((string)row.Attribute("ItemRewardId")))
                    user.HeadDresses.Add((string)row.Attribute("ItemRewardId"));
                return Reply.Ok(new { level = (int)row.Attribute("Level"), coin_total = user.GameInfo.CoinTotal });
            });

            // user_name, user_sex, user_icon_id.
            server.Add("update_user_info", request =>
            {
                request.User.UserName = request.Get("user_name");
                request.User.UserSex = request.GetInt("user_sex");
                request.User.UserIconId = request.Get("user_icon_id");
                return Reply.Ok(null);
            });
        }

        static void Claim(User user, UserTask task)
        {
            task.TaskState = HavedGetReward;
            user.GameInfo.CoinTotal += task.Coin;
        }

        /// <summary>A reached level that carries a reward not claimed yet.</summary>
        static bool Claimable(User user, XElement row)
        {
            int level = (int)row.Attribute("Level");
            return level <= user.GameInfo.UserLevel && !user.LevelRewards.Contains(level)
                && ((int)row.Attribute("CoinReward") > 0 || (int)row.Attribute("ItemRewardType") > 0);
        }
    }
}
