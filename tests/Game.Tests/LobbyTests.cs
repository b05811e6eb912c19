/*
 * Most facts drive the game either through Host commands or by setting
 * UnitySingleton<MyGameManager> fields and calling Scenes.GameScene directly, then advance frames
 * with TestWorld.Run or TestWorld.RunUntil so coroutines and web requests can finish. world.Get
 * pre-arranges the server side, such as a partner being ready, and the checks read the printed
 * output, the manager's state and objects found by name.
 */
using Game;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The lobby through the host's commands against the server stand-in, and the game scene's start.
public class LobbyTests
{
    [Fact]
    public void CreateShowsTheRoomAndStartPlaysTheChosenRole()
    {
        using (var world = new TestWorld())
        {
            var host = new Host(world.Output);
            // Clicking start before any room exists is expected to leave the lobby in place.
            Object.FindObjectOfType<ClickStart>().ClickStartGame();
            TestWorld.Run(0.1f);
            Assert.NotNull(Object.FindObjectOfType<ClickStart>());
            host.Execute("night");
            host.Execute("create");
            TestWorld.RunUntil(() => Object.FindObjectOfType<ClickStart>().BtnStartGame.activeSelf);
            host.Execute("wait 0");
            Assert.Contains("roomId: 1", world.Printed);
            Assert.Equal("create", UnitySingleton<MyGameManager>.Instance.who);
            host.Execute("start");
            // After night and create, start leaves this side blind with the hero at 17,2, the same
            // cell the blind side gets in the blind-side fact below.
            Assert.True(UnitySingleton<MyGameManager>.Instance.IsBlind);
            Assert.Contains("hero at 17,2", world.Printed);
        }
    }

    [Fact]
    public void JoinTakesTheOtherRoleAndAnUnknownRoomStaysInTheLobby()
    {
        using (var world = new TestWorld())
        {
            // A partner is readied with role night before this side joins; the later checks expect
            // this side to get follow, match 1 and sight.
            world.Get("/ready?role=night");
            var host = new Host(world.Output);
            host.Execute("join 9");
            // Room 9 is unknown: the failure message is printed and the lobby stays.
            TestWorld.RunUntil(() => world.Printed.Contains("创建房间失败"));
            Assert.Contains("创建房间失败", world.Printed);
            Assert.NotNull(Object.FindObjectOfType<ClickStart>());
            host.Execute("join 1");
            // Room 1 exists, so the lobby object disappears once the game scene takes over.
            TestWorld.RunUntil(() => !Object.FindObjectOfType<ClickStart>());
            host.Execute("wait 0");
            Assert.Null(Object.FindObjectOfType<ClickStart>());
            Assert.False(UnitySingleton<MyGameManager>.Instance.IsBlind);
            Assert.Equal(1, UnitySingleton<MyGameManager>.Instance.matchId);
            Assert.Equal("follow", UnitySingleton<MyGameManager>.Instance.who);
            Assert.Contains("hero at 15,17", world.Printed);
        }
    }

    [Fact]
    public void CreateWithTheServerDownLogsTheErrorAndFreesTheButton()
    {
        using (var world = new TestWorld())
        {
            // The server is stopped first, so the create request fails with a connection error
            // whose printed text contains refused.
            world.Server.Stop();
            var host = new Host(world.Output);
            host.Execute("create");
            var lobby = Object.FindObjectOfType<ClickStart>();
            TestWorld.RunUntil(() => world.Printed.Contains("refused"));
            Assert.Contains("refused", world.Printed);
            // The failure hands the create button back and never shows the start button.
            Assert.True(lobby.BtnCreateRoom.GetComponent<Button>().interactable);
            Assert.False(lobby.BtnStartGame.activeSelf);
        }
    }

    [Fact]
    public void TheSightedSideSeesTheMapAndHearsTheMusic()
    {
        using (var world = new TestWorld())
        {
            // This bypasses the lobby: the role is set on the manager and the game scene is built
            // directly.
            UnitySingleton<MyGameManager>.Instance.IsBlind = false;
            Scenes.GameScene();
            TestWorld.Run(0.1f);
            var hero = PlayerManager.Instance.Hero;
            Assert.NotNull(hero.GetComponent<HeroMove>());
            Assert.Equal(new Vector2(15, 17), MapManager.ToMapPos(hero.position));
            Assert.True(GameObject.Find("SceneGame/SprDayBg").activeSelf);
            Assert.Null(GameObject.Find("SceneGame/SprBlindBg"));
            Assert.NotNull(GameObject.Find("Canvas/PnlDeaf"));
            Assert.Equal("talk1", GameObject.Find("Canvas/TextScrollView/Viewport").GetComponent<Image>().sprite.name);
            Assert.Equal(5, MapManager.MapItems.Count);
            Assert.NotNull(GameObject.Find("littleFire(Clone)"));
            Assert.True(GameObject.Find("AudioManager").GetComponent<AudioSource>().isPlaying);
            Assert.Empty(Object.FindObjectsOfType<ClickAudio>());
        }
    }

    [Fact]
    public void TheBlindSideHearsOneEmitterPerSoundingCellAndPollsThePartner()
    {
        using (var world = new TestWorld())
        {
            world.Get("/ready?role=night");
            UnitySingleton<MyGameManager>.Instance.IsBlind = true;
            UnitySingleton<MyGameManager>.Instance.matchId = 1;
            UnitySingleton<MyGameManager>.Instance.who = "create";
            Scenes.GameScene();
            TestWorld.Run(0.1f);
            Assert.Equal(new Vector2(17, 2), MapManager.ToMapPos(PlayerManager.Instance.Hero.position));
            Assert.Null(GameObject.Find("Canvas/PnlDeaf"));
            Assert.True(GameObject.Find("SceneGame/SprBlindBg2").activeSelf);
            Assert.Equal("talk2", GameObject.Find("Canvas/TextScrollView/Viewport").GetComponent<Image>().sprite.name);
            // 132 emitters are expected from the map alone, while the music stays off.
            Assert.Equal(132, Object.FindObjectsOfType<ClickAudio>().Length);
            Assert.False(GameObject.Find("AudioManager").GetComponent<AudioSource>().isPlaying);
            world.Get("/heartbeat?matchId=1&who=follow&pos=16-16");
            // The partner's heartbeat at 16-16 reaches the scene only through the game's own
            // polling, hence RunUntil, and it adds exactly one emitter.
            TestWorld.RunUntil(() => Object.FindObjectsOfType<ClickAudio>().Length == 133);
            Assert.Equal(133, Object.FindObjectsOfType<ClickAudio>().Length);
        }
    }

    // A scene object whose Awake asks for the audio manager before the manager's own Awake has run.
    class AsksForTheAudioManager : MonoBehaviour
    {
        void Awake() => _ = AudioManager.Instance;
    }

    [Fact]
    public void AManagerFoundBeforeItsAwakeKeepsItsObject()
    {
        using (var world = new TestWorld())
        {
            var scene = new GameObject("Scene");
            // The scene is deactivated first so that AddComponent, which awakes only components of
            // active scene objects, defers both Awakes until SetActive(true).
            scene.SetActive(false);
            scene.AddComponent<AsksForTheAudioManager>();
            var audio = new GameObject("AudioManager");
            // The scene is still inactive, so SetParent awakes nothing either.
            audio.transform.SetParent(scene.transform);
            var manager = audio.AddComponent<AudioManager>();
            scene.SetActive(true);
            TestWorld.Run(0.05f);
            Assert.True(audio);
            // The early lookup must neither destroy this object nor replace the instance with a
            // manager of its own.
            Assert.Same(manager, AudioManager.Instance);
        }
    }
}
