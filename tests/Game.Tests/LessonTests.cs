/*
 * Drives the lesson side of the GameManager scene with the server: the picker grid, the lesson
 * window and its levels, free and paid levels, the video player and its network tips, rewards for
 * finishing a video, the parent lock and the H5 page. Open sets the starting state, including a
 * private static first-entry flag written through reflection, and Tap, OpenLesson and Answer issue
 * the clicks. Some tests read a private list of UITeachLevelChoose or change a user on the server.
 * Each server change is followed by re-opening the login page before its effect is checked.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using UnityStandIn;
using Xunit;

namespace Game.Tests
{
    public class LessonTests
    {
        const string Choose = "UIRoot/UITeachLevelChoose", Win = Choose + "/_levelChooseWin", Video = "UIRoot/UILessonVideo", Over = "UIRoot/UITeachGameOver";

        static string Text(string path) => Engine.Find(path).GetComponent<Text>().text;

        /// <summary>
        /// Gives false both when nothing is found at the path and when the object or a parent is
        /// inactive.
        /// </summary>
        static bool Active(string path) => Engine.Find(path)?.activeInHierarchy == true;

        /// <summary>The game with the server at the lesson picker: the guide seen and the list's scroll-in done unless asked.</summary>
        static Play Open(bool signIn = false, bool guideSeen = true, bool firstEntry = false)
        {
            Play play = new Play("GameManager", server: true);
            play.Do("wait 1");
            if (guideSeen)
                PlayerPrefs.SetInt(UITeachLevelChoose.SAVEKEY_GUIDE_SHOWED, 1);
            if (signIn)
            {
                LoginManager.Instance.OpenLoginPage();
                play.Do("wait 0.1", "click UIRoot/UIExperienceActivate/_btnClose");
            }
            // The static flag is written on every open: true makes this entry play the list's
            // scroll-in, false skips it.
            typeof(UITeachLevelChoose).GetField("IS_FIRST_ENTER", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, firstEntry);
            play.Do("click UIRoot/UIMainMenu/_btnLesson", "wait 0.1");
            return play;
        }

        /// <summary>Taps the picker's cell by the number that dump shows after its name.</summary>
        static void Tap(Play play, int cell) => play.Do("click " + Choose + "/_scroller/_content/_cellTemplate(Clone)#" + cell + "/_btn", "wait 0.2");

        /// <summary>Opens the lesson of that cell (the list scrolled down to it); with a level, chooses it.</summary>
        static void OpenLesson(Play play, int cell, int level = -1)
        {
            // The list is dragged up by 600 before the tap to reach the lower cells; a level of 0
            // or more then clicks that level's button in the lesson window.
            play.Do("drag " + Choose + "/_scroller 0 600");
            Tap(play, cell);
            if (level >= 0)
                play.Do("click " + Win + "/_btnLevels" + level, "wait 0.2");
        }

        static void Answer(Play play, int times)
        {
            for (int i = 0; i < times; i++)
                play.Do("click Game/_btnRight");
            play.Do("wait 0.2");
        }

        [Fact]
        public void Picker_ListsTheGridInRowsOfFour_AndTheFirstVisitGuidePlaysLevel1OfTheFirstLessonToTheEnd()
        {
            using Play play = Open(guideSeen: false);
            // A cell's id is its level id, else its lesson id, else its module id; a cell with
            // none prints no colon.
            static string Id(UITeachScrollItemData c) => (c.LevelInfo?.LevelID ?? c.LessonInfo?.ID ?? c.TeachModuleInfo?.Data.Id) is string id ? ":" + id : "";
            var cells = (List<UITeachScrollItemData>)typeof(UITeachLevelChoose).GetField("_scrolerDatas", BindingFlags.NonPublic | BindingFlags.Instance)
                .GetValue(Engine.Find(Choose).GetComponent<UITeachLevelChoose>());
            // Read in fours, the rows are: the module title and three empty cells; four free
            // levels; the suggest title and three empties; module 1's title and three empties;
            // lessons 101 to 103 and a coming-soon cell; module 2's title and three empties;
            // lesson 201, coming soon and two empties.
            Assert.Equal("ModuleName - - - FreeLevel:1011 FreeLevel:1012 FreeLevel:1022 FreeLevel:2012 Suggest - - - ModuleName:1 - - - " +
                "Normal:101 Normal:102 Normal:103 ComingSoon ModuleName:2 - - - Normal:201 ComingSoon - -",
                string.Join(" ", cells.Select(c => c.Type == EUITEACHLEVELITEMTYPE.Empty ? "-" : c.Type + Id(c))));
            // The guide opens the first lesson's window at 4.6 s and starts its level two seconds
            // later, which marks 1012 as entered.
            play.Do("wait 4.6");
            Assert.Equal("数一数", Text(Win + "/_txtName"));
            play.Do("wait 2");
            Assert.Null(Engine.Find(Choose));
            Assert.True(Active("UIRoot/UIGameCommon"));
            Assert.False(ProxyGame.Instance.IsFirstEnter(EGAME_TYPE.Lesson, "1012"));
            Answer(play, 5);
            // After the five answers the guide audio has played by 4.5 s. The key is saved only
            // within the next 0.5 s, when the end panel is also gone.
            play.Do("wait 4.5");
            Assert.Contains("Audio: play sound _audioGuide", play.Output);
            Assert.False(PlayerPrefs.HasKey(UITeachLevelChoose.SAVEKEY_GUIDE_SHOWED));
            play.Do("wait 0.5");
            Assert.True(PlayerPrefs.HasKey(UITeachLevelChoose.SAVEKEY_GUIDE_SHOWED));
            Assert.Null(Engine.Find(Over));
            Assert.False(Engine.Find(Choose + "/_guide").activeSelf);
        }

        [Fact]
        public void Picker_TheRunsFirstEntryScrollsTheListIn_LaterEntriesJumpToTheLastChosenLesson()
        {
            using Play play = Open(signIn: true, firstEntry: true);
            // The first entry starts with data index 16 on top and scrolls in. A tap on the
            // parent-video cell at 1.2 s opens no parent lock, and by 1.9 s index 0 is on top.
            YScroller scroller = Engine.Find(Choose + "/_scroller").GetComponent<YScroller>();
            Assert.Equal(16, scroller.TopCell().DataIndex);
            play.Do("wait 1.2");
            Tap(play, 13);
            Assert.Equal("家长必看视频", Text(Choose + "/_scroller/_content/_cellTemplate(Clone)#13/_txtName"));
            Assert.Null(Engine.Find("UIRoot/UIParentLock"));
            play.Do("wait 0.5");
            Assert.Equal(0, scroller.TopCell().DataIndex);
            // Level 0 of cell 14 opens the upgrade dialog. After closing it, going back to the
            // main menu and entering again, the list starts with data index 12 on top.
            OpenLesson(play, 14, 0);
            play.Do("click UIRoot/UIUpgradeDialog/_btnClose", "click " + Choose + "/_btnBack", "wait 0.1", "click UIRoot/UIMainMenu/_btnLesson", "wait 0.1");
            Assert.Equal(12, Engine.Find(Choose + "/_scroller").GetComponent<YScroller>().TopCell().DataIndex);
        }

        [Fact]
        public void FreeLevel_PastTheDaysPlayCountATipSaysSo_ElseTheGameStartsWithItsBackButtonAndCoins()
        {
            using Play play = Open(signIn: true);
            // With no plays left, the free level shows the finished-for-today tip and starts
            // nothing.
            play.Server.State.FindUser("10001").RestPlayTimes = 0;
            LoginManager.Instance.OpenLoginPage();
            play.Do("wait 0.1");
            Tap(play, 6);
            Assert.Equal("你已经完成今天的学习了\n明天再来吧", Text("UIRoot/UITipWindow/_content"));
            Assert.Null(Engine.Find("Game"));
            play.Do("click UIRoot/UITipWindow/_btnOk");
            // With one play left the same tap starts the level at once with no loading screen and
            // shows 120 coins. Back removes the game, and the lesson window stays hidden.
            play.Server.State.FindUser("10001").RestPlayTimes = 1;
            LoginManager.Instance.OpenLoginPage();
            play.Do("wait 0.1");
            Tap(play, 6);
            Assert.Null(Engine.Find(Choose));
            Assert.Null(Engine.Find("UIRoot/UILoadingGame"));
            Assert.False(ProxyGame.Instance.IsFirstEnter(EGAME_TYPE.Lesson, "1012"));
            Assert.Equal("120", Text("UIRoot/UIGameCommon/_coinDisplayer/_txtCoin"));
            play.Do("click UIRoot/UIGameCommon/_btnBack", "wait 0.1");
            Assert.Null(Engine.Find("Game"));
            Assert.Null(Engine.Find("UIRoot/UIGameCommon"));
            Assert.False(Engine.Find(Win).activeSelf);
        }

        [Fact]
        public void LessonWindow_CoversTheListUntilClosed_ListsTheLevels_AChosenLevelEndsWithTheGainsFlyingIn_AndThePickerReturnsWithTheWindow()
        {
            using Play play = Open(signIn: true);
            // While a lesson window is open, a tap on another cell is blocked and logged, and the
            // window keeps its title.
            OpenLesson(play, 10);
            Tap(play, 13);
            Assert.Equal("比一比", Text(Win + "/_txtName"));
            Assert.Contains("Blocked by " + Win, play.Output);
            play.Do("click " + Win + "/_btnClose", "wait 0.5");
            Tap(play, 9);
            // Cell 9's window lists one video and two levels, so the fourth level button is
            // hidden.
            Assert.Equal(new[] { "数一数 视频", "数一数 第1关", "数一数 第2关" }, Enumerable.Range(0, 3).Select(i => Text(Win + "/_btnLevels" + i + "/Text")));
            Assert.False(Engine.Find(Win + "/_btnLevels3").activeSelf);
            play.Do("click " + Win + "/_btnLevels1", "wait 0.2");
            // Finishing level 1 uploads the archive and shows 120 coins and 10/200 exp, each with
            // +5. After 3.5 s they read 125 and 15/200, and the server ends up with the same
            // totals.
            Answer(play, 5);
            Assert.Contains("GameServer: upload_teach_archive -> 0", play.Output);
            Assert.Equal(("120", "5", "5", "10/200"), (Text(Over + "/_coinDisplayer/_txtCoin"), Text(Over + "/_addCoin/Text"), Text(Over + "/_addEXP/Text"), Text(Over + "/_expDisplayer/_txtEXP")));
            play.Do("wait 3.5");
            Assert.Equal(("125", "15/200"), (Text(Over + "/_coinDisplayer/_txtCoin"), Text(Over + "/_expDisplayer/_txtEXP")));
            Assert.DoesNotContain("_audioGuide", play.Output);
            // By 5 s the end panel is gone and the same lesson's window is back; no guide audio
            // played in this run.
            play.Do("wait 1.5");
            Assert.Null(Engine.Find(Over));
            Assert.Equal("数一数", Text(Win + "/_txtName"));
            Assert.True(Engine.Find(Win).activeSelf);
            Assert.Equal((125, 15), (play.Server.State.FindUser("10001").GameInfo.CoinTotal, play.Server.State.FindUser("10001").GameInfo.Exp));
        }

        [Fact]
        public void PaidLevel_OpensTheUpgradeDialogUntilBought_ThenAVideoWithoutUrlToastsAndReturns()
        {
            using Play play = Open(signIn: true);
            // Level 0 is the video, which needs a paid user: unpaid it opens the upgrade dialog.
            // Once paid, a video with no url only toasts, and the window stays.
            OpenLesson(play, 10, 0);
            Assert.Equal("升级会员，解锁全部挑战练习", Text("UIRoot/UIUpgradeDialog/_txtContent"));
            play.Do("click UIRoot/UIUpgradeDialog/_btnClose");
            play.Server.SetPaid("10001", true);
            play.Do("click " + Win + "/_btnLevels0", "wait 0.2");
            Assert.Contains("Toast: 正在努力开发中~", play.Output);
            Assert.Null(Engine.Find(Video));
            Assert.Null(Engine.Find("UIRoot/UILoadingSimple"));
            Assert.Equal("比一比", Text(Win + "/_txtName"));
        }

        [Fact]
        public void Video_PlaysPausesAndSeeks_ShowsMinutesAndSeconds_ItsBarShowsOnATapAndHidesAfter5s()
        {
            using Play play = Open();
            // Cell 5 opens its video directly, and TotalTime shows its 65 s as 01:05.
            Tap(play, 5);
            Assert.Null(Engine.Find(Choose));
            Assert.Null(Engine.Find("UIRoot/UILoadingSimple"));
            Assert.Contains("Video (stand-in): play at 0.0", play.Output);
            Assert.Equal("01:05", Text(Video + "/_progressBar/TotalTime"));
            // The bar is still up 4.9 s after the tap and gone 0.2 s later, so it hides at 5 s.
            play.Do("click " + Video + "/_btnShowBar", "wait 4.9");
            Assert.True(Active(Video + "/_progressBar") && Active(Video + "/_btnBack"));
            play.Do("wait 0.2");
            Assert.False(Active(Video + "/_progressBar") || Active(Video + "/_btnBack"));
            // While paused for two seconds the clock stays at 00:05. After resuming, a drag of 400
            // on the position slider lands at 00:32, about half of 65 s, and playback goes on.
            play.Do("click " + Video + "/_btnShowBar", "click " + Video + "/_progressBar/Pause", "wait 2");
            Assert.Equal("00:05", Text(Video + "/_progressBar/CurTime"));
            play.Do("click " + Video + "/_progressBar/Pause", "drag " + Video + "/_progressBar/Position 400 0", "wait 0.1");
            Assert.Equal("00:32", Text(Video + "/_progressBar/CurTime"));
            Assert.True(Engine.Find(Video + "/_videoController").GetComponent<VideoController>().IsPlaying);
        }

        [Fact]
        public void Video_NoNetworkPausesItWithARetryTip_AMobileNetworkAsksOnce()
        {
            using Play play = Open();
            Tap(play, 5);
            VideoController video = Engine.Find(Video + "/_videoController").GetComponent<VideoController>();
            // Losing the network pauses the video and shows a tip, and OK turns it into a retry.
            // Retrying on a mobile network asks whether to go on, with the video still paused.
            play.Do("net none", "wait 0.1");
            Assert.Equal("网络连接不通畅\r\n请检查网络", Text("UIRoot/UITipWindow/_content"));
            Assert.False(video.IsPlaying);
            play.Do("click UIRoot/UITipWindow/_btnOk", "wait 0.1");
            Assert.Equal("重试", Text("UIRoot/UITipWindow/_btnOk/Text"));
            play.Do("net mobile", "click UIRoot/UITipWindow/_btnOk", "wait 0.1");
            Assert.Equal("您正在使用运营商网络\n是否继续使用？", Text("UIRoot/UITipWindow/_content"));
            Assert.False(video.IsPlaying);
            // Agreeing resumes the video. Going to wifi and back to mobile asks nothing more, so
            // the question comes only once.
            play.Do("click UIRoot/UITipWindow/_btnOk", "net wifi", "wait 0.1", "net mobile", "wait 0.1");
            Assert.Null(Engine.Find("UIRoot/UITipWindow"));
            Assert.True(video.IsPlaying);
        }

        [Fact]
        public void VideoEnd_AGuestsFirstCompletionAdds5Coins_ASignedInOneIsUploaded_ThePickerReturnsAfter3s()
        {
            using Play play = Open();
            // Each round plays cell 5's video to the end by dragging near the end of the bar. The
            // end panel is still there at 1 s and 2.5 s and is gone, with the video, by 4 s.
            int[] coins = new int[3];
            for (int round = 0; round < 3; round++)
            {
                if (round == 2)
                {
                    LoginManager.Instance.OpenLoginPage();
                    play.Do("wait 0.1", "click UIRoot/UIExperienceActivate/_btnClose");
                }
                Tap(play, 5);
                play.Do("click " + Video + "/_btnShowBar", "drag " + Video + "/_progressBar/Position 790 0", "wait 1");
                Assert.NotNull(Engine.Find(Over));
                coins[round] = ProxyPlayer.Instance.CurrentUserInfo.GameInfo.CoinTotal;
                play.Do("wait 1.5");
                Assert.NotNull(Engine.Find(Over));
                play.Do("wait 1.5");
                Assert.Null(Engine.Find(Over));
                Assert.Null(Engine.Find(Video));
                Assert.NotNull(Engine.Find(Choose));
            }
            // As a guest, the first completion adds 5 coins and the second adds none, so both
            // rounds read 5. Signed in, the total is the server's 120 plus 5, and only that round
            // uploads.
            Assert.Equal(new[] { 5, 5, 125 }, coins);
            Assert.Equal(1, play.Output.Split('\n').Count(l => l.StartsWith("GameServer: upload_teach_archive -> 0")));
            Assert.NotNull(ProxyGame.Instance.TeachArchive.GetLevelArchive("1011"));
        }

        [Fact]
        public void ParentVideoCell_AWrongAnswerLeavesThePickerUsable_TheRightOneOpensSettingOnTab5WhichReturns()
        {
            using Play play = Open();
            // A wrong answer closes the lock and leaves the picker usable.
            Tap(play, 9);
            play.Do("type UIRoot/UIParentLock/_inputAnswer 1", "click UIRoot/UIParentLock/_btnOk", "wait 0.1");
            Assert.Null(Engine.Find("UIRoot/UIParentLock"));
            Tap(play, 9);
            // The question splits on spaces into two numbers around a sign. Their product is the
            // right answer, which opens settings on the parent-video tab instead of tab 0.
            string[] question = Text("UIRoot/UIParentLock/_txtQuestion").Split(' ');
            play.Do("type UIRoot/UIParentLock/_inputAnswer " + int.Parse(question[0]) * int.Parse(question[2]), "click UIRoot/UIParentLock/_btnOk", "wait 0.1");
            Assert.Null(Engine.Find(Choose));
            Assert.True(Active("UIRoot/UISetting/ParentVideos"));
            Assert.False(Active("UIRoot/UISetting/_tabs0"));
            play.Do("click UIRoot/UISetting/_btnBack", "wait 0.1");
            Assert.Null(Engine.Find("UIRoot/UISetting"));
            Assert.NotNull(Engine.Find(Choose));
        }

        [Fact]
        public void VideoButton_OpensTheH5Page_BackGoesToTheMainMenu()
        {
            using Play play = Open();
            // The video button opens the H5 page in the web view, and its back goes to the main
            // menu, not to the picker.
            play.Do("click " + Choose + "/_btnVideo", "wait 0.1");
            Assert.Contains("WebView (stand-in): open http://127.0.0.1:5180/h5/video", play.Output);
            play.Do("click UIRoot/UIH5VideoPage/_btnBack", "wait 0.1");
            Assert.Null(Engine.Find("UIRoot/UIH5VideoPage"));
            Assert.Null(Engine.Find(Choose));
            Assert.NotNull(Engine.Find("UIRoot/UIMainMenu"));
        }
    }
}
