using System;
using System.Collections;
using System.Linq;
using System.Reflection;
using Game;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

// Playing through the host's touches: moves, monologue, hazards, taps, sound emitters.
public class PlayTests
{
    // The host in room 1's game scene as the role; the blind hero is born at (x, y).
    static Host Play(TestWorld world, bool blind, float x = 17, float y = 2)
    {
        var host = new Host(world.Output);
        world.Get("/ready?role=night");
        var gm = UnitySingleton<MyGameManager>.Instance;
        gm.IsBlind = blind;
        gm.matchId = 1;
        gm.who = "create";
        // Only the blind hero is born here; the sighted hero's moves in these tests all start from
        // (15,17).
        PlayerManager.Instance.PrePos(new Vector2(x, y));
        SceneManager.LoadScene("game");
        TestWorld.Run(0.25f); // the hero takes input 0.2 s after it starts
        return host;
    }

    // Swipes ("udlr") 13 frames apart, just over the 0.2 s throttle, then the last tween ends.
    static void Walk(Host host, string moves)
    {
        foreach (char c in moves)
        {
            // r and l give horizontal 1 and -1, u and d vertical 1 and -1; Run(0.02f) is one
            // frame, since 0.02 × 60 = 1.2 rounds to 1.
            host.Swipe(c == 'r' ? 1 : c == 'l' ? -1 : 0, c == 'u' ? 1 : c == 'd' ? -1 : 0);
            TestWorld.Run(0.02f);
        }
        // 0.55 s is 33 frames, enough for the last tween to end so Cell reads a whole cell.
        TestWorld.Run(0.55f);
    }

    static Transform Hero => PlayerManager.Instance.Hero;
    static Vector2 Cell => MapManager.ToMapPos(Hero.position);
    static int Grid(float x, float y) => DataMapConfig.Instance.GetGrid(x, y);
    static Transform Content => GameObject.Find("Canvas/TextScrollView/Viewport/Content").transform;
    static string[] Lines => Content.Cast<Transform>().Select(t => t.GetComponent<Text>().text).ToArray();
    /// <summary>
    /// The second AudioSource carries effects such as "fall" and "song"; the first one carries
    /// clips such as "end".
    /// </summary>
    static AudioSource Fx => GameObject.Find("AudioManager").GetComponents<AudioSource>()[1];
    /// <summary>
    /// Takes the last printed line that starts with "hero at"; Last throws if there is none.
    /// </summary>
    static string Shown(TestWorld w) => w.Printed.Split('\n').Last(l => l.StartsWith("hero at")).Trim();

    [Fact]
    public void ASwipeTweensOneCellFlipsTheSpriteAndAWallStopsIt()
    {
        using var world = new TestWorld();
        var host = Play(world, true, 2, 3);
        var sprite = Hero.GetComponent<SpriteRenderer>();
        host.Swipe(1, 0);
        TestWorld.Run(0.25f);
        // A quarter second after a right swipe from (2,3) the tween is under way, so x lies
        // between 2.2 and 2.8 cells.
        Assert.InRange(Hero.position.x, MapManager.ToWorldPos(new Vector2(2.2f, 3)).x, MapManager.ToWorldPos(new Vector2(2.8f, 3)).x);
        Assert.True(sprite.flipX);
        host.Execute("wait 0");
        Assert.Equal("hero at 3,3", Shown(world));
        host.Execute("left");
        Assert.Equal("hero at 2,3", Shown(world));
        Assert.False(sprite.flipX);
        // A further step left from (2,3) is refused, so the cell stays 2,3.
        host.Execute("left");
        Assert.Equal("hero at 2,3", Shown(world));
    }

    [Fact]
    public void ASwipeEndingWithinAFifthOfASecondOfTheLastMoveIsDropped()
    {
        using var world = new TestWorld();
        var host = Play(world, false);
        host.Swipe(1, 0);
        // A swipe (0.17 s, not a tap) ending 11 frames after the move.
        var from = new Vector2(960, 540);
        // Began for 1 frame, Stationary for 9, Ended for 1 with the finger 200 pixels to the
        // right: a horizontal swipe that ends inside the throttle and must change nothing.
        foreach (var (phase, frames) in new[] { (TouchPhase.Began, 1), (TouchPhase.Stationary, 9), (TouchPhase.Ended, 1) })
        {
            Input.touches = new[] { new Touch { position = phase == TouchPhase.Ended ? from + new Vector2(200, 0) : from, phase = phase } };
            TestWorld.Run(frames / 60f);
        }
        Input.touches = new Touch[0];
        TestWorld.Run(0.6f);
        // From (15,17) the first swipe reaches (16,17), the dropped one adds nothing, and the
        // later "r" reaches (17,17).
        Assert.Equal(new Vector2(16, 17), Cell);
        Walk(host, "r");
        Assert.Equal(new Vector2(17, 17), Cell);
    }

    [Fact]
    public void TheFirstStepsAndHintsShowInTheTextViewThenFadeAndGo()
    {
        using var world = new TestWorld();
        var host = Play(world, false);
        host.Swipe(0, -1);
        float born = Time.time;
        TestWorld.Run(0.05f);
        var first = Content.GetChild(0).GetComponent<Text>();
        // A normalized y of 0 is the bottom of a ScrollRect.
        Assert.Equal(new Vector2(0.5f, 0), Content.parent.parent.GetComponent<ScrollRect>().normalizedPosition);
        Walk(host, "ddrrrdddl");
        // From (15,17): the first swipe to (15,16), dd to (15,14), rrr to (18,14), ddd to (18,11),
        // l to (17,11).
        Assert.Equal(new Vector2(17, 11), Cell);
        foreach (string said in new[] { "你在哪里", "我只能<b>看到</b>", "脚印", "掉进去", "无法阻挡", "或许我应该找些" })
            Assert.Contains(Lines, l => l.Contains(said));
        Assert.Equal(1f, first.color.a);
        TestWorld.RunUntil(() => first.color.a < 1);
        // The first line starts fading about 3 s after it appears and is destroyed about 0.6 s
        // later; !first uses Unity's check for a destroyed object.
        Assert.InRange(Time.time - born, 2.95f, 3.1f);
        TestWorld.RunUntil(() => !first);
        Assert.InRange(Time.time - born, 3.55f, 3.65f);
        Assert.DoesNotContain(Lines, l => l.Contains("你在哪里") || l.Contains("脚印"));
    }

    [Fact]
    public void TheSightedHeroDiesInTheHoleAndOnTheBeastsRing()
    {
        using var world = new TestWorld();
        var host = Play(world, false);
        // Four steps down from (15,17) end on (15,13), and the hero is put back at (15,17), half
        // transparent, with the "fall" clip.
        Walk(host, "dddd");
        Assert.Equal(MapManager.ToWorldPos(new Vector2(15, 17)), Hero.position);
        Assert.Equal(0.5f, Hero.GetComponent<SpriteRenderer>().color.a);
        Assert.Equal("fall", Fx.clip.name);
        // rr reaches (17,17) and eleven downs reach (17,6), in the ring round (17,5); the hero
        // goes back to (15,17), and the beast's cells read 1042 and 2 afterwards.
        Walk(host, "rrddddddddddd");
        Assert.Equal(new Vector2(15, 17), Cell);
        Assert.Contains(Lines, l => l.Contains("<b>命运</b>"));
        Assert.Equal(1042, Grid(17, 5));
        Assert.Equal(2, Grid(17, 6));
    }

    [Fact]
    public void TheBlindHeroIsSentBackByTheRiverAndCalmsTheBeastFromItsRing()
    {
        using var world = new TestWorld();
        var host = Play(world, true, 19, 13);
        // The step down from (19,13) is undone, and a line starting "我得去" appears.
        Walk(host, "d");
        Assert.Equal(new Vector2(19, 13), Cell);
        Assert.Contains(Lines, l => l.StartsWith("我得去"));
        // l to (18,13), then seven downs stop at (18,6) in the ring, where the blind hero calms
        // the beast: "song" plays, and the 3 by 3 block reads 1000 at the centre and 1033 around
        // it.
        Walk(host, "lddddddd");
        Assert.Equal(new Vector2(18, 6), Cell); // not sent back to 18,7
        Assert.Equal("song", Fx.clip.name);
        for (int x = 16; x <= 18; x++)
            for (int y = 4; y <= 6; y++)
                Assert.Equal(x == 17 && y == 5 ? 1000 : 1033, Grid(x, y));
        string partner = "";
        // Heartbeat answers are gathered as the partner, for up to 5 s, until one carries fixbear
        // 17-5.
        TestWorld.RunUntil(() => (partner += world.Get("/heartbeat?matchId=1&who=follow")).Contains("\"fixbear\":\"17-5\""));
        Assert.Contains("\"fixbear\":\"17-5\"", partner);
    }

    [Fact]
    public void TappingPicksUpWoodAndFillsTheHoleOrSaysWhyNot()
    {
        using var world = new TestWorld();
        var host = Play(world, false);
        // The message box's words for a tap, null when it says nothing.
        Func<int, int, string> tap = (x, y) =>
        {
            // Only output printed after this tap counts, so an earlier "提示" cannot make a later
            // tap look answered.
            int seen = world.Printed.Length;
            host.Tap(x, y);
            TestWorld.Run(0.25f);
            var box = GameObject.Find("Canvas/PanelMessageBox")?.GetComponent<PanelMessageBox>();
            return world.Printed.Substring(seen).Contains("提示") ? box?.content.text : null;
        };
        // (15,15) is two cells from the start at (15,17).
        Assert.Equal("距离太远", tap(15, 15));
        Walk(host, "ddd");
        Assert.Equal("木材不够", tap(15, 13));
        Walk(host, "uuu");
        // Picking up the wood at (15,18) sets its cell to 1033 and removes its MapItems entry,
        // whose key is (x, y, grid value).
        Assert.Null(tap(15, 18));
        Assert.Equal(1033, Grid(15, 18));
        Assert.DoesNotContain(new Vector3(15, 18, 1041), MapManager.MapItems.Keys);
        Assert.Equal("空间不够", tap(14, 17));
        Walk(host, "ddd");
        // Back at (15,14), the tap fills the hole: no message, the cell reads 1033, and its item
        // keyed (15,13,1044) shows hole_02.
        Assert.Null(tap(15, 13));
        Assert.Equal(1033, Grid(15, 13));
        Assert.Equal("hole_02", MapManager.MapItems[new Vector3(15, 13, 1044)].GetComponent<SpriteRenderer>().sprite.name);
    }

    [Fact]
    public void WoodMakesTheFireBigForTwentySteps()
    {
        using var world = new TestWorld();
        var host = Play(world, false);
        host.Tap(15, 18);
        TestWorld.Run(0.05f);
        // After the wood is picked up, r and six downs reach (16,11), beside the fire at (16,10).
        Walk(host, "rdddddd");
        host.Tap(16, 10);
        TestWorld.Run(0.25f);
        var shadow = GameObject.Find("Canvas/PnlDeaf/ImgShadow").transform;
        Assert.Equal(new Vector3(1.5f, 1.5f, 0), shadow.localScale);
        Assert.NotNull(GameObject.Find("bigFire(Clone)"));
        Assert.Null(GameObject.Find("littleFire(Clone)"));
        // Nineteen steps keep the big fire; the twentieth after feeding it returns the shadow to
        // scale 1 and brings back littleFire.
        Walk(host, "udududududududududu");
        Assert.Equal(1.5f, shadow.localScale.x);
        Walk(host, "d");
        Assert.Equal(new Vector3(1, 1, 0), shadow.localScale);
        Assert.NotNull(GameObject.Find("littleFire(Clone)"));
        Assert.Null(GameObject.Find("bigFire(Clone)"));
    }

    [Fact]
    public void TheBlindHearsATappedEmitterSeesItsRippleAndSaysItsRemark()
    {
        using var world = new TestWorld();
        var host = Play(world, true, 18, 12);
        Vector2 ripple = default;
        // EventCenter has no public two-argument AddListener, so the listener goes in directly.
        var all = (IDictionary)typeof(EventCenter).GetField("_listeners", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
        all[EGameEvent.ShowRipple] = (Action<float, float>)((x, y) => ripple = new Vector2(x, y));
        foreach (var (x, y, clip, said) in new[] { (19, 12, "water", "水声"), (16, 10, "fire", "燃烧的声音"), (17, 5, "monster_sound", "Cerberus") })
        {
            // Single throws unless exactly one emitter stands on the cell; its screen point is
            // taken before the tap.
            var emitter = UnityEngine.Object.FindObjectsOfType<ClickAudio>().Single(a => MapManager.ToMapPos(a.transform.position) == new Vector2(x, y));
            Vector3 at = Camera.main.WorldToScreenPoint(emitter.transform.position);
            host.Tap(x, y);
            TestWorld.Run(0.25f);
            var source = emitter.GetComponent<AudioSource>();
            Assert.Equal(clip, source.clip.name);
            Assert.True(source.isPlaying);
            // The ripple arrives as fractions of a 1920 by 1080 screen, checked to 4 decimal
            // places.
            Assert.Equal(at.x / 1920, ripple.x, 4);
            Assert.Equal(at.y / 1080, ripple.y, 4);
            Assert.Contains(Lines, l => l.Contains(said));
        }
    }

    [Fact]
    public void AfterTheSceneLoadsAgainTheHeroMovesAndTalksInTheNewViewOnly()
    {
        using var world = new TestWorld();
        var host = Play(world, false);
        SceneManager.LoadScene("game");
        TestWorld.Run(0.25f);
        Walk(host, "d");
        Assert.Equal(new Vector2(15, 16), Cell);
        // One "你在哪里" line, and every Text under the new Content, show that the second load alone
        // draws into the view.
        Assert.Single(Lines, l => l.Contains("你在哪里"));
        Assert.All(UnityEngine.Object.FindObjectsOfType<Text>(), t => Assert.Same(Content, t.transform.parent));
        // (15,14) is two cells from (15,16).
        host.Tap(15, 14);
        TestWorld.Run(0.25f);
        Assert.Equal("距离太远", GameObject.Find("Canvas/PanelMessageBox").GetComponent<PanelMessageBox>().content.text);
    }
}
