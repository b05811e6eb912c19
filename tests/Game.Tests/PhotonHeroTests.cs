using System.Linq;
using Game;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// HeroMoveBak and HeroRpc in the game scene: two copies of one hero share a view id, as the room holds
// them; the copy that is mine takes the input, the other gets the RPCs as the partner's client would.
public class PhotonHeroTests
{
    GameObject _mine, _other;

    // The game scene with the Photon hero in place of the one SceneGame would spawn.
    void Begin(bool blind)
    {
        UnitySingleton<MyGameManager>.Instance.IsBlind = blind;
        Scenes.GameScene();
        Object.FindObjectOfType<SceneGame>().enabled = false;
        _mine = Hero(true);
        _other = Hero(false);
        TestWorld.Run(0.25f);
    }

    static GameObject Hero(bool mine)
    {
        var hero = new GameObject("Hero", typeof(SpriteRenderer), typeof(Animator), typeof(HeroAttr), typeof(PhotonView), typeof(HeroMoveBak), typeof(HeroRpc));
        hero.GetComponent<PhotonView>().viewID = 7;
        hero.GetComponent<PhotonView>().isMine = mine;
        return hero;
    }

    // One input as InputManager hands it on, then more than the 0.2 s HeroMoveBak waits between moves.
    static void Press(float h, float v, bool fire = false)
    {
        InputWrapper.Horizontal = h;
        InputWrapper.Vertical = v;
        InputWrapper.Fire1 = fire;
        EventCenter.Broadcast(EGameEvent.PlayerInput);
        TestWorld.Run(0.25f);
    }

    static void Tap(int x, int y)
    {
        Input.mousePosition = Camera.main.WorldToScreenPoint(MapManager.ToWorldPos(new Vector2(x, y)));
        Press(0, 0, true);
    }

    Vector2 Cell => MapManager.ToMapPos(_mine.transform.position);

    static string[] SpritesAt(int x, int y) => Object.FindObjectsOfType<Transform>()
        .Where(t => t.position == MapManager.ToWorldPos(new Vector2(x, y)))
        .Select(t => t.GetComponentInChildren<SpriteRenderer>(true)).Where(s => s && s.sprite).Select(s => s.sprite.name).ToArray();

    [Theory]
    [InlineData(false, 0, -1, 15, 16)]
    [InlineData(true, 0, 1, 17, 3)]
    public void OnlyMyCopyMovesAndTheOtherShowsTheStepAsFootprintOrSound(bool blind, int h, int v, int x, int y)
    {
        using (var world = new TestWorld())
        {
            Begin(blind);
            Press(h, v);
            Assert.Equal(new Vector2(x, y), Cell);
            Assert.Equal(Vector3.zero, _other.transform.position);
            var at = new[] { MapManager.ToWorldPos(new Vector2(x, y)) };
            var prints = Object.FindObjectsOfType<FootPrint>().Select(f => f.transform.position);
            var steps = Object.FindObjectsOfType<ClickAudio>().Where(c => c.GetComponent<AudioSource>().isPlaying);
            Assert.Equal(blind ? new Vector3[0] : at, prints);
            Assert.Equal(blind ? at : new Vector3[0], steps.Select(c => c.transform.position));
            Assert.All(steps, c => Assert.Equal("step_grass", c.GetComponent<AudioSource>().clip.name));
        }
    }

    [Theory]
    [InlineData(false, 15, 13, "icon_know", "远方有坑已经被填平")]
    [InlineData(true, 17, 5, "animal_mark", "远方野兽已经被安抚")]
    public void TheSightedFillsTheHoleAndTheBlindCalmsTheBeastOnTheOtherCopyToo(bool blind, int x, int y, string mark, string words)
    {
        using (var world = new TestWorld())
        {
            Begin(blind);
            if (!blind)
            {
                Tap(15, 18);
                Assert.Empty(SpritesAt(15, 18));
                for (int i = 0; i < 3; i++) Press(0, -1);
                Tap(15, 13);
                Assert.Contains("hole_02", SpritesAt(15, 13));
            }
            else
            {
                Press(0, 1);
                Press(0, 1);
            }
            Assert.Single(SpritesAt(x, y), mark);
            Assert.Contains(Object.FindObjectsOfType<Text>(), t => t.text == words);
        }
    }

    [Fact]
    public void NextToTheFireTheWinReachesBothCopiesAndTheEndingShows()
    {
        using (var world = new TestWorld())
        {
            Begin(false);
            var ending = GameObject.Find("End").transform.Find("Ending").gameObject;
            // Round the hole to 16,12, then beside the fire, where the step synced to the other copy
            // comes back as the partner's footprint beside it too.
            foreach (var (h, v) in new[] { (0, -1), (1, 0), (0, -1), (0, -1), (0, -1), (0, -1) }) Press(h, v);
            Assert.Equal(new Vector2(16, 12), Cell);
            Assert.False(ending.activeSelf);
            Press(0, -1);
            Assert.True(ending.activeSelf);
            Assert.Null(GameObject.Find("Canvas/PnlDeaf/ImgShadow"));
            Assert.Equal("end", GameObject.Find("AudioManager").GetComponent<AudioSource>().clip.name);
            Assert.Contains("胜利！！！！！1111", world.Printed);
        }
    }

    [Theory]
    [InlineData(false, 15, 17)]
    [InlineData(true, 15, 14)]
    public void IntoTheHoleTheSightedRespawnsAtTheStartAndTheBlindOneStepBack(bool blind, int x, int y)
    {
        using (var world = new TestWorld())
        {
            // The blind hero is born where it last stood: here where the sighted one is.
            PlayerManager.Instance.PrePos(new Vector2(15, 17));
            Begin(blind);
            for (int i = 0; i < 4; i++) Press(0, -1);
            Assert.Equal(new Vector2(x, y), Cell);
            Assert.Equal(0.5f, _mine.GetComponent<SpriteRenderer>().color.a);
        }
    }
}
