/*
 * Runs scenes through the Play driver and checks what they log, where objects end up and what they
 * show. Each test opens a Play for one scene and feeds it commands such as waits, clicks, typed
 * text, toggles and keys. It then reads engine objects found by path, the accumulated Output, or a
 * Dump. The first class covers three small scenes. The second drives the editor launch panel and
 * the FunnyTest scene, most of them with server: true. Every Play is disposed by a using
 * declaration when its test ends.
 */
using System.Text.RegularExpressions;
using UnityEngine;
using UnityStandIn;
using Xunit;

namespace Game.Tests
{
    public class DevSceneTests
    {
        [Fact]
        public void Test1_LogsTheLifecycleInOrder()
        {
            using Play play = new Play("Test1");
            play.Do("wait 0.5", "quit");
            // Quitting after half a second must give exactly these four lines in this order, so
            // any extra line the scene logs breaks the test.
            Assert.Equal(new[] { "OnEnable", "Start", "OnDisable", "OnDestroy" }, play.Output.Trim().Split('\n'));
        }

        [Fact]
        public void TestFloatAnima_GoesLinearlyToMinusEightAndBackForEver()
        {
            using Play play = new Play("TestFloatAnima");
            Transform t = Engine.Find("TestFloatAnima").transform;
            // Samples are taken once a second. Moving linearly between 0 and -8 at 4 units per
            // second gives -4 at 1 s, -8 at 2 s, -4 at 3 s, 0 at 4 s, and so on; each sample may
            // be off by 0.2.
            float[] expected = { -4, -8, -4, 0, -4, -8 };
            foreach (float y in expected)
            {
                play.Do("wait 1");
                Assert.InRange(t.localPosition.y, y - 0.2f, y + 0.2f);
            }
            // At 6 s the y is within 0.2 of -8, so Dump prints it as -7.8 and up or as -8.x, which
            // the digit class [78] allows.
            Assert.Matches(new Regex(@"TestFloatAnima pos=\(0, -[78]\.\d+, 0\)"), play.Dump());
        }

        [Fact]
        public void UIRotate_TweensChildrenToTheirSlotsAndTurnsTheOrder()
        {
            using Play play = new Play("UIRotate");
            play.Do("wait 1");
            // After the tween the children a, b and c sit at x -300, 0 and 300, and a, in the left
            // slot, is scaled to 0.8.
            Assert.Equal(new[] { -300f, 0f, 300f }, Xs());
            Assert.Equal(0.8f, Engine.Find("UIRotate/a").transform.localScale.x, 3);

            // Key D moves every child one slot right and wraps the rightmost to the left: a
            // reaches the middle and returns to scale 1.
            play.Do("key D", "wait 1");
            Assert.Equal(new[] { 0f, 300f, -300f }, Xs());
            Assert.Equal(1f, Engine.Find("UIRotate/a").transform.localScale.x, 3);

            // The menu command turns the order one more slot in the same way.
            play.Do("menu UIRotate Next", "wait 1");
            Assert.Equal(new[] { 300f, -300f, 0f }, Xs());
        }

        static float[] Xs()
        {
            float[] xs = new float[3];
            for (int i = 0; i < 3; i++)
                xs[i] = (float)System.Math.Round(Engine.Find("UIRotate/" + "abc"[i]).transform.position.x, 1);
            return xs;
        }
    }
}

namespace Game.Tests
{
    using System.Linq;
    using UnityEngine.UI;

    public class EditorAndFunnyTests
    {
        const string Panel = "EditorGameTest/";

        static Text Txt(string path) => Engine.Find(path).GetComponent<Text>();

        /// <summary>
        /// Opens the launch panel with the server and gives it 0.5 s to initialise; the caller owns
        /// the returned Play and must dispose it.
        /// </summary>
        static Play Editor()
        {
            Play play = new Play("EditorGameTest", server: true);
            play.Do("wait 0.5");
            return play;
        }

        [Fact]
        public void EditorGameTest_InitialisesSignsInTheTestAccountAndLeavesNoOverlay()
        {
            using Play play = Editor();
            Assert.True(ProxyPlayer.Instance.IsLogin);
            Assert.Contains("Device: HideSplash()", play.Output);
            Assert.Equal(0, Engine.Find("UIRoot").transform.childCount);
        }

        [Fact]
        public void EditorGameTest_StartsTheTypedGameOrTheDefaultsAndShowsThePanelAgainWhenItQuits()
        {
            using Play play = Editor();
            // The typed values show up in the begin line as game 35, level id 12, index 3 and
            // guide True. While the game runs the panel is hidden; the back button removes
            // UIGameCommon and Game and shows the panel again.
            play.Do("type " + Panel + "_levelId 12", "type " + Panel + "_gameId 35", "type " + Panel + "_levelIndex 3", "toggle " + Panel + "_needRookieGuide on", "click " + Panel + "_btnStart");
            Assert.Contains("Game 35 begins: Test 12, level 3, guide True", play.Output);
            Assert.False(Engine.Find("EditorGameTest").activeSelf);
            Assert.NotNull(Engine.Find("UIRoot/UIGameCommon"));
            play.Do("click UIRoot/UIGameCommon/_btnBack", "wait 0.1");
            Assert.True(Engine.Find("EditorGameTest").activeSelf);
            Assert.Null(Engine.Find("UIRoot/UIGameCommon"));
            Assert.Null(Engine.Find("Game"));

            // A type command with no value leaves the fields empty, so the start uses the defaults
            // in the expected line: game 10004, level 1, index 1.
            play.Do("type " + Panel + "_levelId", "type " + Panel + "_gameId", "type " + Panel + "_levelIndex", "click " + Panel + "_btnStart");
            Assert.Contains("Game 10004 begins: Test 1, level 1, guide True", play.Output);
            for (int i = 0; i < 5; i++)
                play.Do("click Game/_btnRight");
            play.Do("wait 0.1");
            Assert.True(Engine.Find("EditorGameTest").activeSelf);

            // A level index that is not a number logs a FormatException and starts no game, so the
            // panel stays up.
            play.Do("type " + Panel + "_levelIndex x", "click " + Panel + "_btnStart");
            Assert.Contains("FormatException", play.Output);
            Assert.True(Engine.Find("EditorGameTest").activeSelf);

            play.Do("click " + Panel + "_btn1");
            Assert.Contains("Game 7 begins: Test 1, level 1, guide True", play.Output);
        }

        [Fact]
        public void EditorGameTest_DiyDrawsTheTypedDressOnItsLandFromAFreshDataFolder()
        {
            using Play play = Editor();
            // In 3||5 the empty middle entry makes no image, yet 5 still lands on index 2, so
            // image indexes follow positions in the list.
            play.Do("type " + Panel + "_house 1", "type " + Panel + "_roof 2", "type " + Panel + "_decorate 3||5", "click " + Panel + "_diy");
            string land = play.Dump(Panel + "landItem");
            Assert.Contains("_houseImg [Image House_1]", land);
            Assert.Contains("_roofImg [Image Roof_2]", land);
            Assert.Contains("_decorateImg0 [Image Decorate_3]", land);
            Assert.DoesNotContain("_decorateImg1", land);
            Assert.Contains("_decorateImg2 [Image Decorate_5]", land);
        }

        [Fact]
        public void FunnyTest_ToastTipWindowAndScreensEscapeClosesThemAndUploadLogsTheReply()
        {
            using Play play = new Play("FunnyTest", server: true);
            // The first click, with nothing typed, shows the default text. The typed text holds a
            // backslash and an n rather than a newline: the toast logs it as typed, while the tip
            // window below shows a real line break.
            play.Do("click FunnyTest/_btnToast", "type FunnyTest/_content 一\\n二", "click FunnyTest/_btnToast");
            Assert.Contains("Toast: 通用Toast测试", play.Output);
            Assert.Contains("Toast: 一\\n二", play.Output);

            play.Do("type FunnyTest/_title 标题", "type FunnyTest/_ok 好", "click FunnyTest/_btnWindow");
            Assert.Equal("一\n二", Txt("UIRoot/UITipWindow/_content").text);
            Assert.Equal("好", Txt("UIRoot/UITipWindow/_btnOk/Text").text);
            // With no cancel text typed the window has no cancel button; once a cancel text is
            // typed, the next window shows it.
            Assert.False(Engine.Find("UIRoot/UITipWindow/_btnCancel").activeSelf);
            play.Do("click UIRoot/UITipWindow/_btnOk", "type FunnyTest/_cancel 不要", "click FunnyTest/_btnWindow");
            Assert.True(Engine.Find("UIRoot/UITipWindow/_btnCancel").activeSelf);
            play.Do("click UIRoot/UITipWindow/_btnCancel", "wait 0.1");
            Assert.Null(Engine.Find("UIRoot/UITipWindow"));

            // Four screens are opened, and a single Escape plus a short wait closes them all.
            play.Do("click FunnyTest/_btnUpdateRes", "click FunnyTest/_btnLoading", "click FunnyTest/_btnLoadingSimple", "click FunnyTest/_btnLoadingGame");
            Assert.Equal("5/15", Txt("UIRoot/UITeachGameOver/_expDisplayer/_txtEXP").text);
            Assert.Equal("数数", Txt("UIRoot/UILoadingGame/_txtName").text);
            play.Do("key Escape", "wait 0.1");
            Assert.Equal(0, Engine.Find("UIRoot").transform.childCount);

            // With no text typed, the test button logs a FormatException; with 25 typed, the reply
            // with code 101 is logged.
            play.Do("click FunnyTest/_btnTest");
            Assert.Contains("FormatException", play.Output);
            play.Do("type FunnyTest/_text 25", "click FunnyTest/_btnTest", "wait 0.1");
            Assert.Contains("接口回调：{\"code\":101", play.Output);
        }

        [Fact]
        public void FunnyTest_UPrintsEveryTeachLevelAndEveryExerciseWithGameData()
        {
            using Play play = new Play("FunnyTest");
            play.Do("key U");
            string[] lines = play.Output.Split('\n').Where(l => l.StartsWith("teach-") || l.StartsWith("exercise-")).ToArray();
            Assert.Equal("teach-1-101-1,核心教学-认识数字-数一数-第1关", lines[0]);
            // There is one teach line per level, so their count must equal the levels summed over
            // every lesson of every module.
            Assert.Equal(ProxyGame.Instance.GetAllTeachModuleInfo().Sum(m => m.Lessons.Sum(l => l.Levels.Length)), lines.Count(l => l.StartsWith("teach-")));
            Assert.Equal(new[] { "exercise-1,挑战练习-数字排队", "exercise-2,挑战练习-比大小" }, lines.Where(l => l.StartsWith("exercise-")));
        }
    }
}
