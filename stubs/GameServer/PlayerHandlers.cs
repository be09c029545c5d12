// Stand-in for the game's server: the player's requests.
using System;
using System.Collections.Generic;

namespace GameServer
{
    /// <summary>Sign-in, pay status, the trial notice flag and the archive uploads.</summary>
    public static class PlayerHandlers
    {
        /// <summary>Coins for the first upload of a lesson level (a replay earns none); it also earns an experience point a topic.</summary>
        public const int TeachFirstPassCoins = 5;

        public static void Register(Server server)
        {
            // mobile, password, device_id -> pauth and the user.
            server.Add("login", request =>
            {
                User user = server.State.Users.Find(u => u.Mobile == request.Get("mobile") && u.Password == request.Get("password"));
                if (user == null)
                    return Reply.Error(Reply.LoginFailed, "账号或密码错误");
                string pauth = server.Codec.Encrypt(user.Id + "|" + request.Get("device_id") + "|mobile|0|" + DateTimeOffset.UtcNow.ToUnixTimeSeconds() + "|-");
                return Reply.Ok(new { pauth, user = user.View() });
            }, false);

            // buy_state is the client's ELESSONBUYSTATE: 1 No, 2 Yes.
            server.Add("pay_status", request => Reply.Ok(new { buy_state = request.User.Paid ? 2 : 1, show_expire_win = false }));

            server.Add("experience_opened", request =>
            {
                request.User.GameInfo.ExperienceOpened = true;
                return Reply.Ok(null);
            });

            // module_id, lesson_id, index_in_lesson, level_id, topic_count, update_time, type.
            server.Add("upload_teach_archive", request =>
            {
                string levelId = request.Get("level_id");
                if (levelId == "")
                    return Reply.Error(Reply.ParamError, "缺少 level_id");
                if (!request.User.TeachArchives.ContainsKey(levelId))
                {
                    request.User.GameInfo.CoinTotal += TeachFirstPassCoins;
                    request.User.GameInfo.Exp += Math.Max(0, request.GetInt("topic_count"));
                }
                request.User.TeachArchives[levelId] = Fields(request);
                return Reply.Ok(new { coin_total = request.User.GameInfo.CoinTotal, exp = request.User.GameInfo.Exp });
            });

            // exc_type, full_count_grade, is_random, circulation_count, timestamp; earns full_count_grade coins.
            server.Add("upload_exercise_archive", request =>
            {
                string excType = request.Get("exc_type");
                if (excType == "")
                    return Reply.Error(Reply.ParamError, "缺少 exc_type");
                request.User.GameInfo.CoinTotal += Math.Max(0, request.GetInt("full_count_grade"));
                request.User.ExerciseArchives[excType] = Fields(request);
                return Reply.Ok(new { coin_total = request.User.GameInfo.CoinTotal });
            });
        }

        private static Dictionary<string, string> Fields(Request request)
        {
            Dictionary<string, string> fields = new Dictionary<string, string>(request.Form);
            fields.Remove("pauth");
            return fields;
        }
    }
}
