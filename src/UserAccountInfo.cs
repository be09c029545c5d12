using System.Collections;
using Common.Data;
using UnityFramework;

/// <summary>
/// The signed-in user, or the guest (no PAuth): profile, progress and play-time settings. The
/// same hash, with the server's keys, is read from the login reply and saved locally.
/// </summary>
public class UserAccountInfo
{
    public string Id { get; set; }
    /// <summary>The encoded token sent with every request of a signed-in user; empty for a guest.</summary>
    public string PAuth { get; set; }
    public string UserName { get; set; }
    /// <summary>2 is female, anything else male.</summary>
    public int UserSex { get; set; }
    public string UserIconId { get; set; }
    public UserGameInfo GameInfo { get; set; }
    /// <summary>Minutes of play before the rest tip; -1 is no limit.</summary>
    public int RestTime { get; set; }
    /// <summary>Lessons a day; -1 is unlimited.</summary>
    public int RestPlayTimes { get; set; }
    /// <summary>Whether lessons may stream over mobile data without a warning.</summary>
    public bool OperationNetSwitch { get; set; }
    /// <summary>Lessons played on LearnPlayDate (yyyy-MM-dd); kept on this device only.</summary>
    public int TodayLearnPlayTimes { get; set; }
    public string LearnPlayDate { get; set; }

    /// <summary>A null hash gives the guest.</summary>
    public UserAccountInfo(Hashtable ht)
    {
        Id = HashtableUtility.GetSafeStringValue(ht, "id");
        PAuth = HashtableUtility.GetSafeStringValue(ht, "pauth");
        UserName = HashtableUtility.GetSafeStringValue(ht, "user_name");
        UserSex = HashtableUtility.GetSafeIntValue(ht, "user_sex");
        UserIconId = HashtableUtility.GetSafeStringValue(ht, "user_icon_id");
        GameInfo = new UserGameInfo(ht == null ? null : ht["game_info"] as Hashtable);
        RestTime = ht != null && ht.ContainsKey("rest_time") ? HashtableUtility.GetSafeIntValue(ht, "rest_time") : -1;
        RestPlayTimes = ht != null && ht.ContainsKey("rest_play_times") ? HashtableUtility.GetSafeIntValue(ht, "rest_play_times") : -1;
        OperationNetSwitch = ht != null && true.Equals(ht["operation_net_switch"]);
        TodayLearnPlayTimes = HashtableUtility.GetSafeIntValue(ht, "today_learn_play_times");
        LearnPlayDate = HashtableUtility.GetSafeStringValue(ht, "learn_play_date");
    }

    public Hashtable ToHash()
    {
        Hashtable ht = new Hashtable();
        ht["id"] = Id;
        ht["pauth"] = PAuth;
        ht["user_name"] = UserName;
        ht["user_sex"] = UserSex;
        ht["user_icon_id"] = UserIconId;
        ht["game_info"] = GameInfo.ToHash();
        ht["rest_time"] = RestTime;
        ht["rest_play_times"] = RestPlayTimes;
        ht["operation_net_switch"] = OperationNetSwitch;
        ht["today_learn_play_times"] = TodayLearnPlayTimes;
        ht["learn_play_date"] = LearnPlayDate;
        return ht;
    }
}
