// The host: plays Unity's part for the game. It loads the lobby, runs frames in real time, turns typed commands
// into button clicks and touches, and prints what the screen shows.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using Game;
using UnityEngine;
using UnityEngine.UI;

public class Host
{
    public const float FrameTime = 1 / 60f;
    readonly TextWriter output;
    readonly Dictionary<Text, string> shown = new Dictionary<Text, string>();
    readonly Dictionary<AudioSource, AudioClip> playing = new Dictionary<AudioSource, AudioClip>();
    readonly HashSet<FootPrint> footprints = new HashSet<FootPrint>();
    readonly List<string> news = new List<string>();
    bool endingShown;

    public Host(TextWriter output)
    {
        this.output = output;
        Scenes.Register();
        UnityEngine.SceneManagement.SceneManager.LoadScene("lobby");
        Run(FrameTime);
    }

    public static void Main(string[] args)
    {
        var host = new Host(Console.Out);
        Console.WriteLine("commands: day, night, create, start, join N, up, down, left, right, tap X Y, wait S, quit");
        string line;
        while ((line = Console.ReadLine()) != null && host.Execute(line)) { }
    }

    // One typed command; false for quit.
    public bool Execute(string line)
    {
        string[] words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0) return true;
        var lobby = UnityEngine.Object.FindObjectOfType<ClickStart>();
        switch (words[0])
        {
            case "quit": return false;
            case "day": case "night": case "create":
                if (!Click(lobby?.BtnShowCreate, () => lobby.ClickShowCreate())) break;
                if (words[0] == "create") Click(lobby.BtnCreateRoom, lobby.ClickCreateRoom);
                else Click(lobby.PnlCreate, words[0] == "day" ? lobby.ClickDay : lobby.ClickNight);
                break;
            case "start": Click(lobby?.BtnStartGame, () => lobby.ClickStartGame()); break;
            case "join" when words.Length == 2:
                if (Click(lobby?.BtnShowJoin, () => lobby.ClickShowJoin()))
                {
                    lobby.inputRoomId.text = words[1];
                    lobby.ClickJoinGame();
                }
                break;
            case "up": Swipe(0, 1); break;
            case "down": Swipe(0, -1); break;
            case "left": Swipe(-1, 0); break;
            case "right": Swipe(1, 0); break;
            case "tap" when words.Length == 3 && int.TryParse(words[1], out int x) && int.TryParse(words[2], out int y): Tap(x, y); break;
            case "wait" when words.Length == 2 && float.TryParse(words[1], NumberStyles.Float, CultureInfo.InvariantCulture, out float s): Run(s); break;
            default: output.WriteLine("unknown command: " + line.Trim()); return true;
        }
        Run(0.6f);
        Report();
        return true;
    }

    // A button's onClick: nothing happens unless the button shows and can be pressed.
    bool Click(GameObject button, Action onClick)
    {
        var b = button ? button.GetComponent<Button>() : null;
        if (!button || !button.activeInHierarchy || (b != null && !b.interactable))
        {
            output.WriteLine("(that button is not there)");
            return false;
        }
        onClick();
        return true;
    }

    // A touch that begins at the screen's centre and ends 0.2 s later 200 pixels that way.
    public void Swipe(int dx, int dy)
    {
        var from = new Vector2(Screen.width / 2f, Screen.height / 2f);
        Touch(from, 0.2f, from + new Vector2(dx, dy) * 200);
    }

    // A short touch on map cell (x, y), at its point on the screen.
    public void Tap(int x, int y)
    {
        if (!Camera.main) { output.WriteLine("(no map on screen)"); return; }
        Vector2 at = Camera.main.WorldToScreenPoint(MapManager.ToWorldPos(new Vector2(x, y)));
        Touch(at, 0.05f, at);
    }

    void Touch(Vector2 from, float seconds, Vector2 to)
    {
        Input.mousePosition = from;
        Input.touches = new[] { new Touch { position = from, phase = TouchPhase.Began } };
        Run(FrameTime);
        Input.touches = new[] { new Touch { position = from, phase = TouchPhase.Stationary } };
        Run(seconds - 2 * FrameTime);
        Input.mousePosition = to;
        Input.touches = new[] { new Touch { position = to, phase = TouchPhase.Ended } };
        Run(FrameTime);
        Input.touches = new Touch[0];
    }

    // Frames at 60 a second, paced to the clock so that the game's web requests have their real time.
    public void Run(float seconds)
    {
        for (int i = 0; i < Mathf.RoundToInt(seconds / FrameTime); i++)
        {
            Engine.Frame(FrameTime);
            Watch();
            Thread.Sleep(TimeSpan.FromSeconds(FrameTime));
        }
    }

    // Sounds that start and footprints that appear come and go between reports, so they are noted each frame.
    void Watch()
    {
        foreach (var source in UnityEngine.Object.FindObjectsOfType<AudioSource>())
        {
            if (!source.isPlaying) { playing.Remove(source); continue; }
            if (playing.TryGetValue(source, out var clip) && clip == source.clip) continue;
            playing[source] = source.clip;
            news.Add("sound: " + source.clip.name + (source.GetComponent<ClickAudio>() ? " at " + Cell(source.transform) : ""));
        }
        foreach (var print in UnityEngine.Object.FindObjectsOfType<FootPrint>().Where(footprints.Add))
        {
            news.Add("footprint at " + Cell(print.transform) + " turned " + Mathf.RoundToInt(print.transform.eulerAngles.z));
        }
    }

    static string Cell(Transform t)
    {
        Vector2 cell = MapManager.ToMapPos(t.position);
        return cell.x + "," + cell.y;
    }

    // What is new on screen: the hero's cell, sounds and footprints, texts with new words, the ending.
    void Report()
    {
        var hero = PlayerManager.Instance.Hero;
        if (hero) output.WriteLine("hero at " + Cell(hero));
        news.ForEach(output.WriteLine);
        news.Clear();
        foreach (var text in UnityEngine.Object.FindObjectsOfType<Text>().Where(t => t.text != ""))
        {
            if (shown.TryGetValue(text, out string words) && words == text.text) continue;
            shown[text] = text.text;
            output.WriteLine(text.name + ": " + text.text);
        }
        var ending = GameObject.Find("End")?.transform.Find("Ending");
        if (ending && ending.gameObject.activeInHierarchy && !endingShown) output.WriteLine("Ending");
        endingShown = ending && ending.gameObject.activeInHierarchy;
    }
}
