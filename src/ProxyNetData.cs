/*
 * Each upload builds a string form, with numbers written by ToString and the bool as "1" or "0",
 * and posts it through NetworkManager.SendCmd. The caller's onDone gets the HttpHandle unread, so
 * parsing the reply and any coin total is left to it. The auth value comes in as a parameter
 * rather than from ProxyPlayer.
 */
using System.Collections.Generic;
using Common.Const;
using UnityFramework;

/// <summary>
/// Uploads of play results. Each calls back with the HttpHandle; its reply (read with
/// CmdRequestData.GetResultData) carries the new coin_total.
/// </summary>
public class ProxyNetData
{
    private static ProxyNetData _instance;

    /// <summary>
    /// Created on first access and then reused.
    /// </summary>
    public static ProxyNetData Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new ProxyNetData();
            }
            return _instance;
        }
    }

    public void UploadSingleTeachArchive(string pAuth, string moduleId, string lessonId, int indexInLesson, string levelId, int topicCount, string updateTime, int levelType, Callback<HttpHandle> onDone)
    {
        Dictionary<string, string> form = new Dictionary<string, string>();
        form["pauth"] = pAuth;
        form["module_id"] = moduleId;
        form["lesson_id"] = lessonId;
        form["index_in_lesson"] = indexInLesson.ToString();
        form["level_id"] = levelId;
        form["topic_count"] = topicCount.ToString();
        form["update_time"] = updateTime;
        // The level type arrives already as an int, so the server gets its number, not a name.
        form["type"] = levelType.ToString();
        NetworkManager.Instance.SendCmd(NetCmd.UploadTeachArchive, form, onDone);
    }

    public void UploadSingleExerciseArchive(string pAuth, string excType, int fullCountGrade, bool isRandom, int circulationCount, string timestamp, Callback<HttpHandle> onDone)
    {
        Dictionary<string, string> form = new Dictionary<string, string>();
        form["pauth"] = pAuth;
        form["exc_type"] = excType;
        form["full_count_grade"] = fullCountGrade.ToString();
        // The server takes the flag as 1 or 0, not as "True" or "False".
        form["is_random"] = isRandom ? "1" : "0";
        form["circulation_count"] = circulationCount.ToString();
        form["timestamp"] = timestamp;
        NetworkManager.Instance.SendCmd(NetCmd.UploadExerciseArchive, form, onDone);
    }
}
