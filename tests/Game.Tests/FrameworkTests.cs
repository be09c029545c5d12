/*
 * Drives scenes through the test harness's Play object and checks results in the scene tree, the
 * captured log (play.Output) and the returned values. Each test opens its own Play in a using
 * block so that it is disposed at the end of the test. Play.Do runs script commands such as waits,
 * clicks and key presses. Several framework singletons and BroadcastManager are used through
 * static access, so tests that register listeners remove them before they finish.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityFramework;
using UnityStandIn;
using Xunit;

namespace Game.Tests
{
    public class FrameworkTests
    {
        [Fact]
        public void TestApplicationPause_LogsStartInvokesUpdatesPauseAndFocus()
        {
            using Play play = new Play("TestApplicationPause");
            // InvokeRepeating(func1, 0, 1) fires at 0, 1, …, 21 seconds during the 21-second wait,
            // which gives the 22 calls counted below. func20 fires once, at 20 seconds.
            play.Do("wait 21", "pause on", "pause off", "focus off", "focus on");
            // The first line of the on-screen log is skipped, and each remaining line keeps only
            // the text after its first run of four spaces, so the comparisons below see bare
            // messages.
            string[] lines = Engine.Find("TestApplicationPause/txt").GetComponent<Text>().text.Split('\n').Skip(1).Select(l => l.Substring(l.IndexOf("    ") + 4)).ToArray();
            Assert.Equal(new[] { "Start", "Invoke(func20,20)", "InvokeRepeating(func1, 0, 1)", "Update" }, lines.Take(4));
            // The count covers every func1 call, including the one made right after Start.
            Assert.Equal(22, lines.Count(l => l == "func1 be called"));
            Assert.Equal(1, lines.Count(l => l == "func20 be called"));
            Assert.Equal(new[] { "OnApplicationPause: pause=True", "OnApplicationPause: pause=False", "OnApplicationFocus: focus=False", "OnApplicationFocus: focus=True" },
                lines.Where(l => l.StartsWith("OnApplication")));
            // The splash is hidden even in this scene, and the harness logs it as a device call.
            Assert.Contains("Device: HideSplash()", play.Output);
        }

        [Fact]
        public void Test_ClickLoadsBothPicturesAndAMissingFileIsReported()
        {
            using Play play = new Play("test");
            // Neither picture exists yet, so the first click must log an exception and leave the
            // big Image without a sprite.
            play.Do("click test/Btn");
            Assert.Contains("Exception", play.Output);
            Assert.Null(Engine.Find("test/Img_Big").GetComponent<Image>().sprite);

            WritePng(Path.Combine(play.DataPath, "test", "big.png"), 1600, 1100);
            WritePng(Path.Combine(play.DataPath, "test", "small.png"), 800, 600);
            play.Do("click test/Btn");
            Assert.Equal(1600, Engine.Find("test/RawImg_Big").GetComponent<RawImage>().texture.width);
            Assert.Equal(600, Engine.Find("test/RawImg_Small").GetComponent<RawImage>().texture.height);
            // The sprite rectangles are smaller than the textures: 1540 is 60 less than the 1600
            // texture width, and 520 is 80 less than the 600 texture height, while the RawImages
            // above keep the full file sizes.
            Assert.Equal(1540, Engine.Find("test/Img_Big").GetComponent<Image>().sprite.rect.width);
            Assert.Equal(520, Engine.Find("test/Img_Small").GetComponent<Image>().sprite.rect.height);
        }

        /// <summary>
        /// Writes a minimal header so the loader has a width and height to read. The directory is
        /// created first because the test data folder may not exist yet.
        /// </summary>
        static void WritePng(string path, int width, int height)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            // Width and height each go in as four bytes, most significant first. For example, 1600
            // becomes 0, 0, 6, 64.
            byte[] png = { 0x89, (byte)'P', (byte)'N', (byte)'G', 13, 10, 26, 10, 0, 0, 0, 13, (byte)'I', (byte)'H', (byte)'D', (byte)'R',
                (byte)(width >> 24), (byte)(width >> 16), (byte)(width >> 8), (byte)width, (byte)(height >> 24), (byte)(height >> 16), (byte)(height >> 8), (byte)height, 8, 6, 0, 0, 0 };
            File.WriteAllBytes(path, png);
        }

        [Theory]
        [InlineData(7, "7")]
        [InlineData(14, "ten 4")]
        [InlineData(305, "3 hundred 0 5")]
        [InlineData(300, "3 hundred")]
        [InlineData(42, "4 ten 2")]
        public void NumberAudioPlayer_PlaysTheSpokenClipsInTurnAndReturnsTheirLength(int number, string spoken)
        {
            using Play play = new Play("Test1");
            // Play returns the total length at once, before any clip is heard. The wait then lets
            // every queued clip start.
            float length = NumberPlayer().Play(number);
            play.Do("wait 5");
            Assert.Equal(spoken.Split(' '), Played(play));
            // The expectation assumes the test layout's clip lengths: ten is 0.6, hundred is 0.8,
            // and digit n is 0.5 + n × 0.1. For example, 305 is spoken as "3 hundred 0 5", which
            // gives 0.8 + 0.8 + 0.5 + 1.0 = 3.1.
            float expected = spoken.Split(' ').Sum(n => n == "ten" ? 0.6f : n == "hundred" ? 0.8f : 0.5f + int.Parse(n) * 0.1f);
            // The lengths are compared to three decimal places, because float sums such as 3.1 are
            // not exact.
            Assert.Equal(expected, length, 3);
        }

        /// <summary>A number player from the test layout, with a clip per digit, ten and hundred.</summary>
        static NumberAudioPlayer NumberPlayer() => Engine.AddToScene(Layout.LoadPrefab(Path.Combine(Engine.ProjectRoot, "tests", "Game.Tests", "Data", "NumberAudioPlayer.json"))).GetComponent<NumberAudioPlayer>();

        /// <summary>
        /// A log line such as "Audio: play sound 7" splits into four words, and the fourth word is
        /// the clip name.
        /// </summary>
        static string[] Played(Play play) => play.Output.Split('\n').Where(l => l.StartsWith("Audio: play sound")).Select(l => l.Split(' ')[3]).ToArray();

        [Fact]
        public void NumberAudioPlayer_ANumberPlayedDuringAnotherStopsItsDigitsStillToCome()
        {
            using Play play = new Play("Test1");
            NumberAudioPlayer player = NumberPlayer();
            player.Play(14);
            // 14 has already started its "ten" clip. Playing 7 straight away cancels the pending
            // "4", so only "7" follows.
            player.Play(7);
            play.Do("wait 5");
            Assert.Equal(new[] { "ten", "7" }, Played(play));
        }

        [Fact]
        public void NumberAudioPlayer_RefusesOneThousand()
        {
            using Play play = new Play("Test1");
            // 1000 is out of range. The player returns zero, logs an error and queues no clip.
            Assert.Equal(0f, NumberPlayer().Play(1000));
            Assert.Contains("Error: ", play.Output);
            Assert.DoesNotContain("Audio: play", play.Output);
        }

        [Fact]
        public void TipWindow_ShowsWhatItWasGivenAndCallsBack()
        {
            using Play play = new Play("Test1");
            string calls = "";
            // No cancel name is put into the intent, so the window must leave out its cancel
            // button.
            UIManager.Instance.OpenUI(TipIntent(() => calls += "ok ", null));
            string screen = play.Dump("UIRoot");
            Assert.Contains("[Text \"登录提示\"]", screen);
            // The content keeps its line break, and the dump shows it as an escaped \n.
            Assert.Contains("[Text \"第一行\\n第二行\"]", screen);
            Assert.DoesNotContain("_btnCancel", screen);
            play.Do("click UIRoot/UITipWindow/_btnOk");
            Assert.Equal("ok ", calls);

            UIIntent intent = TipIntent(() => { }, () => calls += "cancel ");
            // LoadDoneCallback receives the built window, which lets the test read the title the
            // window set from the intent's extras.
            intent.LoadDoneCallback = ui => calls += "loaded:" + ui.transform.Find("_title").GetComponent<Text>().text + " ";
            UIManager.Instance.OpenUI(intent);
            // The cancel click fires the cancel callback. Escape then fires the close callback,
            // which both intents register.
            play.Do("click UIRoot/UITipWindow/_btnCancel", "key Escape");
            Assert.Equal("ok loaded:登录提示 cancel close ", calls);
            UIManager.Instance.CloseUI(EUITYPE.TipWindow);
            // Closing takes effect by the next frame, so a short wait is needed before the window
            // is gone from the tree.
            play.Do("wait 0.1");
            Assert.Null(Engine.Find("UIRoot/UITipWindow"));

            // This local helper closes over calls, so every callback it wires appends to the same
            // string the assertions read.
            UIIntent TipIntent(Callback ok, Callback cancel)
            {
                UIIntent i = new UIIntent(EUITYPE.TipWindow);
                i.PutExtra("title", "登录提示");
                i.PutExtra("content", "第一行\n第二行");
                i.PutExtra("btnOkName", "登录");
                i.PutExtra("btnOkCallback", ok);
                i.PutExtra("btnCloseCallback", (Callback)(() => calls += "close "));
                if (cancel != null)
                {
                    i.PutExtra("btnCancelName", "取消");
                    i.PutExtra("btnCancelCallback", cancel);
                }
                return i;
            }
        }

        [Fact]
        public void LoadingOverlay_StaysAboveLaterScreensAndItsBackKeyAsksToCancel()
        {
            using Play play = new Play("Test1");
            int cancels = 0;
            Callback onCancel = () => cancels++;
            // BroadcastManager is static. The listener is removed at the end of the test so it
            // cannot count broadcasts in later tests.
            BroadcastManager.AddListener(BroadcastType.CancelLoadingUI, onCancel);
            UIBase loading = null;
            UIManager.Instance.OpenUI(EUITYPE.LoadingSimple, ui => loading = ui);
            UIManager.Instance.OpenUI(new UIIntent(EUITYPE.TipWindow));
            // The loading overlay was opened first but stays the last child of UIRoot, so it is
            // drawn above the tip window opened after it.
            Assert.Equal(new[] { "UITipWindow", "UILoadingSimple" }, Engine.Find("UIRoot").transform.Cast<Transform>().Select(t => t.name));
            // With the overlay on top, Escape is sent to the overlay, and the overlay broadcasts
            // CancelLoadingUI once.
            play.Do("key Escape");
            Assert.Equal(1, cancels);
            UIManager.Instance.CloseUI(loading);
            play.Do("key Escape");
            // Once the overlay is closed, Escape no longer broadcasts, so the count stays at one.
            Assert.Equal(1, cancels);
            Assert.Null(Engine.Find("UIRoot/UILoadingSimple"));
            BroadcastManager.RemoveListener(BroadcastType.CancelLoadingUI, onCancel);
        }

        [Fact]
        public void Broadcast_ListenerMayRemoveItselfWhileBeingCalled()
        {
            // No Play is created, because the broadcast path needs no scene. Event id 9999 is used
            // only by this test.
            string heard = "";
            Callback<int> second = n => heard += "b" + n;
            Callback<int> first = null;
            first = n =>
            {
                heard += "a" + n;
                // The listener removes itself while it is being called. The assertion shows the
                // other listener still hears the same broadcast, and that the removed listener
                // never hears the next one.
                BroadcastManager.RemoveListener(9999, first);
            };
            BroadcastManager.AddListener(9999, first);
            BroadcastManager.AddListener(9999, second);
            BroadcastManager.Broadcast(9999, 1);
            BroadcastManager.Broadcast(9999, 2);
            BroadcastManager.RemoveListener(9999, second);
            Assert.Equal("a1b1b2", heard);
        }
    }
}
