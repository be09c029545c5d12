using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using ResourcePackage;
using UnityEngine.UI;
using UnityFramework;
using UnityStandIn;
using Xunit;

namespace Game.Tests
{
    public class StartTests
    {
        static string Text(string path) => Engine.Find(path).GetComponent<Text>().text;

        [Fact]
        public void Game_StartsToTheMainMenuWithTheSavedUsersCoins_EvenAfterARunThatQuitAtOnce()
        {
            string data;
            using (Play first = new Play("GameManager", server: true))
            {
                first.Do("wait 1");
                // Before any sign-in the menu shows 0 coins.
                Assert.Equal("0", Text("UIRoot/UIMainMenu/_txtCoin"));
                LoginManager.Instance.OpenLoginPage();
                first.Do("wait 1");
                // Quit keeps the folder, so its PlayerPrefs.json can be checked and reused by the
                // later runs.
                data = first.Quit();
            }
            Assert.Contains("LocalUserInfo", File.ReadAllText(Path.Combine(data, "PlayerPrefs.json")));
            // A new process holds no user until the start restores the saved one; this run quits before that.
            typeof(ProxyPlayer).GetField("_instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            // This run quits immediately; the last run must still show the saved user's 120 coins,
            // so a run that quits at once must not wipe the saved user.
            using (Play quick = new Play("GameManager", server: true, dataPath: data))
                quick.Quit();
            using Play play = new Play("GameManager", server: true, dataPath: data);
            play.Do("wait 1");
            Assert.Equal("120", Text("UIRoot/UIMainMenu/_txtCoin"));
            Assert.Contains("Audio: play music CommonBgm", play.Output);
        }

        [Fact]
        public void SignIn_TheUserComesFromTheServer()
        {
            using Play play = new Play("GameManager", server: true);
            play.Do("wait 1");
            LoginManager.Instance.OpenLoginPage();
            play.Do("wait 1");
            UserAccountInfo user = ProxyPlayer.Instance.CurrentUserInfo;
            Assert.True(ProxyPlayer.Instance.IsLogin);
            Assert.Equal("小明", user.UserName);
            Assert.Equal((120, 2, 10, ""), (user.GameInfo.CoinTotal, user.GameInfo.UserLevel, user.GameInfo.EXP, user.GameInfo.HeadDress));
        }

        [Fact]
        public void DealLoginException_SignsInAgainOnLoginErrorsOnly()
        {
            using Play play = new Play("GameManager", server: true);
            play.Do("wait 1");
            // LoginFailed is not handled and leaves the player signed out, while LoginExpired and
            // PAuthInvalid return true and sign in again within a second.
            Assert.False(LoginManager.Instance.DealLoginException(EERRORCODE.LoginFailed));
            Assert.False(ProxyPlayer.Instance.IsLogin);
            Assert.True(LoginManager.Instance.DealLoginException(EERRORCODE.LoginExpired));
            play.Do("wait 1");
            Assert.True(ProxyPlayer.Instance.IsLogin);
            Assert.True(LoginManager.Instance.DealLoginException(EERRORCODE.PAuthInvalid));
            play.Do("wait 1");
            Assert.True(ProxyPlayer.Instance.IsLogin);
        }

        [Fact]
        public void ResultData_ReadsTheServersCodesAndGivesNetErrorWithoutAReply()
        {
            using Play play = new Play("GameManager", server: true);
            play.Do("wait 1");
            // A null reply is read as NetError.
            Assert.Equal(EERRORCODE.NetError, CmdRequestData.GetResultData(null, false).ErrorCode);
            HttpHandle reply = null;
            // A wrong password makes the server answer LoginFailed with a non-empty message; the
            // callback stores the handle for GetResultData.
            NetworkManager.Instance.SendCmd("login", new Dictionary<string, string> { { "mobile", "13800000000" }, { "password", "bad" } }, h => reply = h);
            play.Do("wait 0.1");
            NetResultData result = CmdRequestData.GetResultData(reply, false);
            Assert.Equal(EERRORCODE.LoginFailed, result.ErrorCode);
            Assert.False(string.IsNullOrEmpty(result.Msg));
        }

        [Fact]
        public void Encodings_RoundTripWithTheServer()
        {
            using Play play = new Play("TestEditorTools", server: true);
            play.Do("menu TestEditorTools PrintPauth");
            // Single requires exactly one line starting with "Error: ", and Substring(7) drops
            // that 7-character prefix.
            string printed = play.Output.Split('\n').Single(l => l.StartsWith("Error: ")).Substring(7).Trim();
            const string plain = "USER_ID|DEVICE_ID_PLACEHOLDER|mobile|new_user|TIMESTAMP|SIGNATURE_PLACEHOLDER";
            // The same printed text must decode to the same plain string both through the server's
            // codec and through the client's Decode.
            Assert.Equal(plain, play.Server.Codec.Decrypt(printed));
            Assert.Equal(plain, CmdRequestData.Decode(printed));
            // Input that is not valid base64, such as one containing '*', decodes to an empty
            // string.
            Assert.Equal("", CmdRequestData.Decode("not*base64"));
        }

        [Fact]
        public void HotUpdateDownload_ChecksTheMd5RetriesFourTimesAndFailsAtOnceOnATransferError()
        {
            using Play play = new Play("GameManager", server: true);
            play.Do("wait 1");
            string url = ConfigManager.Instance.ServerUrl + "hot/audio/bgm/MathCityBgm.wav";
            string md5 = ResourcesHotUpdateManager.GetFileHashCodeByMD5(Path.Combine(Engine.ProjectRoot, "Assets", "ResourcesHot", "audio", "bgm", "MathCityBgm.wav"));
            string save = ResourcesHotUpdateManager.Instance.HotUpdatePath + "/test/MathCityBgm.wav";

            // The expected hash is given in upper case, so a successful download shows the MD5
            // comparison ignores case; no copy may be left in DownloadCache.
            ResourcesHotUpdateDownloadItem good = Download(url, md5.ToUpper(), save);
            Assert.True(good.DownLoadSuccess);
            Assert.Equal(md5, ResourcesHotUpdateManager.GetFileHashCodeByMD5(save));
            Assert.False(File.Exists(ResourcesHotUpdateManager.Instance.HotUpdatePath + "/DownloadCache/MathCityBgm.wav"));

            File.Delete(save);
            int before = play.Output.Split('\n').Count(l => l.StartsWith("进行资源下载"));
            // A wrong hash fails five times, one try and four retries, each printing one download
            // line, and leaves no file at the save path.
            ResourcesHotUpdateDownloadItem bad = Download(url, "00", save);
            Assert.Equal((false, 5), (bad.DownLoadSuccess, bad.FailTimes));
            Assert.Equal(5, play.Output.Split('\n').Count(l => l.StartsWith("进行资源下载")) - before);
            Assert.False(File.Exists(save));

            ResourcesHotUpdateDownloadItem missing = Download(ConfigManager.Instance.ServerUrl + "hot/none.wav", md5, save);
            // A file the server lacks fails on the first try with no retries.
            Assert.Equal((false, 1), (missing.DownLoadSuccess, missing.FailTimes));

            ResourcesHotUpdateDownloadItem Download(string from, string expected, string to)
            {
                ResourcesHotUpdateDownloadItem item = new ResourcesHotUpdateDownloadItem(from, "MathCityBgm.wav", to);
                item.PackageMD5 = expected;
                int calls = 0;
                // Each download must finish with exactly one callback within the 0.5 s waited,
                // whether it succeeds or fails.
                item.FinishCallback = i => calls++;
                item.BeginDownload();
                play.Do("wait 0.5");
                Assert.Equal(1, calls);
                return item;
            }
        }

        [Fact]
        public void ResourceHotUpdateInfo_ReadsBackWhatItWrote()
        {
            using Play play = new Play("Test1");
            ResourceHotUpdateInfo info = new ResourceHotUpdateInfo();
            info.WildcardPath = play.DataPath + "/info";
            info.VersionCode = "7";
            ResourceHotUpdateItemInfo item = new ResourceHotUpdateItemInfo(new System.Collections.Hashtable { { "Name", "audio/bgm/a.wav" }, { "MD5", "ab12" } });
            info.ItemList.Add(item);
            info.WriteResourceInfo();
            // Reads the info file from the folder it was written to, under InfoFileName.
            ResourceHotUpdateInfo read = new ResourceHotUpdateInfo(File.ReadAllText(Path.Combine(info.WildcardPath, ResourceHotUpdateInfo.InfoFileName)));
            Assert.Equal((info.WildcardPath, "7"), (read.WildcardPath, read.VersionCode));
            Assert.Equal(("audio/bgm/a.wav", "ab12"), (read.ItemList.Single().Name, read.ItemList.Single().MD5));

            ResourceHotUpdateInfo empty = new ResourceHotUpdateInfo("");
            // An empty string yields null path and version and an empty item list.
            Assert.Equal((null, null, 0), (empty.WildcardPath, empty.VersionCode, empty.ItemList.Count));
        }

        [Fact]
        public void UpdateRes_DownloadsTheCommonResourcesAndCloses()
        {
            using Play play = new Play("GameManager", server: true);
            play.Do("wait 0.1");
            // The update screen is up at 0.1 s and gone a second later, with the common audio file
            // in the hot-update folder.
            Assert.NotNull(Engine.Find("UIRoot/UIUpdateRes"));
            play.Do("wait 1");
            Assert.Null(Engine.Find("UIRoot/UIUpdateRes"));
            Assert.True(File.Exists(ResourcesHotUpdateManager.Instance.HotUpdatePath + "/audio/bgm/MathCityBgm.wav"));
        }

        [Fact]
        public void ExperienceTip_ShowsTheTrialsEndOnceAndOnlyItsCloseButtonClosesIt()
        {
            using Play play = new Play("GameManager", server: true);
            play.Do("wait 1");
            LoginManager.Instance.OpenLoginPage();
            play.Do("wait 1");
            // The expected date is built from the same Unix-seconds value in local time, so the
            // check holds under whatever time zone Play chose.
            Assert.Equal("课程有效期至：" + System.DateTimeOffset.FromUnixTimeSeconds(1914336000).LocalDateTime.ToString("yyyy.MM.dd"), Text("UIRoot/UIExperienceActivate/_txtDueDate"));
            // Escape does not close the tip; only its close button does, and that close is
            // recorded on the server.
            play.Do("key Escape");
            Assert.NotNull(Engine.Find("UIRoot/UIExperienceActivate"));
            play.Do("click UIRoot/UIExperienceActivate/_btnClose", "wait 0.1");
            Assert.Null(Engine.Find("UIRoot/UIExperienceActivate"));
            Assert.True(play.Server.State.FindUser("10001").GameInfo.ExperienceOpened);
            LoginManager.Instance.OpenLoginPage();
            play.Do("wait 1");
            // With the tip marked as opened, signing in again does not show it.
            Assert.Null(Engine.Find("UIRoot/UIExperienceActivate"));
        }
    }
}
