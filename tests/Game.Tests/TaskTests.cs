/*
 * Tests the task board by driving a scripted game session against a local server, sending clicks,
 * waits, key presses and network switches as text commands. Each test then checks three things:
 * scene text and visibility, lines in the session's output log, and the server's stored user. The
 * static helpers share one path prefix and build on each other. Menu starts the session and sets
 * the guide flag before the board is first opened, so the guide is skipped. OnBoard then opens the
 * board from that menu, and Claim and Item address task rows by position.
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
    public class TaskTests
    {
        const string Board = "UIRoot/UITask/";

        /// <summary>
        /// Reads a label's text. A missing object throws here, because this helper has no null
        /// check on the result of Engine.Find.
        /// </summary>
        static string Text(string path) => Engine.Find(path).GetComponent<Text>().text;
        /// <summary>
        /// A missing object gives null, which does not equal true. An object that no longer exists
        /// therefore counts as hidden instead of failing the lookup.
        /// </summary>
        static bool Shown(string path) => Engine.Find(path)?.activeInHierarchy == true;
        /// <summary>
        /// Zero-based child index, so Item(1) is the row that Claim(play, 2) clicks.
        /// </summary>
        static Transform Item(int i) => Engine.Find(Board + "_taskContent/_taskParent").transform.GetChild(i);
        /// <summary>
        /// Regex.Escape makes dots and parentheses in the line match literally. The result is the
        /// number of non-overlapping occurrences in everything logged so far.
        /// </summary>
        static int Count(Play play, string line) => Regex.Matches(play.Output, Regex.Escape(line)).Count;

        /// <summary>The main menu, signed in or not, the task guide already seen.</summary>
        static Play Menu(bool signIn = true)
        {
            Play play = new Play("GameManager", server: true);
            play.Do("wait 1");
            // Setting the flag after the first wait but before any board click means the guide
            // step is skipped for every caller.
            PlayerPrefs.SetInt("UITaskGuideKey", 1);
            if (signIn)
            {
                // Sign-in happens in code. The following click closes the panel that appears after
                // it, so the main menu is in front.
                LoginManager.Instance.OpenLoginPage();
                play.Do("wait 1", "click UIRoot/UIExperienceActivate/_btnClose");
            }
            return play;
        }

        static Play OnBoard() => Menu().Do("click UIRoot/UIMainMenu/_btnTask", "wait 0.5");

        /// <summary>
        /// The #N suffix picks the Nth cloned row counting from one, so task 2 is child index 1.
        /// </summary>
        static void Claim(Play play, int task) => play.Do("click " + Board + "_taskContent/_taskParent/_taskItemPrefab(Clone)#" + task + "/_btn");

        [Fact]
        public void FirstVisit_TheGuidePlaysItsStepsThenTheBoardLoadsAndWelcomesOnce()
        {
            using Play play = new Play("GameManager", server: true);
            play.Do("wait 1");
            LoginManager.Instance.OpenLoginPage();
            play.Do("wait 1", "click UIRoot/UIExperienceActivate/_btnClose", "click UIRoot/UIMainMenu/_btnTask", "wait 2");
            // The first visit has no guide flag set, so the guide panel comes up. The task list is
            // not requested until the guide finishes.
            Assert.True(Shown("UIRoot/UITaskGuide"));
            Assert.Contains("Audio: play sound TaskGuide2 (1s)", play.Output);
            Assert.DoesNotContain("get_task", play.Output);
            // The extra 1.2 seconds let the guide end and be destroyed. The board then loads and
            // numbers its first row "1", and the flag is stored as 1.
            play.Do("wait 1.2");
            Assert.Null(Engine.Find("UIRoot/UITaskGuide"));
            Assert.Equal("1", Text(Board + "_taskContent/_taskParent/_taskItemPrefab(Clone)/_indexTxt"));
            Assert.Equal(1, Count(play, "Audio: play sound Welcome"));
            Assert.Equal(1, PlayerPrefs.GetInt("UITaskGuideKey"));
        }

        [Fact]
        public void Guest_SeesTheSignInContentAndTheBoardRebuildsAfterSignIn()
        {
            using Play play = Menu(signIn: false);
            play.Do("click UIRoot/UIMainMenu/_btnTask", "wait 0.5");
            Assert.True(Shown(Board + "_noLoginContent"));
            Assert.False(Shown(Board + "_taskContent"));
            play.Do("click " + Board + "_noLoginContent/_toLoginBtn", "wait 1");
            Assert.False(Shown(Board + "_noLoginContent"));
            Assert.Equal("小明", Text(Board + "_nameTxt"));
            // Signing in from the board rebuilds it with four rows, and the welcome sound still
            // plays only once.
            Assert.Equal(4, Engine.Find(Board + "_taskContent/_taskParent").transform.childCount);
            Assert.Equal(1, Count(play, "Audio: play sound Welcome"));
        }

        [Fact]
        public void SignedIn_TasksAreNumberedFromOneWithTheirStates()
        {
            using Play play = OnBoard();
            // Expected label per row, in order: one task still to do, two with rewards waiting,
            // and one already claimed.
            string[] states = { "去完成", "领取奖励", "领取奖励", "已领取" };
            for (int i = 0; i < 4; i++)
                Assert.Equal((i + 1 + "", states[i]), (Item(i).Find("_indexTxt").GetComponent<Text>().text, Item(i).Find("_stateTxt").GetComponent<Text>().text));
            Assert.Contains("_getAllRewardBtn [UIButton] [Button]", play.Dump(Board));
        }

        [Fact]
        public void ClaimOne_ShowsTheCoinsGainedFor2sThenTheNewTotal()
        {
            using Play play = OnBoard();
            Claim(play, 2);
            // The award panel stays for 2 seconds. At 1.9 seconds the total still shows 120; after
            // 2.1 seconds it shows 120 + 10 = 130.
            play.Do("wait 1.9");
            Assert.Equal("X10", Text(Board + "_coinAwardPanel/Txt"));
            Assert.Equal("120", Text(Board + "_coinDisplayer/_txtCoin"));
            play.Do("wait 0.2");
            Assert.False(Shown(Board + "_coinAwardPanel"));
            Assert.Equal("130", Text(Board + "_coinDisplayer/_txtCoin"));
            Assert.Equal("已领取", Item(1).Find("_stateTxt").GetComponent<Text>().text);
            // Task 3 still waits, so claiming all stays possible.
            Assert.True(Engine.Find(Board + "_taskContent/_getAllRewardBtn").GetComponent<Button>().enabled);
        }

        [Fact]
        public void CoinPanel_KeepsTheBoardLockedUntilItGoes_ThenClaimAllShowsItsOwnAmount()
        {
            using Play play = OnBoard();
            Claim(play, 2);
            // Half a second after a claim the coin panel is still up. The claim-all click is
            // ignored and no request is sent.
            play.Do("wait 0.5", "click " + Board + "_taskContent/_getAllRewardBtn", "wait 0.5");
            Assert.DoesNotContain("get_all_task_reward", play.Output);
            // Claim-all is clicked 2.5 seconds after the claim, once the panel is gone. Only task
            // 3 is left, so the panel shows its 15 alone.
            play.Do("wait 1.5", "click " + Board + "_taskContent/_getAllRewardBtn", "wait 0.5");
            Assert.Equal("X15", Text(Board + "_coinAwardPanel/Txt"));
            play.Do("wait 2");
            Assert.Equal(play.Server.State.FindUser("10001").GameInfo.CoinTotal + "", Text(Board + "_coinDisplayer/_txtCoin"));
        }

        [Fact]
        public void ClaimAll_ClaimsEveryWaitingTaskAndThenTheButtonIsOff()
        {
            using Play play = Menu();
            // Marking task 1 as already claimed on the server leaves tasks 2 and 3 waiting.
            // Claim-all then gives 10 + 15 = 25, and the total becomes 120 + 25 = 145.
            play.Server.State.FindUser("10001").Tasks[0].TaskState = 2;
            play.Do("click UIRoot/UIMainMenu/_btnTask", "wait 0.5", "click " + Board + "_taskContent/_getAllRewardBtn", "wait 0.5");
            Assert.Equal("X25", Text(Board + "_coinAwardPanel/Txt"));
            play.Do("wait 2");
            Assert.Equal("145", Text(Board + "_coinDisplayer/_txtCoin"));
            Assert.All(Enumerable.Range(0, 4), i => Assert.Equal("已领取", Item(i).Find("_stateTxt").GetComponent<Text>().text));
            Assert.Equal("已领取", Text(Board + "_taskContent/_getAllRewardBtn/Text"));
            // After everything is claimed, a second click on the relabelled button sends nothing,
            // so the request appears in the log only once.
            play.Do("click " + Board + "_taskContent/_getAllRewardBtn", "wait 0.5");
            Assert.Equal(1, Count(play, "get_all_task_reward"));
        }

        [Fact]
        public void FailedRequests_ShowTheirMessageAndEachListenerHearsOneReply()
        {
            using Play play = OnBoard();
            // The server now holds task 2 as claimed while the board still offers it. The claim
            // fails with the no-reward toast and shows no panel.
            play.Server.State.FindUser("10001").Tasks[1].TaskState = 2;
            Claim(play, 2);
            play.Do("wait 0.5");
            Assert.Contains("Toast: 该任务没有可领取的奖励", play.Output);
            Assert.False(Shown(Board + "_coinAwardPanel"));
            // Input is back, and the failed claim's listener is gone: one claim, one panel.
            Claim(play, 3);
            play.Do("wait 0.5");
            Assert.Equal("X15", Text(Board + "_coinAwardPanel/Txt"));
            play.Do("wait 2");
            // A forged success reply, broadcast after the real claim completed, must show no
            // panel. This proves the claim listeners were removed once their replies arrived.
            NetResultData stray = new NetResultData { ErrorCode = EERRORCODE.RequestSuccess, ResultData = new System.Collections.Hashtable { { "id", "2" }, { "coin_total", 999 } } };
            BroadcastManager.Broadcast((ushort)TaskMsgId.GetTaskDone, stray);
            Assert.False(Shown(Board + "_coinAwardPanel"));

            // With no network the task list fails and shows the failure content; refresh loads it again.
            play.Do("net none", "click " + Board + "_returnBtn", "wait 0.5", "click UIRoot/UIMainMenu/_btnTask", "wait 0.5");
            Assert.True(Shown(Board + "_getTaskFailContent"));
            Assert.Contains("Toast: 网络连接失败，请检查网络", play.Output);
            // After the network returns, refresh reloads the list, which now shows task 3 as
            // claimed.
            play.Do("net wifi", "click " + Board + "_getTaskFailContent/_refreshTaskBtn", "wait 0.5");
            Assert.False(Shown(Board + "_getTaskFailContent"));
            Assert.Equal("已领取", Item(2).Find("_stateTxt").GetComponent<Text>().text);
        }

        [Fact]
        public void Offline_TapsShowTheNoNetworkToastAndSendNothing()
        {
            using Play play = OnBoard();
            // Each of the three taps gives its own no-network toast and sends no request. The
            // toast text differs from the list-failure one, so only these three are counted.
            play.Do("net none", "click " + Board + "_taskContent/_getAllRewardBtn", "click " + Board + "_headBtn", "click " + Board + "_levelRewardBtn", "wait 0.5");
            Assert.Equal(3, Count(play, "Toast: 网络连接失败，请检查网络设置"));
            Assert.DoesNotContain("get_all_task_reward", play.Output);
            // Nothing was claimed while offline, so claim-all still collects tasks 2 and 3 for 25.
            play.Do("net wifi", "click " + Board + "_taskContent/_getAllRewardBtn", "wait 0.5");
            Assert.Equal("X25", Text(Board + "_coinAwardPanel/Txt"));
        }

        [Fact]
        public void LevelReward_ButtonPulsesAndAReachedLevelsRewardIsClaimedOnce()
        {
            using Play play = OnBoard();
            GameObject btn = Engine.Find(Board + "_levelRewardBtn");
            Assert.Equal("HaveLevelAward", btn.GetComponent<Image>().sprite.name);
            // A scale other than one shows the button is animating while a reward is available.
            Assert.NotEqual(Vector3.one, btn.transform.localScale);
            play.Do("click " + Board + "_levelRewardBtn", "wait 0.5");
            // Opening the level rewards replaces the board, which no longer exists in the scene.
            Assert.Null(Engine.Find("UIRoot/UITask"));
            const string row = "UIRoot/UILevelReward/_scroller/_content/_cellTemplate(Clone)/";
            Assert.Equal("LV:2", Text(row + "_levelTxt"));
            Assert.True(Shown(row + "_btnGet"));
            Assert.True(Engine.Find("UIRoot/UILevelReward/_scroller/_content").transform.GetChild(1).Find("_btnNotGet").gameObject.activeSelf);
            // The reward button is clicked twice, but only one request is sent. Server and client
            // both end at 140, which is the starting 120 plus 20.
            play.Do("click " + row + "_btn", "wait 0.5", "click " + row + "_btn", "wait 0.5");
            Assert.True(Shown(row + "_btnAlreadyGet"));
            Assert.Equal(1, Count(play, "get_level_reward -"));
            Assert.Equal((140, 140), (play.Server.State.FindUser("10001").GameInfo.CoinTotal, ProxyPlayer.Instance.CurrentUserInfo.GameInfo.CoinTotal));
            // Returning from the level rewards rebuilds the board with the claimed state and the
            // new total.
            play.Do("key Escape", "wait 0.5");
            Assert.Equal("NoLevelAward", Engine.Find(Board + "_levelRewardBtn").GetComponent<Image>().sprite.name);
            Assert.Equal("140", Text(Board + "_coinDisplayer/_txtCoin"));
        }

        [Fact]
        public void HeadDress_AnOwnedChoiceIsSavedAndShownAndAnUnownedOneIsNotSent()
        {
            using Play play = OnBoard();
            // OK is pressed before any choice is made, so no head-dress update reaches the server.
            play.Do("click " + Board + "_headBtn", "wait 0.5", "click UIRoot/UIHeadDress/_okBtn", "wait 0.5");
            Assert.DoesNotContain("update_head_dress", play.Output);
            Transform cells = Engine.Find("UIRoot/UIHeadDress/_headDressView/_content").transform;
            // Cell #2 is child index 1. The checks that follow show it selected, then saved and
            // drawn as head dress "3" both in the panel and back on the board.
            play.Do("click UIRoot/UIHeadDress/_headDressView/_content/_cellTemplate(Clone)#2/_btn");
            Assert.True(cells.GetChild(1).Find("_selectedObj").gameObject.activeSelf);
            play.Do("click UIRoot/UIHeadDress/_okBtn", "wait 0.5");
            Assert.Equal("3", play.Server.State.FindUser("10001").GameInfo.HeadDress);
            Assert.Equal("3", Engine.Find("UIRoot/UIHeadDress/_headDisplayer/_headDressImg").GetComponent<Image>().sprite.name);
            play.Do("click UIRoot/UIHeadDress/_returnBtn", "wait 0.5");
            Assert.Equal("3", Engine.Find(Board + "_headDisplayer/_headDressImg").GetComponent<Image>().sprite.name);
            // Coming back from the head-dress panel does not replay the welcome sound.
            Assert.Equal(1, Count(play, "Audio: play sound Welcome"));
        }

        [Fact]
        public void EditUserInfo_ASavedEditRedrawsNameSexAndHead()
        {
            using Play play = OnBoard();
            const string edit = Board + "_editUser/";
            // Types a new name, switches to the women toggle, picks the icon child named "2" and
            // saves. The panel closes and the board and server both hold the new values, with sex
            // stored as 2.
            play.Do("click " + Board + "_editorInfoBtn", "type " + edit + "_nameInput 小红", "toggle " + edit + "_womenToggle on", "click " + edit + "2", "click " + edit + "_okBtn", "wait 0.5");
            Assert.False(Shown(Board + "_editUser"));
            Assert.Equal(("小红", "Women", "2"), (Text(Board + "_nameTxt"), Engine.Find(Board + "_sexImg").GetComponent<Image>().sprite.name, Engine.Find(Board + "_headDisplayer/_headImg").GetComponent<Image>().sprite.name));
            GameServer.User user = play.Server.State.FindUser("10001");
            Assert.Equal(("小红", 2, "2"), (user.UserName, user.UserSex, user.UserIconId));
        }

        [Fact]
        public void Back_ClosesTheEditPanelFirstThenReturnsToTheMainMenu()
        {
            using Play play = OnBoard();
            // While the edit panel is open, Escape closes only that panel and the board stays. A
            // second Escape leaves for the main menu.
            play.Do("click " + Board + "_editorInfoBtn", "key Escape", "wait 0.1");
            Assert.False(Shown(Board + "_editUser"));
            Assert.NotNull(Engine.Find("UIRoot/UITask"));
            play.Do("key Escape", "wait 0.1");
            Assert.Null(Engine.Find("UIRoot/UITask"));
            Assert.NotNull(Engine.Find("UIRoot/UIMainMenu"));
        }
    }
}
