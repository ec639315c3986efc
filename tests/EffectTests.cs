/*
 * Tests on-screen effects: pop-up messages, episode scrolling and snapping, parallax layers and
 * flickering lights. Each test starts the game with a language and may build a component in the
 * extra setup callback, passing named values through SceneZero.Set. It then advances simulated
 * time with Play.Seconds or Host.Frame and checks positions, scales, alpha or counts. Many checks
 * sit just before or just after a timing threshold, so changing a step size can move a check
 * across that boundary.
 */
using System;
using System.Linq;
using Privatro.Brivinia.Start;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Privatro.Brivinia.Tests
{
    /// <summary>
    /// Pop-up messages, the episode scroller, parallax and flickering lights.
    /// </summary>
    public class EffectTests
    {
        /// <summary>
        /// FindObjectsOfTypeAll also returns inactive objects, so the filter keeps only blocks
        /// still shown; a block that has faded out and been deactivated drops out of the result.
        /// </summary>
        private static MessageBlock[] Blocks() => Resources.FindObjectsOfTypeAll<MessageBlock>().Where(b => b.gameObject.activeSelf).ToArray();

        [Fact]
        public void MessagesComeOneATimeoutAtTheGamePositionFadeOutAndOnlyTheNewestThreeStay()
        {
            Play.Start("en");
            MessageArray.MoveMessageBlockToGamePosition();
            Play.Get<MessageArray>("Messages").StartCoroutine(MessageArray.AddMessageWithDelay(new MessageArray.Message("Late", 1), 1));
            // The message waits 1 second, so nothing shows at 0.9 s and exactly one block shows
            // after a further 0.2 s.
            Play.Seconds(0.9f);
            Assert.Empty(Blocks());
            Play.Seconds(0.2f);
            var block = Assert.Single(Blocks());
            Assert.Equal(("Late", new Vector2(10, -10)), (block.text.text, ((RectTransform)block.transform).anchoredPosition));
            // Counted from about 1 s, the block is still opaque at 1.5 s, partly faded at 1.9 s
            // and gone by 2.2 s.
            Play.Seconds(0.4f);
            Assert.Equal(1f, block.text.canvasRenderer.GetAlpha());
            Play.Seconds(0.4f);
            Assert.InRange(block.text.canvasRenderer.GetAlpha(), 0.1f, 0.9f);
            Play.Seconds(0.3f);
            Assert.Empty(Blocks());

            // Empty texts are queued beside real ones; the later checks expect them to produce no
            // block.
            MessageArray.messages.AddRange(new[] { "", "A", "B", "", "C", "D" }.Select(m => new MessageArray.Message(m, 10)));
            Play.Seconds(0.9f);
            Assert.Equal("A", Assert.Single(Blocks()).text.text);
            Play.Seconds(0.2f);
            Assert.Equal(2, Blocks().Length);
            Play.Seconds(2.1f);
            // After 3.2 s only the three newest non-empty messages remain, so A has been dropped.
            Assert.Equal(new[] { "B", "C", "D" }, Blocks().Select(b => b.text.text));
            // The newest block, D, sits at -10, and each older one sits 34 lower.
            Assert.Equal(new[] { -78f, -44f, -10f }, Blocks().Select(b => ((RectTransform)b.transform).anchoredPosition.y));
            Play.Seconds(1.1f);
            // Another 1.1 s later the queue has been consumed completely.
            Assert.Empty(MessageArray.messages);
        }

        [Fact]
        public void EpisodesLineUpByWidthSnapToTheNearestScaledUpAndStopInertiaAtTheEnds()
        {
            ScrollingEpisodes episodes = null;
            // The three episodes are 200, 300 and 100 wide with a gap of 50, and inertia stays off
            // until the loop below turns it on.
            Play.Start("en", extra: () => episodes = SceneZero.Set(new GameObject("Content", typeof(RectTransform)).AddComponent<ScrollingEpisodes>(),
                ("m_episodes", new[] { 200, 300, 100 }.Select(width =>
                {
                    var episode = new GameObject("Episode", typeof(RectTransform));
                    ((RectTransform)episode.transform).sizeDelta = new Vector2(width, 300);
                    return episode;
                }).ToArray()),
                ("m_scaleTelativeToTheDistance", 1f), ("m_distanceBetweenEpisodes", 50), ("m_speedOfBinding", 10f), ("m_zoomSpeed", 10f), ("m_inertiaRange", 100f),
                ("m_scrollRect", new GameObject("Scroll").AddComponent<ScrollRect>())));
            var content = (RectTransform)episodes.transform;
            var shown = content.Cast<Transform>().ToArray();
            // The expected x values are the previous position plus the episode's own width plus
            // the gap: 0, 0+300+50=350, 350+100+50=500.
            Assert.Equal(new[] { 0f, 350f, 500f }, shown.Select(t => t.localPosition.x));
            content.anchoredPosition = new Vector2(-300, 0);
            Play.Seconds(3);
            // From -300 the nearest episode is the one at 350, which is 50 away against 300 for
            // the one at 0, so the content settles at -350.
            Assert.Equal(-350f, content.anchoredPosition.x, 1);
            // The centred episode is expected at scale 1.15 and its neighbours at 0.65.
            Assert.Equal(new[] { 0.65, 1.15, 0.65 }, shown.Select(t => Math.Round(t.localScale.x, 3)));

            var scroll = Play.Get<ScrollRect>("Scroll");
            SceneZero.Set(episodes, ("m_inertia", true));
            // Only the first case keeps inertia: it is released inside the ends and faster than
            // the range. A drag keeps inertia too. The cases at 100 and -600 lie past either end,
            // and a speed of 50 is below the range of 100.
            foreach (var (x, speed, dragged, kept) in new[] { (-200, 1000, false, true), (100, 1000, true, true), (100, 1000, false, false), (-600, 1000, false, false), (-200, 50, false, false) })
            {
                // Each case starts as a drag and then either stays dragged or is let go.
                episodes.Scrolling(true);
                episodes.Scrolling(dragged);
                content.anchoredPosition = new Vector2(x, 0);
                scroll.velocity = new Vector2(speed, 0);
                Host.Frame();
                Assert.Equal(kept, scroll.inertia);
                // It snaps only once let go and slower than the range.
                Assert.Equal(speed < 100 && !dragged, content.anchoredPosition.x != x);
            }
        }

        [Fact]
        public void LayersFollowTheCameraByTheirDepthAlongTheModesAxes()
        {
            Parallax parallax = null;
            Transform camera = null, far = null, near = null;
            // Each mode run moves the layers, so they are put back at depths 10 and -2 before
            // every run.
            void Place() => (far.position, near.position) = (new Vector3(0, 0, 10), new Vector3(0, 0, -2));
            Play.Start("en", extra: () =>
            {
                (camera, far, near) = (new GameObject("Eye").transform, new GameObject("Far").transform, new GameObject("Near").transform);
                Place();
                // The null entry checks that a missing background is skipped.
                parallax = SceneZero.Set(new GameObject("Parallax").AddComponent<Parallax>(), ("m_camera", camera), ("m_smoothing", 1f), ("m_backgrounds", new[] { far, null, near }));
            });
            // The mode enum type is read from the private field so each mode can be set by its
            // index.
            var mode = Play.Field<object>(parallax, "m_parallaxMode").GetType();
            foreach (var (index, x, y) in new[] { (0, 1, 0), (1, 0, 1), (2, 1, 1) })
            {
                SceneZero.Set(parallax, ("m_parallaxMode", Enum.ToObject(mode, index)));
                Place();
                camera.position += new Vector3(1, 1);
                Host.Frame();
                Host.Frame();
                // Mode 0 moves only x, mode 1 only y and mode 2 both. After moving the camera by
                // (1,1), each layer's offset times 60 equals its depth along the active axes.
                Assert.Equal(new double[] { 10 * x, 10 * y, -2 * x, -2 * y }, new[] { far.position.x, far.position.y, near.position.x, near.position.y }.Select(v => Math.Round(v * 60, 2)));
            }
        }

        [Fact]
        public void ALightFlickersWithinItsIntensitiesAndHoldsStillWhileOff()
        {
            LightSource light = null;
            Play.Start("en", extra: () => light = SceneZero.Set(new GameObject("Lamp").AddComponent<LightSource>(), ("m_statesCountInSecond", 10), ("minIntensityOfLight", 100), ("maxIntensityOfLight", 102)));
            float[] Run(int frames) => Enumerable.Range(0, frames).Select(_ => { Host.Frame(); return light.GetComponent<SpriteRenderer>().color.a; }).Distinct().OrderBy(a => a).ToArray();

            // With intensities 100 to 102, only 100 and 101 appear over 120 frames, so the upper
            // bound is never produced.
            Assert.Equal(new[] { 100 / 255f, 101 / 255f }, Run(120));
            (light.minIntensityOfLight, light.maxIntensityOfLight) = (0, 255);
            light.enabled = false;
            // While disabled, the light keeps a single alpha even though the range has widened to
            // 0–255.
            Assert.Single(Run(60));
            light.enabled = true;
            // Once re-enabled, the wide range yields more than five distinct alphas within 60
            // frames.
            Assert.True(Run(60).Length > 5);
        }
    }
}
