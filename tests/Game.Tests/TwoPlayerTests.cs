using System.Linq;
using Game;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// One player in room 1 of the server stand-in; the partner is played by direct heartbeat calls.
public class TwoPlayerTests
{
    private static Host Play(TestWorld world, bool blind)
    {
        world.Get("/ready?role=" + (blind ? "night" : "day"));
        var manager = UnitySingleton<MyGameManager>.Instance;
        manager.IsBlind = blind;
        manager.matchId = 1;
        manager.who = "create";
        var host = new Host(world.Output);
        SceneManager.LoadScene("game");
        TestWorld.Run(0.1f);
        return host;
    }

    private static int Shown(string words)
    {
        // Waits up to 5 s for the words, then counts them, so a message shown twice gives 2.
        TestWorld.RunUntil(() => Object.FindObjectsOfType<UnityEngine.UI.Text>().Any(t => t.text == words));
        return Object.FindObjectsOfType<UnityEngine.UI.Text>().Count(t => t.text == words);
    }

    private static string Cell(Component c)
    {
        Vector2 cell = MapManager.ToMapPos(c.transform.position);
        return cell.x + "," + cell.y;
    }

    [Fact]
    public void ThePartnersStepsShowAsTurnedFootprintsThatFade()
    {
        using (var world = new TestWorld())
        {
            Play(world, false);
            foreach (string step in new[] { "17-3", "17-4", "18-4" })
            {
                world.Get("/heartbeat?matchId=1&who=follow&pos=" + step);
            }
            // The order of the results is expected to follow the order of the steps.
            TestWorld.RunUntil(() => Object.FindObjectsOfType<FootPrint>().Length == 3);
            var prints = Object.FindObjectsOfType<FootPrint>();
            Assert.Equal(new[] { "17,3", "17,4", "18,4" }, prints.Select(Cell));
            // Rotation follows the move from the step before: 17-3 to 17-4 changes y and gives 0,
            // 17-4 to 18-4 changes x and gives 270; the first print also reads 0.
            Assert.Equal(new[] { 0, 0, 270 }, prints.Select(p => Mathf.RoundToInt(p.transform.eulerAngles.z)));
            // At 1.2 s the first print is fading, and 0.5 s later every print is gone.
            TestWorld.Run(1.2f);
            Assert.True(prints[0].GetComponent<SpriteRenderer>().color.a < 1);
            TestWorld.Run(0.5f);
            Assert.Empty(Object.FindObjectsOfType<FootPrint>());
        }
    }

    [Fact]
    public void ThePartnersStepsSoundOnTheBlindSide()
    {
        using (var world = new TestWorld())
        {
            Play(world, true);
            // Counted before the step, since the scene already holds emitters for sounds on the
            // map.
            int emitters = Object.FindObjectsOfType<ClickAudio>().Length;
            world.Get("/heartbeat?matchId=1&who=follow&pos=15-16");
            TestWorld.RunUntil(() => Object.FindObjectsOfType<ClickAudio>().Length > emitters);
            var step = Object.FindObjectsOfType<ClickAudio>().Last();
            Assert.Equal("15,16", Cell(step));
            Assert.Equal("step_grass", step.GetComponent<AudioSource>().clip.name);
            Assert.True(step.GetComponent<AudioSource>().isPlaying);
            // The step's emitter is gone within 2.1 s, leaving the count as before.
            TestWorld.Run(2.1f);
            Assert.Equal(emitters, Object.FindObjectsOfType<ClickAudio>().Length);
        }
    }

    [Fact]
    public void AFilledHoleReachesTheBlindSideAndBadEntriesAreSkipped()
    {
        using (var world = new TestWorld())
        {
            Play(world, true);
            int emitters = Object.FindObjectsOfType<ClickAudio>().Length;
            world.Get("/heartbeat?matchId=1&who=follow&fixhole=bad");
            world.Get("/heartbeat?matchId=1&who=follow&fixhole=0-5");
            world.Get("/heartbeat?matchId=1&who=follow&fixhole=15-13");
            // Shown returning 1, with exactly one new emitter, shows that only 15-13 took effect
            // and the "bad" and "0-5" entries did nothing.
            Assert.Equal(1, Shown("远方有坑已经被填平"));
            Assert.Equal(MapType.Blank, DataMapConfig.Instance.GetGrid(15, 13));
            var marker = Object.FindObjectsOfType<ClickAudio>().Skip(emitters).Single();
            Assert.Equal("15,13", Cell(marker));
            Assert.Equal("step_goodhole", marker.GetComponent<AudioSource>().clip.name);
        }
    }

    [Fact]
    public void ACalmedBeastReachesTheSightedSide()
    {
        using (var world = new TestWorld())
        {
            Play(world, false);
            world.Get("/heartbeat?matchId=1&who=follow&fixbear=17-5");
            Assert.Equal(1, Shown("远方野兽已经被安抚"));
            // The beast's cell becomes MonsterMark and its ring Blank, and exactly one animal_mark
            // sprite stands on 17,5.
            Assert.Equal(MapType.MonsterMark, DataMapConfig.Instance.GetGrid(17, 5));
            Assert.Equal(MapType.Blank, DataMapConfig.Instance.GetGrid(16, 4));
            var mark = Object.FindObjectsOfType<SpriteRenderer>().Single(s => s.sprite && s.sprite.name == "animal_mark");
            Assert.Equal("17,5", Cell(mark));
        }
    }

    [Fact]
    public void TheLastToReachTheFireWinsAndThePartnerIsTold()
    {
        using (var world = new TestWorld())
        {
            // Born at (15,12), one step down reaches (15,11), diagonally beside the fire at
            // (16,10).
            PlayerManager.Instance.PrePos(new Vector2(15, 12));
            var host = Play(world, true);
            world.Get("/heartbeat?matchId=1&who=follow&pos=17-11");
            // Hearing the partner's step at 17,11 shows its position has arrived before this
            // player's winning move.
            TestWorld.RunUntil(() => Object.FindObjectsOfType<ClickAudio>().Any(c => Cell(c) == "17,11"));
            Assert.False(UnitySingleton<MyGameManager>.Instance.isSucc);
            host.Execute("down");
            Assert.Contains("Ending", world.Printed);
            Assert.Equal("end", GameObject.Find("AudioManager").GetComponent<AudioSource>().clip.name);
            // The partner's next heartbeat carries succ 1.
            Assert.Contains("\"succ\":\"1\"", world.Get("/heartbeat?matchId=1&who=follow"));
        }
    }

    [Fact]
    public void TheWinFromThePartnerShowsTheEndingAndLiftsTheShadow()
    {
        using (var world = new TestWorld())
        {
            var host = Play(world, false);
            world.Get("/heartbeat?matchId=1&who=follow&succ=1");
            // isSucc is set once the game reads the partner's succ from the server; the wait
            // command then lets the scene show the ending.
            TestWorld.RunUntil(() => UnitySingleton<MyGameManager>.Instance.isSucc);
            host.Execute("wait 0");
            Assert.Contains("Ending", world.Printed);
            Assert.Null(GameObject.Find("Canvas/PnlDeaf/ImgShadow"));
            Assert.Equal("end", GameObject.Find("AudioManager").GetComponent<AudioSource>().clip.name);
        }
    }
}
