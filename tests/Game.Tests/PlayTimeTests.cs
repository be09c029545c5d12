using System;
using System.IO;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;
using UnityFramework;
using UnityStandIn;
using Xunit;

namespace Game.Tests
{
    /// <summary>The rest reminder and the teenager lock. Play sets the local clock to about noon unless a test asks for another hour.</summary>
    public class PlayTimeTests
    {
        const string Lock = "UIRoot/UITeenagerLock";
        static bool Open(string ui) => Engine.Find("UIRoot/" + ui) != null;
        static string Text(string path) => Engine.Find(path).GetComponent<Text>().text;

        /// <summary>Starts the game at about noon, with saved prefs if given.</summary>
        static Play Start(string prefs = null)
        {
            // The folder is created before Play so that a prefs file can be in place when the game
            // first loads its prefs.
            string data = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(data);
            if (prefs != null)
                File.WriteAllText(Path.Combine(data, "PlayerPrefs.json"), prefs);
            Play play = new Play("GameManager", server: true, dataPath: data);
            // Lets start-up finish before the test acts; this second also counts as used time, so
            // 2390 more gives 2391 and 15 more gives 2406, past 2400.
            play.Do("wait 1");
            return play;
        }

        /// <summary>A parent answers the lock's question.</summary>
        static void Pass(Play play)
        {
            // Takes the first two numbers in the question and answers their product; a question
            // with fewer than two numbers throws here.
            MatchCollection n = Regex.Matches(Text(Lock + "/_txtQuestion"), @"\d+");
            play.Do("type " + Lock + "/_inputAnswer " + int.Parse(n[0].Value) * int.Parse(n[1].Value), "click " + Lock + "/_btnOk", "wait 0.1");
        }

        /// <summary>
        /// Reaches private instance fields by name; a renamed field makes GetField return null and
        /// the caller throw.
        /// </summary>
        static FieldInfo Field(string name) => typeof(TeenagerLockTimeUtil).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance);

        /// <summary>Sets the night window around the real now and checks it, as the lock does at 6:00 and 22:00.</summary>
        static void Window(DateTime start, DateTime end)
        {
            Field("restTimeLockStart").SetValue(TeenagerLockTimeUtil.Instance, start);
            Field("restTimeLockEnd").SetValue(TeenagerLockTimeUtil.Instance, end);
            // Runs the private check at once instead of waiting for the lock's own 6:00 or 22:00
            // check.
            typeof(TeenagerLockTimeUtil).GetMethod("CheckCurTimeInRestTime", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(TeenagerLockTimeUtil.Instance, null);
        }

        /// <summary>
        /// Builds the prefs JSON; with no date the AdPassedSecDate key is left out, which is the
        /// undated case in Restore_KeepsTodaysOrUndatedTimeOnly.
        /// </summary>
        static string Prefs(float used, DateTime? date) =>
            "{\"AdPassedSec\":" + used + (date == null ? "" : ",\"AdPassedSecDate\":\"" + TimeUtility.GetTimeStamp(date.Value) + "\"") + "}";

        [Fact]
        public void Rest_OpensAfterTheUsersRestTimeOfCountedPlay_AndClosingRestartsIt()
        {
            using Play play = Start();
            play.Server.State.FindUser("10001").RestTime = 1;
            LoginManager.Instance.OpenLoginPage();
            // The 10 s with focus off, the 10 s with RunTimer off and the 10 s with PayRunTimer
            // off must not count: only 30 + 28.5 = 58.5 counted seconds keep it shut and 60.5
            // opens it, so any of them counting would open it early.
            play.Do("wait 30", "focus off", "wait 10", "focus on");
            GameRest.Instance.RunTimer = false;
            play.Do("wait 10");
            GameRest.Instance.RunTimer = true;
            GameRest.Instance.PayRunTimer = false;
            play.Do("wait 10");
            GameRest.Instance.PayRunTimer = true;
            play.Do("wait 28.5");
            Assert.False(Open("UIRest"));
            play.Do("wait 2");
            Assert.True(Open("UIRest"));

            // The 30 s while the reminder is open and the time before closing are not carried
            // over: after the close, 58.5 s keeps it shut and 60.5 s opens it again.
            play.Do("wait 30", "click UIRoot/UIRest/_btnClose", "wait 58.5");
            Assert.False(Open("UIRest"));
            play.Do("wait 2");
            Assert.True(Open("UIRest"));
        }

        [Fact]
        public void RestTimeUpdate_RestartsTheCount_MinusOneAndNegativeNeverOpen()
        {
            using Play play = Start();
            play.Do("wait 600");
            Assert.False(Open("UIRest"));
            // After 90 s under a value of 2, the update to 1 still needs a fresh 60 s, showing
            // that each update restarts the count.
            BroadcastManager.Broadcast<int>(EngineEvent.ON_REST_TIME_UPDATE, 2);
            play.Do("wait 90");
            BroadcastManager.Broadcast<int>(EngineEvent.ON_REST_TIME_UPDATE, 1);
            play.Do("wait 58.5");
            Assert.False(Open("UIRest"));
            // Only -2 is sent after the close, and 5 s later the reminder stays shut.
            play.Do("wait 2", "click UIRoot/UIRest/_btnClose");
            BroadcastManager.Broadcast<int>(EngineEvent.ON_REST_TIME_UPDATE, -2);
            play.Do("wait 5");
            Assert.False(Open("UIRest"));
        }

        [Fact]
        public void ExpiredSignIn_KeepsTodaysLessonCount_SoTheDailyLimitHolds()
        {
            using Play play = Start();
            play.Server.State.FindUser("10001").RestPlayTimes = 1;
            LoginManager.Instance.OpenLoginPage();
            play.Do("wait 1");
            // One lesson is recorded today against a server limit of one, so after the forced
            // re-sign-in the permission check must still refuse.
            ProxyPlayer.Instance.AddTodayLearnPlayTimes();
            Assert.True(LoginManager.Instance.DealLoginException(EERRORCODE.LoginExpired));
            play.Do("wait 1");
            Assert.True(ProxyPlayer.Instance.IsLogin);
            Assert.False(GameRest.Instance.PlayTimesPermissions());
        }

        [Fact]
        public void DailyUse_LocksAfter40Minutes_AndOnlyTheRightAnswerGrants40More()
        {
            using Play play = Start();
            play.Do("wait 2390");
            Assert.False(Open("UITeenagerLock"));
            play.Do("wait 15");
            Assert.Contains("40分钟", Text(Lock + "/_txtTip"));
            // A wrong answer followed by Escape leaves the lock open.
            play.Do("type " + Lock + "/_inputAnswer 1", "click " + Lock + "/_btnOk", "key Escape", "wait 1");
            Assert.True(Open("UITeenagerLock"));
            Pass(play);
            Assert.False(Open("UITeenagerLock"));
            Assert.Contains("MakeToast(验证成功，可继续使用40分钟)", play.Output);
            // The granted 40 minutes is another 2400 s: 2390 stays under it and 15 more reaches
            // the lock again.
            play.Do("wait 2390");
            Assert.False(Open("UITeenagerLock"));
            play.Do("wait 15");
            Assert.True(Open("UITeenagerLock"));
        }

        [Fact]
        public void DailyUse_BackgroundTimeCounts_AndIsSavedOnPauseAndRestoredTheSameDay()
        {
            string data;
            using (Play first = Start())
            {
                // About 1.5 real seconds pass while paused; the range 101.5 to 104 shows that
                // background time is counted and written on pause.
                first.Do("wait 100", "pause on");
                Thread.Sleep(1500);
                first.Do("pause off", "pause on");
                Assert.InRange(PlayerPrefs.GetFloat("AdPassedSec"), 101.5f, 104f);
                // Quit keeps the data folder so its prefs can be copied into the second run's
                // fresh folder.
                data = first.Do("pause off").Quit();
            }
            string prefs = File.ReadAllText(Path.Combine(data, "PlayerPrefs.json"));
            Directory.Delete(data, true);
            using Play second = Start(prefs);
            second.Do("pause on");
            // The restored value plus the second run's start-up second lands in 102 to 106.
            Assert.InRange(PlayerPrefs.GetFloat("AdPassedSec"), 102f, 106f);
            second.Do("pause off");
        }

        [Fact]
        public void Restore_KeepsTodaysOrUndatedTimeOnly()
        {
            // Each case starts at 2390 used seconds; with today's date or no date, 1 + 15 more
            // seconds passes 2400 and locks, while yesterday's value is dropped and nothing locks.
            foreach ((DateTime? date, bool kept) in new (DateTime?, bool)[] { (DateTime.Now, true), (null, true), (DateTime.Now.AddDays(-1), false) })
            {
                using Play play = Start(Prefs(2390, date));
                play.Do("wait 15");
                Assert.Equal(kept, Open("UITeenagerLock"));
            }
        }

        [Fact]
        public void NewDay_StartsTheUsedTimeFromZeroAtMidnight()
        {
            using Play play = Start(Prefs(2390, DateTime.Now));
            // The day runs out one second from now.
            Field("_midnightTimer").SetValue(TeenagerLockTimeUtil.Instance, (float)Field("_arriveMidnightInSec").GetValue(TeenagerLockTimeUtil.Instance) - 1f);
            // Midnight arrives after about 1 s, so the used time restarts and stays within the 15
            // s waited.
            play.Do("wait 15");
            Assert.False(Open("UITeenagerLock"));
            play.Do("pause on");
            Assert.InRange(PlayerPrefs.GetFloat("AdPassedSec"), 0f, 15f);
            play.Do("pause off");
        }

        [Fact]
        public void Night_LockOpensOutside6To22_AndCoversTheMenuUntilPassed()
        {
            // Hour 23 is outside the 6-to-22 window, so the lock opens at start and blocks the
            // lesson button until passed.
            using (Play night = new Play("GameManager", server: true, hour: 23))
            {
                night.Do("wait 1", "click UIRoot/UIMainMenu/_btnLesson");
                Assert.Contains("休息时间", Text(Lock + "/_txtTip"));
                Assert.Contains("Blocked by " + Lock, night.Output);
                Assert.False(Open("UITeachLevelChoose"));
                Pass(night);
                night.Do("click UIRoot/UIMainMenu/_btnLesson");
                Assert.True(Open("UITeachLevelChoose"));
            }
            using Play play = new Play("GameManager", server: true, hour: 12);
            play.Do("wait 1");
            Assert.False(Open("UITeenagerLock"));
            double toEnd = (DateTime.Today.AddHours(22) - DateTime.Now).TotalSeconds;
            // The value is read from the log, printed before toEnd was computed, so it is at least
            // toEnd and allowed 5 s of slack.
            Assert.InRange(double.Parse(Regex.Match(play.Output, @"距离22点还有（秒）：([\d.]+)").Groups[1].Value), toEnd, toEnd + 5);
        }

        [Fact]
        public void NightWindow_LocksBeforeItsStartAndFromItsEnd_AndTheLocksTakeTurns()
        {
            using Play play = Start();
            // Now falls inside the window, so no lock; 1.6 s later now is past its end and the
            // night lock opens.
            Window(DateTime.Now.AddHours(-1), DateTime.Now.AddSeconds(1.5));
            Assert.False(Open("UITeenagerLock"));
            Thread.Sleep(1600);
            play.Do("wait 2");
            Assert.Contains("休息时间", Text(Lock + "/_txtTip"));
            Pass(play);

            Assert.False(Open("UITeenagerLock"));
            // Now falls before the window's start; after 2400 s the daily limit applies as well,
            // the night lock shows first, passing it gives the plain success toast, and the
            // 40-minute lock follows.
            Window(DateTime.Now.AddHours(1), DateTime.Now.AddHours(2));
            play.Do("wait 2400");
            Assert.Contains("休息时间", Text(Lock + "/_txtTip"));
            Pass(play);
            Assert.Contains("MakeToast(验证成功)", play.Output);
            play.Do("wait 0.1");
            Assert.Contains("40分钟", Text(Lock + "/_txtTip"));
        }
    }
}
