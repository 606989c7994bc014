// The host's part: builds the game's scene in code as the Unity scene would, runs frames of 1/60 s, and
// turns typed commands into touches and button clicks. Art is blank placeholders.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public static class Game
{
    /// <summary>
    /// Set each time Scene builds the scene, so after a restart it points at the new ball; Status
    /// and the tests read the ball through it.
    /// </summary>
    public static BallMovement Ball;
    public static UIManager UI;
    /// <summary>
    /// A command word may appear more than once, as "restart" does for the pause and the death
    /// panel. Command takes the first entry whose object is active in the hierarchy. Scene fills
    /// the list, so it is null until the first launch.
    /// </summary>
    static List<(string command, GameObject button, Action click)> buttons;

    public static void Main(string[] args)
    {
        // With no argument, the preferences go to "player.prefs" in the working directory.
        Launch(args.Length > 0 ? args[0] : "player.prefs");
        Console.WriteLine(Status());
        string line;
        while (!Engine.quit && (line = Console.ReadLine()) != null) Console.WriteLine(Command(line));
        // The loop ends either when Engine.quit is set, after which no more input is read, or when
        // the input runs out. Only in the second case is Application.Quit called here, which
        // writes the preferences and sets Engine.quit.
        if (!Engine.quit) Application.Quit();
    }

    // A new start of the program with its preferences file, and the first frame.
    public static void Launch(string prefsFile)
    {
        // Engine.Launch clears the engine, reads the file and builds Scene as build index 0. The
        // frame after it gives the new behaviours their Awake and Start before the first status is
        // printed.
        Engine.Launch(prefsFile, Scene);
        Engine.Frame();
    }

    public static string Command(string line)
    {
        // Empty entries are dropped, so "wait   5" still has two words. An empty line has none and
        // ends as an unknown command.
        var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        int frames = 0;
        float x = 0;
        // Only a one-word command whose object is shown gives a match. With no match,
        // FirstOrDefault returns the default tuple, and its null click makes the button branch
        // skip.
        var button = buttons.FirstOrDefault(b => words.Length == 1 && b.command == words[0] && b.button.activeInHierarchy);
        // Checked in order. "tap" is one held frame at Mouse X 0. "wait n" runs n frames with the
        // finger up. "drag x n" holds for n frames with Mouse X at x, so "drag 5 10" gives ten
        // frames at 5. A shown button is clicked without running a frame. A number that fails to
        // parse falls through to the button test, and a known button whose objects are all hidden
        // answers "is not shown".
        if (words.Length == 1 && words[0] == "tap")
            Hold(true, 0, 1);
        else if (words.Length == 2 && words[0] == "wait" && int.TryParse(words[1], out frames))
            Hold(false, 0, frames);
        else if (words.Length == 3 && words[0] == "drag" && float.TryParse(words[1], out x) && int.TryParse(words[2], out frames))
            Hold(true, x, frames);
        else if (button.click != null)
            button.click();
        else
            return buttons.Any(b => words.Length == 1 && b.command == words[0]) ? words[0] + " is not shown" : "unknown command: " + line;
        // Every handled command answers with the status after it.
        return Status();
    }

    // Runs frames with the finger held or not and Mouse X at x, then lifts it.
    static void Hold(bool held, float x, int frames)
    {
        (Input.held, Input.mouseX) = (held, x);
        // A zero or negative count runs no frame. Input.last is updated at the end of each frame,
        // so only the first held frame counts as a press.
        for (int i = 0; i < frames; i++) Engine.Frame();
        (Input.held, Input.mouseX) = (false, 0);
    }

    // The button loads the scene again; the host runs its first frame.
    static void Restart()
    {
        UI.LoadScene();
        // Without this frame, the rebuilt behaviours would have had no Awake or Start when Command
        // builds the status.
        Engine.Frame();
    }

    public static string Status()
    {
        // Only active panels count. With none active the name is null and prints as empty
        // brackets.
        var panel = UI.UIPanels.FirstOrDefault(p => p.activeSelf)?.name;
        // While the game panel's meter is shown it gives the distance; otherwise the death panel's
        // text is used.
        var meter = UI.Meter.gameObject.activeSelf ? UI.Meter.text : Ball.DeathMeter.text;
        // Takes the first active tube segment's local right axis and reads it as an angle about
        // the up axis. Right left unchanged reads 0°; a quarter turn that sends it to (0, 0, -1)
        // reads -90°.
        var side = GameObject.FindGameObjectWithTag("tube").transform.rotation * Vector3.right;
        return $"[{panel}] {meter} | {UI.hScoreUI[0].text} | sound {UI.AudioImage.sprite?.name} | ball y {Ball.transform.position.y:F1} speed {Ball.speed:F2} | camera y {GameObject.FindGameObjectWithTag("MainCamera").transform.position.y:F1} | tube {MathF.Atan2(side.z, side.x) * 180 / MathF.PI:F0}°";
    }

    /// <summary>
    /// SetParent keeps the world position, so a new child stays at the world origin wherever its
    /// parent is. Children that need a place set localPosition afterwards.
    /// </summary>
    static GameObject Make(string name, GameObject parent = null, bool active = true)
    {
        var g = new GameObject(name);
        g.transform.SetParent(parent?.transform);
        g.SetActive(active);
        return g;
    }

    /// <summary>
    /// Returns the component, not the object.
    /// </summary>
    static T Add<T>(string name, GameObject parent, bool active = true) where T : Component, new() => Make(name, parent, active).AddComponent<T>();

    // Prefabs sit under an inactive holder, so they get no messages, finds or contacts.
    static GameObject Pickup(string tag, GameObject prefabs)
    {
        // The object gets the same name and tag, and its Collider keeps the default radius 0.5.
        var g = Make(tag, prefabs);
        g.tag = tag;
        g.AddComponent<Collider>();
        g.AddComponent<TurnAround>();
        return g;
    }

    // Build index 0, as the Unity scene holds it.
    static void Scene()
    {
        // The holder is inactive, so nothing under it gets Awake, Update or physics. Instantiate
        // copies take the prefab's own active flag.
        var prefabs = Make("prefabs", null, false);
        var canvas = Make("Canvas");
        // The order is start, game, pause, death. Only start is shown at first, and the tests
        // index the panels in this order.
        var panels = new[] { "start", "game", "pause", "death" }.Select((n, i) => Make(n, canvas, i == 0)).ToArray();

        var ball = Make("Ball");
        ball.tag = "Player";
        // The tests expect x 0 and z -6 to hold, and height 30 to read as 0 M.
        ball.transform.position = new Vector3(0, 30, -6);
        ball.AddComponent<Rigidbody>();
        ball.AddComponent<Collider>();
        Ball = ball.AddComponent<BallMovement>();
        // Five sources; the tests expect the fifth to be playing after a death.
        Ball.Sounds = Enumerable.Range(0, 5).Select(i => ball.AddComponent<AudioSource>()).ToArray();
        Ball.Parent = Make("Parent");
        Ball.Center = Make("Center");
        Ball.whiteUI = Add<Image>("flash", canvas, false).gameObject;
        Ball.healthSprite = Make("shield", canvas, false);
        Ball.meter = Add<Text>("meter", panels[1]).gameObject;
        Ball.DeathMeter = Add<Text>("deathMeter", panels[3]);
        Ball.meterDeath = Ball.DeathMeter.gameObject;
        Ball.ContinueButton = Make("continue", panels[3]);
        Ball.red = new Color(1, 0, 0);
        Ball.UIPanels = panels;
        // Pickups live under the prefab holder. Boosts is in the order clock, speed-up, bomb, and
        // the tests index it that way.
        Ball.plusHealth = Pickup("health", prefabs);
        Ball.AdBlock = Pickup("ad", prefabs);
        Ball.Boosts = new[] { Pickup("clock", prefabs), Pickup("speedUp", prefabs), Pickup("bomb", prefabs) };

        var camera = Make("Camera");
        camera.tag = "MainCamera";
        camera.transform.position = new Vector3(0, 21, -21);
        camera.AddComponent<CameraFolow>();

        var music = Make("Music");
        music.AddComponent<AudioSource>().Play();
        music.AddComponent<Music>();

        var manager = Make("UIManager");
        manager.tag = "UIManager";
        UI = manager.AddComponent<UIManager>();
        UI.Meter = Ball.meter.GetComponent<Text>();
        UI.HighPrefab = Make("record", prefabs);
        UI.UIPanels = panels;
        // The music's source comes first, then the ball's five, so index 0 is always the music.
        UI.ASources = Ball.Sounds.Prepend(music.GetComponent<AudioSource>()).ToArray();
        UI.AudioImage = Add<Image>("sound", canvas);
        // Index 0 is expected while sound is on, index 1 while muted.
        UI.onOff = new[] { new Sprite { name = "on" }, new Sprite { name = "off" } };
        // One best-score text on the pause panel and one on the death panel.
        UI.hScoreUI = new[] { Add<Text>("best", panels[2]), Add<Text>("best", panels[3]) };
        UI.fSyle = FontStyle.Bold;
        // No field holds this text; it is reached only through its tag.
        Add<Text>("highscore", panels[0]).gameObject.tag = "highscore";

        // A pipe segment: its forward axis points up; 4 rows of 8 blocks, radius 6 from the axis.
        var segment = Make("segment", prefabs);
        segment.tag = "tube";
        // Euler(-90, 0, 0) turns local forward (0, 0, 1) to world up (0, 1, 0) and local y to
        // world -z.
        segment.transform.rotation = Quaternion.Euler(-90, 0, 0);
        var mechanics = segment.AddComponent<Mechanics>();
        // i % 8 picks one of 8 angles 45° apart, and i / 8 picks one of 4 rows at local z 1.5,
        // 4.5, 7.5 and 10.5. For i = 10 the angle is 90° and the row is 1, giving localPosition
        // (0, 6, 4.5). The segment's turn puts that 4.5 above the segment and 6 toward -z, on the
        // ball's line.
        mechanics.Blocks = Enumerable.Range(0, 32).Select(i =>
        {
            // Made inactive; the tests expect only some blocks to be shown in each live segment.
            var block = Make("block", segment, false);
            block.tag = "blend";
            var angle = i % 8 * MathF.PI / 4;
            block.transform.localPosition = new Vector3(6 * MathF.Cos(angle), 6 * MathF.Sin(angle), i / 8 * 3 + 1.5f);
            block.AddComponent<Collider>().radius = 1;
            return block;
        }).ToArray();
        var spawner = Make("PipeSpawner").AddComponent<PipeSpawner>();
        spawner.roadLength = -12;
        spawner.roadPrefabs = new[] { segment };

        Make("Destroyer").AddComponent<Destroyer>();
        Make("Banner").AddComponent<Banner>();
        // Grey to start with; the tests expect it to get another colour.
        Make("GameManager").AddComponent<GameManager>().Renk = new Material { color = new Color(0.5f, 0.5f, 0.5f) };

        // Each entry is a command word, the object that must be shown for it, and what a click
        // calls.
        buttons = new List<(string, GameObject, Action)>
        {
            ("pause", Make("pause", panels[1]), UI.Pause),
            ("resume", Make("resume", panels[2]), UI.Continue),
            ("continue", Ball.ContinueButton, Ball.Continue),
            ("restart", Make("restart", panels[2]), Restart),
            ("restart", Make("restart", panels[3]), Restart),
            ("mute", UI.AudioImage.gameObject, UI.ChangeMute),
            ("quit", Make("quit", canvas), UI.QuitGame),
        };
    }
}
