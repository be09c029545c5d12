/*
 * Drives the exercise side of the GameManager scene with the server: the picker, the network,
 * sign-in and pay checks on a tap, the in-game hearts, score and topic, the end panels, and the
 * first-enter flag. Open builds each test's starting state, while Tap and Answer issue the clicks.
 * Assertions read on-screen texts, PlayerPrefs, ProxyGame and counts of Output lines. In Open the
 * guide key is written and the sign-in done before the picker is opened, so the picker starts in
 * the state the test asks for.
 */
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;
using UnityFramework;
using UnityStandIn;
using Xunit;

namespace Game.Tests
{
    public class ExerciseTests
    {
        const string Choose = "UIRoot/UIExerciseChoose", InGame = "UIRoot/UIExerciseGame", Over = "UIRoot/UIExerciseGameOver";

        static string Text(string path) => Engine.Find(path).GetComponent<Text>().text;

        /// <summary>
        /// Counts the output lines that begin with the given text, so a repeated event shows up as
        /// a number and not only as present.
        /// </summary>
        static int Count(Play play, string line) => play.Output.Split('\n').Count(l => l.StartsWith(line));

        /// <summary>The game with the server, the exercise guide already seen unless asked, signed in unless asked, at the picker.</summary>
        static Play Open(bool signIn = true, bool guideSeen = true)
        {
            // Waits a second before the main-menu button is clicked.
            Play play = new Play("GameManager", server: true);
            play.Do("wait 1");
            if (guideSeen)
                PlayerPrefs.SetInt(UIExerciseChoose.SAVEKEY_GUIDE_SHOWED, 1);
            if (signIn)
            {
                // Signs in through the login page, then closes the activation window.
                LoginManager.Instance.OpenLoginPage();
                play.Do("wait 0.1", "click UIRoot/UIExperienceActivate/_btnClose");
            }
            play.Do("click UIRoot/UIMainMenu/_btnExercise", "wait 0.1");
            return play;
        }

        /// <summary>Taps the picker's cell by the number that dump shows after its name.</summary>
        static void Tap(Play play, int cell) => play.Do("click " + Choose + "/_scroller/_content/_cellTemplate(Clone)#" + cell + "/_btn", "wait 0.2");

        /// <summary>
        /// Clicks Game/_btnRight or Game/_btnWrong the given number of times, then waits 0.2 s
        /// once.
        /// </summary>
        static void Answer(Play play, string answer, int times)
        {
            for (int i = 0; i < times; i++)
                play.Do("click Game/_btn" + answer);
            play.Do("wait 0.2");
        }

        [Fact]
        public void Picker_ListsEveryExerciseThenComingSoon_AndTheFirstVisitGuideStartsTheFirstExercise()
        {
            using Play play = Open(signIn: false, guideSeen: false);
            // In Dump order the cells are three exercise images and then the coming-soon image,
            // which is the fourth cell.
            Assert.Equal(new[] { "UI_ExerciseImg_1", "UI_ExerciseImg_2", "UI_ExerciseImg_3", "_imgComingSoon" },
                Regex.Matches(play.Dump(Choose + "/_scroller"), @"_img \[Image (\w+)\]").Select(m => m.Groups[1].Value));
            Assert.Contains("  _cellTemplate(Clone)#4 ", play.Dump(Choose + "/_scroller"));
            Assert.True(Engine.Find(Choose + "/MaskObj").activeSelf);
            Assert.Contains("Audio: play sound AudioClip", play.Output);
            // The guide hand is up 2.4 s later. One second after that the picker has closed and
            // exercise 1 shows its first of five topics.
            play.Do("wait 2.4");
            Assert.True(Engine.Find(Choose + "/_guideHand").activeSelf);
            play.Do("wait 1");
            Assert.Null(Engine.Find(Choose));
            Assert.Equal("题目：1/5", Text(InGame + "/_txtTopic"));
            Assert.NotNull(Engine.Find("Game/_btnRight"));
        }

        [Fact]
        public void Tap_OfflineGuestUnmadePaidAndFree()
        {
            using Play play = Open(signIn: false);
            // With no network the tap only toasts. On wifi a guest's tap asks for a login, and
            // confirming it signs in and closes the tip.
            play.Do("net none");
            Tap(play, 1);
            Assert.Contains("Toast: 网络连接失败，请检查网络设置", play.Output);
            play.Do("net wifi");
            Tap(play, 1);
            Assert.Equal("登录提示", Text("UIRoot/UITipWindow/_title"));
            play.Do("click UIRoot/UITipWindow/_btnOk", "wait 0.2", "click UIRoot/UIExperienceActivate/_btnClose");
            Assert.True(ProxyPlayer.Instance.IsLogin);
            Assert.Null(Engine.Find("UIRoot/UITipWindow"));

            // Cell 3 is not made yet and only toasts. Cell 2 asks the server for its pay status,
            // which answers 0 once, and opens the upgrade dialog; closing the dialog starts no
            // game.
            Tap(play, 3);
            Assert.Contains("Toast: 正在努力开发中~", play.Output);
            Tap(play, 2);
            Assert.Equal(1, Count(play, "GameServer: pay_status -> 0"));
            Assert.Equal("升级会员，解锁全部挑战练习", Text("UIRoot/UIUpgradeDialog/_txtContent"));
            play.Do("click UIRoot/UIUpgradeDialog/_btnClose", "wait 0.1");
            Assert.Null(Engine.Find("Game"));

            // Cell 1 is free and starts at once, closing the picker and leaving no loading screen.
            Tap(play, 1);
            Assert.NotNull(Engine.Find("Game"));
            Assert.Null(Engine.Find(Choose));
            Assert.Null(Engine.Find("UIRoot/UILoadingSimple"));
        }

        [Fact]
        public void Game_HeartsScoreAndTopicFollowTheAnswers_PassingTheRecordPulsesOnce_BackReturnsToThePicker()
        {
            using Play play = Open();
            // A saved record of 10, with the list refreshed, is what this run's score must pass.
            ProxyGame.Instance.SaveExerciseScore("1", 10);
            BroadcastManager.Broadcast((ushort)UIEvent.ExerciseListRefrash);
            Tap(play, 1);
            Text score = Engine.Find(InGame + "/_txtScore").GetComponent<Text>();

            // A wrong answer empties the last of the three hearts and still moves on to topic 2.
            Answer(play, "Wrong", 1);
            Assert.Equal(new[] { "_hpImg", "_hpImg", "_hpGoneImg" }, Enumerable.Range(0, 3).Select(i => Engine.Find(InGame + "/_imgHP" + i).GetComponent<Image>().sprite.name));
            Assert.Equal("题目：2/5", Text(InGame + "/_txtTopic"));
            Answer(play, "Right", 1);
            // At 10 the score only equals the record and stays white. The next right answer makes
            // 20, which passes it: the score turns orange and pulses, and is caught above 1.1
            // scale after 0.1 s.
            Assert.Equal(("10", Color.white), (score.text, score.color));
            play.Do("click Game/_btnRight", "wait 0.1");
            Assert.Equal(("20", new Color(1, 0.6f, 0)), (score.text, score.color));
            Assert.True(score.transform.localScale.x > 1.1f);
            // One more right answer plays no second break sound, so the count stays 1. After one
            // wrong and three right answers the topic reads the fifth.
            Answer(play, "Right", 1);
            Assert.Equal(1, Count(play, "Audio: play sound _audioBreak"));
            Assert.Equal("题目：5/5", Text(InGame + "/_txtTopic"));

            bool quit = false;
            Callback onQuit = () => quit = true;
            // A listener on broadcast 2002 records that the back button sends it, and it is
            // removed again right after.
            BroadcastManager.AddListener(2002, onQuit);
            play.Do("click " + InGame + "/_btnBack", "wait 0.1");
            BroadcastManager.RemoveListener(2002, onQuit);
            Assert.True(quit);
            Assert.Null(Engine.Find("Game"));
            Assert.Null(Engine.Find(InGame));
            Assert.NotNull(Engine.Find(Choose));
        }

        [Fact]
        public void End_WinPanelCoinsFlyIn_ReplayChecksThePayAgain_LoseBackReturnsToThePicker()
        {
            using Play play = Open();
            // With the user paid, cell 2 plays. Five right answers win with 50 against a record of
            // 0 and add 5 coins to 120; the total reads 125 by 2.5 s, when the flying coin is
            // hidden.
            play.Server.SetPaid("10001", true);
            Tap(play, 2);
            Answer(play, "Right", 5);
            Assert.Equal(("50", "0", "5", "120"), (Text(Over + "/_winAnima/Score"), Text(Over + "/_winAnima/HistoryScore"),
                Text(Over + "/_winAnima/AddCoin"), Text(Over + "/_coinDisplayer/_txtCoin")));
            Assert.False(Engine.Find(Over + "/_loseAnima").activeSelf);
            play.Do("wait 2.5");
            Assert.Equal("125", Text(Over + "/_coinDisplayer/_txtCoin"));
            Assert.False(Engine.Find(Over + "/_coinDisplayer/_flyCoin").activeSelf);

            // Restart checks the pay status again. The second 0 reply opens the upgrade dialog and
            // goes back to the picker instead of replaying.
            play.Server.SetPaid("10001", false);
            play.Do("click " + Over + "/_winAnima/Restart", "wait 0.1");
            Assert.Equal(2, Count(play, "GameServer: pay_status -> 0"));
            Assert.NotNull(Engine.Find("UIRoot/UIUpgradeDialog"));
            Assert.Null(Engine.Find("Game"));
            Assert.NotNull(Engine.Find(Choose));

            play.Do("click UIRoot/UIUpgradeDialog/_btnClose");
            Tap(play, 1);
            // Three wrong answers use up the hearts and show the lose panel at 0; its back button
            // leaves only the picker.
            Answer(play, "Wrong", 3);
            Assert.Equal(("0", "0"), (Text(Over + "/_loseAnima/Score"), Text(Over + "/_loseAnima/HistoryScore")));
            Assert.False(Engine.Find(Over + "/_winAnima").activeSelf);
            play.Do("click " + Over + "/_btnBack", "wait 0.1");
            Assert.NotNull(Engine.Find(Choose));
            Assert.Null(Engine.Find(Over));
            Assert.Null(Engine.Find("UIRoot/UILoadingSimple"));
            Assert.Null(Engine.Find("Game"));
        }

        [Fact]
        public void End_AfterTheGuideLevelTheKeyIsSavedAndThePickerReturnsByItself()
        {
            using Play play = Open(signIn: false, guideSeen: false);
            // After 3.2 s the guide has started exercise 1; its win panel offers neither back nor
            // restart.
            play.Do("wait 3.2");
            Answer(play, "Right", 5);
            Assert.False(Engine.Find(Over + "/_btnBack").activeSelf);
            Assert.False(Engine.Find(Over + "/_winAnima/Restart").activeSelf);
            // The guide key is still missing after 8 s and saved by 9.5 s. By then the panel has
            // closed by itself and the picker shows the 5 coins won.
            play.Do("wait 8");
            Assert.False(PlayerPrefs.HasKey(UIExerciseChoose.SAVEKEY_GUIDE_SHOWED));
            play.Do("wait 1.5");
            Assert.True(PlayerPrefs.HasKey(UIExerciseChoose.SAVEKEY_GUIDE_SHOWED));
            Assert.Null(Engine.Find(Over));
            Assert.Equal("5", Text(Choose + "/_coinDisplayer/_txtCoin"));
            Assert.False(Engine.Find(Choose + "/_guide").activeSelf);
        }

        [Fact]
        public void PayCheck_WithoutAReplyFreeAndPaidBothShowTheNoNetworkToastAndStayTappable()
        {
            using Play play = Open();
            // With the server stopped no pay reply comes, so both the free and the paid cell end
            // in the network toast, two in all, and open nothing.
            play.Server.Stop();
            Tap(play, 1);
            Tap(play, 2);
            Assert.Equal(2, Count(play, "Toast: 网络连接失败"));
            Assert.Null(Engine.Find("Game"));
            Assert.Null(Engine.Find("UIRoot/UIUpgradeDialog"));
        }

        [Fact]
        public void ComingSoonCell_TakesNoTap()
        {
            using Play play = Open();
            // The coming-soon cell logs no game enter.
            Tap(play, 4);
            Assert.DoesNotContain("exercise_game_enter", play.Output);
        }

        [Fact]
        public void FirstEnter_IsTrueUntilTheExercisesGameStarts_AndKeptAcrossRuns()
        {
            // The first Play is disposed after Quit returns its data folder. A new Play on that
            // folder still reads exercise 1 as entered, so the flag is persisted.
            string data;
            using (Play play = Open())
            {
                Assert.True(ProxyGame.Instance.IsFirstEnter(EGAME_TYPE.Exercise, "1"));
                Tap(play, 1);
                Assert.False(ProxyGame.Instance.IsFirstEnter(EGAME_TYPE.Exercise, "1"));
                Assert.True(ProxyGame.Instance.IsFirstEnter(EGAME_TYPE.Exercise, "2"));
                data = play.Quit();
            }
            using Play again = new Play("GameManager", dataPath: data);
            Assert.False(ProxyGame.Instance.IsFirstEnter(EGAME_TYPE.Exercise, "1"));
        }
    }
}
