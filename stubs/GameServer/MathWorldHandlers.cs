// Stand-in for the game's server: the math world's requests.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Xml.Linq;

namespace GameServer
{
    /// <summary>
    /// The math world: unlocked cities, saved lands, dress counts (owned and not placed) and new
    /// tags. Dresses are bought with coins at the prices of the game's dress table (GameData.xml).
    /// A dress is "Type:Id". Every reply carries the user's math-world state (View).
    /// </summary>
    public static class MathWorldHandlers
    {
        public static void Register(Server server)
        {
            Dictionary<string, int> prices = XDocument.Load(Path.Combine(Server.RepoRoot, "Assets", "Resources", "Config", "GameData.xml")).Root
                .Elements("MathWorldDress").ToDictionary(e => e.Attribute("Type").Value + ":" + e.Attribute("Id").Value, e => int.Parse(e.Attribute("Coin").Value));

            // city_id -> lands: the city's saved lands.
            server.Add("math_city_archive", request => Reply.Ok(View(request.User, "lands", Lands(request.User, request.Get("city_id")).Values)));

            // city_id, dress ("Type:Id,...": what the city brings) -> unlocked once; each dress is given and marked new.
            server.Add("math_unlock_city", request =>
            {
                User user = request.User;
                if (!user.GameInfo.UnlockCityIds.Contains(request.Get("city_id")))
                {
                    user.GameInfo.UnlockCityIds.Add(request.Get("city_id"));
                    foreach (string dress in request.Get("dress").Split(',', StringSplitOptions.RemoveEmptyEntries))
                    {
                        Change(user, dress, 1);
                        string[] part = dress.Split(':');
                        if (!Tags(user, part[0]).Contains(part[1]))
                            Tags(user, part[0]).Add(part[1]);
                    }
                }
                return Reply.Ok(View(user));
            });

            server.Add("math_dress_asset", request => Reply.Ok(View(request.User)));

            // type, id -> its new tag is gone.
            server.Add("math_remove_new_tag", request =>
            {
                Tags(request.User, request.Get("type")).Remove(request.Get("id"));
                return Reply.Ok(View(request.User));
            });

            // type, id, count -> count more of the dress, paid with coins.
            server.Add("math_buy_dress", request =>
            {
                string dress = request.Get("type") + ":" + request.Get("id");
                int count = request.GetInt("count");
                if (!prices.TryGetValue(dress, out int price) || count <= 0)
                    return Reply.Error(Reply.ParamError, "没有这个装扮");
                if (price < 0)
                    return Reply.Error(Reply.ParamError, "要购买的物品是非卖品");
                if (request.User.GameInfo.CoinTotal < price * count)
                    return Reply.Error(Reply.ParamError, "金币不足");
                request.User.GameInfo.CoinTotal -= price * count;
                Change(request.User, dress, count);
                return Reply.Ok(View(request.User));
            });

            // city_id, land (the LandArchive's JSON) -> saved; what it places leaves the owned
            // counts and what it takes off comes back.
            server.Add("math_upload_land", request =>
            {
                Land land = JsonSerializer.Deserialize<Land>(request.Get("land"), Server.Json);
                Dictionary<string, Land> lands = Lands(request.User, request.Get("city_id"));
                Dictionary<string, int> change = new Dictionary<string, int>();
                foreach (string dress in land.Dresses())
                    change[dress] = change.GetValueOrDefault(dress) - 1;
                if (lands.TryGetValue(land.LandId, out Land old))
                    foreach (string dress in old.Dresses())
                        change[dress] = change.GetValueOrDefault(dress) + 1;
                if (change.Any(c => Count(request.User, c.Key) + c.Value < 0))
                    return Reply.Error(Reply.ParamError, "装扮数量不足");
                foreach (KeyValuePair<string, int> c in change)
                    Change(request.User, c.Key, c.Value);
                lands[land.LandId] = land;
                request.User.GameInfo.LastDressCityId = request.Get("city_id");
                return Reply.Ok(View(request.User, "land", land));
            });
        }

        private static Dictionary<string, object> View(User user, string key = null, object value = null)
        {
            Dictionary<string, object> view = new Dictionary<string, object>
            {
                { "coin_total", user.GameInfo.CoinTotal },
                { "unlock_city_ids", user.GameInfo.UnlockCityIds },
                { "last_dress_city_id", user.GameInfo.LastDressCityId },
                { "dresses", user.Dresses },
                { "new_tags", user.NewTags },
            };
            if (key != null)
                view[key] = value;
            return view;
        }

        private static int Count(User user, string dress)
        {
            string[] part = dress.Split(':');
            return user.Dresses.TryGetValue(part[0], out Dictionary<string, int> counts) ? counts.GetValueOrDefault(part[1]) : 0;
        }

        private static void Change(User user, string dress, int delta)
        {
            string[] part = dress.Split(':');
            int count = Count(user, dress) + delta;
            if (!user.Dresses.ContainsKey(part[0]))
                user.Dresses[part[0]] = new Dictionary<string, int>();
            user.Dresses[part[0]][part[1]] = count;
        }

        private static List<string> Tags(User user, string type)
        {
            if (!user.NewTags.TryGetValue(type, out List<string> tags))
                user.NewTags[type] = tags = new List<string>();
            return tags;
        }

        private static Dictionary<string, Land> Lands(User user, string cityId)
        {
            if (!user.Cities.TryGetValue(cityId, out Dictionary<string, Land> lands))
                user.Cities[cityId] = lands = new Dictionary<string, Land>();
            return lands;
        }
    }
}
