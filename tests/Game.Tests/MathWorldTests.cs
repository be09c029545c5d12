/*
 * Runs the math world screens, from the city list through the city map to the DIY editor, against
 * the harness's fake game server. Each test seeds user 10001 on that server through Open, then
 * drives the screens with clicks, drags, touches and key presses. Results are checked in three
 * places: the scene tree under UIRoot, the server's stored user state, and the captured log of
 * requests, toasts and sounds. Helpers locate the city ring's front item and move list cells onto
 * the dress panel's slots.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MathWorld;
using UnityEngine;
using UnityEngine.UI;
using UnityStandIn;
using Xunit;
using User = GameServer.User;

namespace Game.Tests
{
    public class MathWorldTests
    {
        /// <summary>
        /// These are path prefixes for the three math world screens, which all sit under UIRoot.
        /// </summary>
        const string List = "UIRoot/UIMathWorldCityList/", Map = "UIRoot/UIMathWorldCityMap/", Diy = "UIRoot/UIMathWorldDIY/";

        /// <summary>Starts the game, seeds the test user, signs in and opens the math world from the main menu.</summary>
        static Play Open(Action<User> seed = null, bool login = true, bool guideDone = true)
        {
            Play play = new Play("GameManager", server: true);
            User user = play.Server.State.FindUser("10001");
            user.GameInfo.ExperienceOpened = true;
            seed?.Invoke(user);
            play.Do("wait 1");
            if (login)
                LoginManager.Instance.OpenLoginPage();
            if (guideDone)
                PlayerPrefs.SetInt("MathWorldGuideKey", 1);
            play.Do("wait 1", "click UIRoot/UIMainMenu/_btnMathWorld", "wait 1.5");
            return play;
        }

        /// <summary>City 1 unlocked, land 1 with house 1 when dressed.</summary>
        static Action<User> City1(bool dressed = false) => user =>
        {
            user.GameInfo.UnlockCityIds.Add("1");
            if (dressed)
                user.Cities["1"] = new Dictionary<string, GameServer.Land> { { "1", new GameServer.Land { LandId = "1", HouseId = "1" } } };
        };

        static Play OpenLand(string land, Action<User> seed)
        {
            Play play = Open(seed);
            play.Do("click " + List + "Ring/City1/_btn", "wait 2", "click " + Map + "City1(Clone)/Land" + land + "/_btn", "wait 0.5");
            return play;
        }

        static GameObject Find(string path) => Engine.Find(path);
        static bool Shown(string path) => Find(path) != null && Find(path).activeInHierarchy;
        static string Text(string path) => Find(path).GetComponent<Text>().text;
        /// <summary>
        /// The front city is the ring item lying within one unit of slot P0. Single throws if no
        /// item is there or if more than one is.
        /// </summary>
        static string Front() => Find(List + "Ring").GetComponentsInChildren<CityChooseItem>()
            .Single(c => Vector2.Distance(c.transform.position, Find(List + "Ring/P0").transform.position) < 1).name;
        static void Opened(Play play, string screen) => Assert.NotNull(Find("UIRoot/UI" + screen));

        /// <summary>A finger drags the list's cell onto the target.</summary>
        static void Drag(Play play, string list, int cell, string target)
        {
            Transform from = Find(Diy + "_dressListParent/" + list + "List/_content").transform.GetChild(cell);
            Vector3 to = Find(Diy + "_dressPanel/" + target).transform.position;
            Inject.Touch(from.gameObject, to.x - from.position.x, to.y - from.position.y);
            play.Do("wait 0.2");
        }

        /// <summary>
        /// Reads a text child of a list cell. The cell is found by its position in the list, and
        /// its name is then used to build the path.
        /// </summary>
        static string Cell(string list, int cell, string part) =>
            Text(Diy + "_dressListParent/" + list + "List/_content/" + Find(Diy + "_dressListParent/" + list + "List/_content").transform.GetChild(cell).name + "/" + part);

        [Fact]
        public void CityList_PutsTheFirstWaitingCityInFrontElseTheLastDressedOne_StateOrder()
        {
            using (Play play = Open())
            {
                Assert.Equal("City1", Front());
                // With no seed, city 1 is waiting to be unlocked, city 2 is behind a lock, and
                // city 4 shows as in development.
                Assert.True(Shown(List + "Ring/City1/_waitUnLock") && Shown(List + "Ring/City2/_lock") && Shown(List + "Ring/City4/_develop"));
            }
            // Unlocked on the server beats the level; in development beats both.
            using (Play play = Open(user => { user.GameInfo.UnlockCityIds.AddRange(new[] { "1", "3", "4" }); user.GameInfo.LastDressCityId = "3"; }))
            {
                // With cities 1, 3 and 4 unlocked on the server, the last dressed city, 3, comes
                // to the front instead of a waiting city.
                Assert.Equal("City3", Front());
                Assert.False(Shown(List + "Ring/City3/_lock") || Shown(List + "Ring/City1/_waitUnLock"));
                // City 4 is unlocked on the server but still shows as in development.
                Assert.True(Shown(List + "Ring/City4/_develop"));
            }
        }

        [Fact]
        public void CityList_DragTurnsTheRingAndSnaps_OnlyTheFrontLockedCityShowsTheLevelTip()
        {
            using Play play = Open();
            // Dragging the ring 500 to the left brings city 2 to the front.
            play.Do("drag " + List + " -500 0", "wait 0.5");
            Assert.Equal("City2", Front());
            // A city that is not in front does not show the level tip when tapped.
            play.Do("click " + List + "Ring/City1/_btn", "wait 0.2");
            Assert.Null(Find("UIRoot/UITipWindow"));
            play.Do("click " + List + "Ring/City2/_btn", "wait 0.2");
            Assert.Equal("等级不够哦，快去学习吧", Text("UIRoot/UITipWindow/_content"));
            // A 1300 drag to the left ends with city 1 in front again, so the ring wraps around.
            play.Do("click UIRoot/UITipWindow/_btnClose", "drag " + List + " -1300 0", "wait 0.5");
            Assert.Equal("City1", Front());
            // Confirming the level tip leaves the math world for the teaching level screen.
            play.Do("drag " + List + " -500 0", "wait 0.5", "click " + List + "Ring/City2/_btn", "wait 0.2", "click UIRoot/UITipWindow/_btnOk", "wait 0.2");
            Opened(play, "TeachLevelChoose");
            Assert.Null(Find("UIRoot/UIMathWorldCityList"));
        }

        [Fact]
        public void CityList_WaitingCityIsUnlockedOnTheServerAnimatedCheckedAndEntered()
        {
            using Play play = Open();
            // Tapping the waiting city first plays its unlock animation. The map opens only after
            // the server unlock and the resource loading.
            play.Do("click " + List + "Ring/City1/_btn", "wait 0.2");
            Assert.True(Shown(List + "Ring/City1/_unlockAnimator"));
            play.Do("wait 3");
            Assert.NotNull(Find(Map + "City1(Clone)"));
            Assert.Null(Find("UIRoot/UIMathWorldCityList"));
            User user = play.Server.State.FindUser("10001");
            Assert.Equal(new[] { "1" }, user.GameInfo.UnlockCityIds);
            // Unlocking city 1 on the server grants one decorate item "6" and marks it as new.
            Assert.Equal((1, "6"), (user.Dresses["Decorate"]["6"], user.NewTags["Decorate"].Single()));
            Assert.Contains("hot/mathworld/dressasset/DressProvider.json -> 200", play.Output);
        }

        [Fact]
        public void CityList_BackWhileTheCitysResourcesDownloadCancelsEnteringIt()
        {
            using Play play = Open();
            play.Do("click " + List + "Ring/City1/_btn");
            // The loop polls for up to 150 × 0.03 = 4.5 seconds, until the dress asset download
            // has started, so that Escape lands while the city is still loading.
            for (int i = 0; i < 150 && !play.Output.Contains("mathworld/dressasset"); i++)
                play.Do("wait 0.03");
            play.Do("key Escape", "wait 2");
            Assert.Null(Find("UIRoot/UILoadingSimple"));
            Assert.Null(Find("UIRoot/UIMathWorldCityMap"));
            // The cancel does not block a retry: a second tap loads the city and opens the map.
            play.Do("click " + List + "Ring/City1/_btn", "wait 3");
            Assert.NotNull(Find(Map + "City1(Clone)"));
        }

        [Fact]
        public void CityList_UnlockedCityOpensItsMapDrawnFromTheArchive_BackReturnsToTheList()
        {
            using Play play = Open(City1(dressed: true));
            play.Do("click " + List + "Ring/City1/_btn", "wait 2");
            // The dressed map is drawn from the archive request, which the log shows returning 0.
            Assert.Contains("math_city_archive -> 0", play.Output);
            Assert.Equal("House_1", Find(Map + "City1(Clone)/Land1/_houseImg").GetComponent<Image>().sprite.name);
            Assert.False(Shown(Map + "City1(Clone)/Land2/_houseImg"));
            play.Do("click " + Map + "_returnBtn", "wait 1.5");
            Assert.Null(Find("UIRoot/UIMathWorldCityMap"));
            Assert.Equal("City1", Front());
        }

        [Fact]
        public void CityList_InDevelopmentOfflineAndGuestTaps()
        {
            using (Play play = Open())
            {
                // Dragging right brings city 4 to the front, and tapping it gives the
                // in-development toast.
                play.Do("drag " + List + " 500 0", "wait 0.5", "click " + List + "Ring/City4/_btn");
                Assert.Contains("Toast: 正在努力开发中", play.Output);
                play.Do("net none", "drag " + List + " -500 0", "wait 0.5", "click " + List + "Ring/City1/_btn", "wait 0.2");
                Assert.Contains("Toast: 网络连接失败，请检查网络设置", play.Output);
                // With no network, tapping the waiting city shows the connection toast and never
                // sends the unlock request.
                Assert.DoesNotContain("math_unlock_city", play.Output);
            }
            using (Play play = Open(login: false))
            {
                play.Do("click " + List + "Ring/City1/_btn", "wait 0.2");
                // A guest tapping a city is shown the login tip. Its OK button signs in, and
                // afterwards the city opens normally.
                Assert.Equal("登录提示", Text("UIRoot/UITipWindow/_title"));
                play.Do("click UIRoot/UITipWindow/_btnOk", "wait 1.5");
                Assert.True(ProxyPlayer.Instance.IsLogin);
                Assert.Null(Find("UIRoot/UITipWindow"));
                play.Do("click " + List + "Ring/City1/_btn", "wait 3");
                Assert.NotNull(Find(Map + "City1(Clone)"));
            }
        }

        [Fact]
        public void Guide_FirstVisitGoesFromTheListToCity1sMapAndDiyAndBackToTheList()
        {
            using Play play = Open(guideDone: false);
            List<string> screens = new List<string>();
            bool housePlaced = false;
            // The loop samples the top screen, the last child of UIRoot, once a second for 40
            // seconds. It records each new math world screen only when that screen differs from
            // the last one recorded, so repeats in a row are collapsed.
            for (int i = 0; i < 40; i++)
            {
                play.Do("wait 1");
                string top = Find("UIRoot").transform.GetChild(Find("UIRoot").transform.childCount - 1).name;
                if (top.StartsWith("UIMathWorld") && screens.LastOrDefault() != top)
                    screens.Add(top);
                housePlaced |= Shown(Diy + "_dressPanel/_houseImg");
            }
            Assert.Equal(new[] { "UIMathWorldCityList", "UIMathWorldCityMap", "UIMathWorldDIY", "UIMathWorldCityMap", "UIMathWorldCityList" }, screens);
            Assert.True(housePlaced);
            Assert.Equal(1, PlayerPrefs.GetInt("MathWorldGuideKey"));
            // The guide places a house during the DIY step but uploads nothing, so the server
            // holds no cities afterwards.
            Assert.Empty(play.Server.State.FindUser("10001").Cities);
            Assert.Equal("City1", Front());
        }

        [Fact]
        public void CityMap_LandTapFetchesTheCountsForDiy_ACityCompletedSinceEnteringIsCelebrated()
        {
            using Play play = OpenLand("2", City1(dressed: true));
            // Tapping a land fetches the item counts. The log shows that request returning 0
            // before the DIY screen is used.
            Assert.Contains("math_dress_asset -> 0", play.Output);
            Assert.False(Shown(Diy + "_dressPanel/_houseImg"));
            Drag(play, "House", 0, "_houseConstituency");
            play.Do("click " + Diy + "_dressPanel/_okBtn", "wait 0.5", "click " + Diy + "_returnBtn", "wait 1");
            Assert.Equal("House_1", Find(Map + "City1(Clone)/Land2/_houseImg").GetComponent<Image>().sprite.name);
            // The completion clip plays after returning from DIY to the map with land 2 now built.
            Assert.Contains("Audio: play sound _completionClip", play.Output);
        }

        [Fact]
        public void Diy_OkBuysTheShortfallThenUploadsTheLand()
        {
            using Play play = OpenLand("1", City1());
            // This land starts without a house, so the OK button appears once a house has been
            // placed.
            Drag(play, "House", 0, "_houseConstituency");
            Assert.True(Shown(Diy + "_dressPanel/_okBtn"));
            play.Do("click " + Diy + "_dressPanel/_okBtn", "wait 0.5", "click " + Diy + "_tagParent/DecorateTag/Btn");
            Drag(play, "Decorate", 0, "_decorateConstituency0");
            Drag(play, "Decorate", 0, "_decorateConstituency1");
            play.Do("click " + Diy + "_dressPanel/_okBtn", "wait 0.5");
            User user = play.Server.State.FindUser("10001");
            // The user starts with 120 coins. One house at 30 and two ornaments at 5 each leave
            // 120 − 30 − 10 = 80, and the screen shows the same total.
            Assert.Equal(120 - 30 - 2 * 5, user.GameInfo.CoinTotal);
            Assert.Equal("80", Text(Diy + "_coinDisplayer/_txtCoin"));
            GameServer.Land land = user.Cities["1"]["1"];
            Assert.Equal(("1", "1", "1"), (land.HouseId, land.Decorate["1"], land.Decorate["2"]));
            // The items are bought and then used on the land, so the stored counts go back to
            // zero.
            Assert.Equal((0, 0), (user.Dresses["House"]["1"], user.Dresses["Decorate"]["1"]));
            Assert.Equal("5", Cell("Decorate", 0, "_coinTxt"));
            Assert.Contains("Audio: play sound _saveSuccessClip", play.Output);
        }

        [Fact]
        public void Diy_APlacedOrnamentPressedOnThePlotIsLiftedToAnotherSlot()
        {
            using Play play = OpenLand("1", City1(dressed: true));
            play.Do("click " + Diy + "_tagParent/DecorateTag/Btn");
            Drag(play, "Decorate", 0, "_decorateConstituency0");
            // Pressing the placed ornament and moving it 100 to the right lifts it from slot 0
            // into slot 1.
            play.Do("touch " + Diy + "_dressPanel/_decorateImg0 100 0", "wait 0.2");
            Assert.False(Shown(Diy + "_dressPanel/_decorateImg0"));
            Assert.True(Shown(Diy + "_dressPanel/_decorateImg1"));
        }

        [Fact]
        public void Diy_WithoutAHouseOnlyPrompts_TooFewCoinsShowsTheTipAndItsExerciseShortcut()
        {
            using Play play = OpenLand("2", City1());
            play.Do("click " + Diy + "_tagParent/RoofTag/Btn");
            // Without a house on the land, dropping a roof only plays the choose-house prompt.
            // Nothing is placed and the OK button stays hidden.
            Drag(play, "Roof", 0, "_roofConstituency");
            Assert.Contains("Audio: play sound _chooseHouseClip", play.Output);
            Assert.False(Shown(Diy + "_dressPanel/_roofImg") || Shown(Diy + "_dressPanel/_okBtn"));
            play.Do("click " + Diy + "_tagParent/HouseTag/Btn");
            Drag(play, "House", 1, "_houseConstituency");
            play.Do("click " + Diy + "_dressPanel/_okBtn", "wait 0.5");
            Assert.True(Shown(Diy + "_notEnoughCoinTip") && Shown(Diy + "_guideClickAnimat"));
            Assert.False(Shown(Diy + "_dressPanel/_houseImg"));
            // The purchase is refused, so the coin total on the server is unchanged at 120.
            Assert.Equal(120, play.Server.State.FindUser("10001").GameInfo.CoinTotal);
            play.Do("click " + Diy + "_notEnoughCoinTip/GoExercise", "wait 0.5");
            Opened(play, "ExerciseChoose");
        }

        [Fact]
        public void Diy_NewTagCountsUndoAndANonSaleShortfall()
        {
            using Play play = OpenLand("1", City1(dressed: true) + (user =>
            {
                user.Dresses["Decorate"] = new Dictionary<string, int> { { "6", 1 } };
                user.NewTags["Decorate"] = new List<string> { "6" };
            }));
            play.Do("click " + Diy + "_tagParent/DecorateTag/Btn");
            Assert.Equal("1", Cell("Decorate", 0, "_countTxt"));
            Assert.True(Shown(Diy + "_dressListParent/DecorateList/_content/CellTemplate(Clone)/NewTag"));
            Drag(play, "Decorate", 0, "_decorateConstituency0");
            // Using the new item clears its new tag on the server straight away.
            Assert.Empty(play.Server.State.FindUser("10001").NewTags["Decorate"]);
            // After the only owned piece is placed, the cell's coin text reads -1.
            Assert.Equal("-1", Cell("Decorate", 0, "_coinTxt"));
            // Undo takes the ornament off and gives back the count of one.
            play.Do("click " + Diy + "_dressPanel/_undoBtn");
            Assert.False(Shown(Diy + "_dressPanel/_decorateImg0"));
            Assert.Equal("1", Cell("Decorate", 0, "_countTxt"));
            Drag(play, "Decorate", 0, "_decorateConstituency0");
            Drag(play, "Decorate", 0, "_decorateConstituency1");
            play.Do("click " + Diy + "_dressPanel/_okBtn", "wait 0.5");
            // Placing a second piece needs one more than the user owns, and that item cannot be
            // bought. OK therefore shows a toast, uploads nothing and clears the placement.
            Assert.Contains("Toast: 要购买的物品是非卖品", play.Output);
            Assert.Empty(play.Server.State.FindUser("10001").Cities["1"]["1"].Decorate);
            Assert.False(Shown(Diy + "_dressPanel/_decorateImg0"));
        }
    }
}
