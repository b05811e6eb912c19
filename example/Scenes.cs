// The host's scenes: what the Unity editor would have laid out for "lobby" and "game", built in code.
using System;
using Cinemachine;
using Game;
using UnityEngine;
using UnityEngine.UI;

public static class Scenes
{
    /// <summary>
    /// Host calls this before loading "lobby", so both names resolve to these builders when Engine
    /// loads a scene.
    /// </summary>
    public static void Register()
    {
        Engine.Scenes["lobby"] = Lobby;
        Engine.Scenes["game"] = GameScene;
    }

    public static void Lobby()
    {
        var lobby = new GameObject("Lobby");
        var click = lobby.AddComponent<ClickStart>();
        click.BtnShowCreate = Child("BtnShowCreate", lobby);
        click.BtnShowJoin = Child("BtnShowJoin", lobby);
        click.PnlCreate = Child("PnlCreate", lobby);
        click.PnlJoin = Child("PnlJoin", lobby);
        // An inactive panel makes every child inactive in hierarchy, so Host's Click answers that
        // the create or join buttons are not there until something activates the panel.
        click.PnlCreate.SetActive(false);
        click.PnlJoin.SetActive(false);
        click.BtnCreateRoom = Child("BtnCreateRoom", click.PnlCreate, typeof(Button));
        click.roomId = Child("roomId", click.PnlCreate, typeof(Text)).GetComponent<Text>();
        click.BtnStartGame = Child("BtnStartGame", click.PnlCreate, typeof(Button));
        // Start stays unclickable even after PnlCreate shows, until this object itself is
        // activated.
        click.BtnStartGame.SetActive(false);
        // A bare Text takes the place of a room id field; Host's join command writes the id into
        // its text before calling ClickJoinGame.
        click.inputRoomId = Child("inputRoomId", click.PnlJoin, typeof(Text)).GetComponent<Text>();
    }

    public static void GameScene()
    {
        // The MainCamera tag is what lets Camera.main, used by Host's Tap and by the virtual
        // camera, find this object; the virtual camera moves only x and y, so the z of -10 set
        // next stays.
        var camera = new GameObject("Main Camera", typeof(Camera), typeof(CinemachineBrain)) { tag = "MainCamera" };
        camera.transform.position = new Vector3(0, 0, -10);
        var virtualCamera = new GameObject("CM vcam1", typeof(CinemachineVirtualCamera));

        var canvas = new GameObject("Canvas", typeof(RectTransform), typeof(CanvasUI));
        var scroll = Child("TextScrollView", canvas, typeof(RectTransform), typeof(ScrollRect), typeof(TextScrollView));
        Child("Content", Child("Viewport", scroll, typeof(RectTransform), typeof(Image)), typeof(RectTransform));
        var pnlDeaf = Child("PnlDeaf", canvas, typeof(RectTransform));
        Child("ImgShadow", pnlDeaf, typeof(RectTransform), typeof(Image));
        var box = Child("PanelMessageBox", canvas, typeof(RectTransform), typeof(PanelMessageBox)).GetComponent<PanelMessageBox>();
        box.title = Child("title", box.gameObject, typeof(Text)).GetComponent<Text>();
        box.title.text = "提示";
        box.content = Child("content", box.gameObject, typeof(Text)).GetComponent<Text>();
        box.gameObject.SetActive(false);

        var scene = new GameObject("SceneGame").AddComponent<SceneGame>();
        scene._virCamera = virtualCamera.GetComponent<CinemachineVirtualCamera>();
        scene.SprBg = Child("SprBg", scene.gameObject, typeof(SpriteRenderer)).GetComponent<SpriteRenderer>();
        scene.SprBlindBg = Child("SprBlindBg", scene.gameObject, typeof(SpriteRenderer)).GetComponent<SpriteRenderer>();
        scene.SprBlindBg2 = Child("SprBlindBg2", scene.gameObject, typeof(SpriteRenderer)).GetComponent<SpriteRenderer>();
        scene.SprDayBg = Child("SprDayBg", scene.gameObject, typeof(SpriteRenderer)).GetComponent<SpriteRenderer>();
        scene.PnlDeaf = (RectTransform)pnlDeaf.transform;

        // Host looks up End by name and then its child Ending, printing Ending once that child
        // becomes active in hierarchy.
        Child("Ending", new GameObject("End")).SetActive(false);
        new GameObject("InputManager", typeof(InputManager));

        // Of the two AudioSources, index 0 is taken as the music source and set to loop.
        var audio = new GameObject("AudioManager", typeof(AudioSource), typeof(AudioSource), typeof(AudioManager));
        var music = audio.GetComponents<AudioSource>()[0];
        music.clip = Resources.Load<AudioClip>("Audio/music");
        music.loop = true;
        var manager = audio.GetComponent<AudioManager>();
        manager.FallClip = Resources.Load<AudioClip>("Audio/fall");
        manager.HitClip = Resources.Load<AudioClip>("Audio/hit");
        manager.EndClip = Resources.Load<AudioClip>("Audio/end");
        manager.SongClip = Resources.Load<AudioClip>("Audio/song");
    }

    static GameObject Child(string name, GameObject parent, params Type[] components)
    {
        var child = new GameObject(name, components);
        // Passing false keeps the new object's local position, rotation and scale rather than its
        // world ones, so each child sits at its parent's origin.
        child.transform.SetParent(parent.transform, false);
        return child;
    }
}
