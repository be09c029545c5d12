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
            Assert.Equal(new[] { "OnEnable", "Start", "OnDisable", "OnDestroy" }, play.Output.Trim().Split('\n'));
        }

        [Fact]
        public void TestFloatAnima_GoesLinearlyToMinusEightAndBackForEver()
        {
            using Play play = new Play("TestFloatAnima");
            Transform t = Engine.Find("TestFloatAnima").transform;
            float[] expected = { -4, -8, -4, 0, -4, -8 };
            foreach (float y in expected)
            {
                play.Do("wait 1");
                Assert.InRange(t.localPosition.y, y - 0.2f, y + 0.2f);
            }
            Assert.Matches(new Regex(@"TestFloatAnima pos=\(0, -[78]\.\d+, 0\)"), play.Dump());
        }

        [Fact]
        public void UIRotate_TweensChildrenToTheirSlotsAndTurnsTheOrder()
        {
            using Play play = new Play("UIRotate");
            play.Do("wait 1");
            Assert.Equal(new[] { -300f, 0f, 300f }, Xs());
            Assert.Equal(0.8f, Engine.Find("UIRotate/a").transform.localScale.x, 3);

            play.Do("key D", "wait 1");
            Assert.Equal(new[] { 0f, 300f, -300f }, Xs());
            Assert.Equal(1f, Engine.Find("UIRotate/a").transform.localScale.x, 3);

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
