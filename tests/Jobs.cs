/*
 * xUnit tests that drive the example host through Game.Launch, Game.Command and Engine.Frame, then
 * check the game's objects and the engine's state. Every test starts with Launch, which clears
 * Music's statics by reflection, routes console output into a fresh StringWriter and uses a new
 * preferences file unless one is passed. Helpers place activated copies of scene prefabs relative
 * to the ball, run frames by command or until a condition holds, and compare floats within a
 * tolerance. All tests share the engine's static state, so the assembly attribute turns off
 * parallel runs.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test starts the example's scene as a new launch would and plays it as the host does.
public class Jobs
{
    /// <summary>
    /// Holds all console output since the latest Launch, including Debug.Log lines and the banner's
    /// messages, so tests can search it for ads.
    /// </summary>
    static StringWriter log;
    /// <summary>
    /// These read through Game or the engine on each use, so after a restart they follow the
    /// rebuilt scene's objects.
    /// </summary>
    static BallMovement Ball => Game.Ball;
    static GameObject[] Panels => Game.UI.UIPanels;
    static Collider BallCollider => Ball.GetComponent<Collider>();
    static CameraFolow Camera => GameObject.FindGameObjectWithTag("MainCamera").GetComponent<CameraFolow>();
    /// <summary>
    /// The first block of the segment prefab, under the inactive prefab holder. The block is itself
    /// inactive, which is why Place activates every copy.
    /// </summary>
    static GameObject Block => All<PipeSpawner>()[0].roadPrefabs[0].GetComponent<Mechanics>().Blocks[0];

    /// <summary>
    /// A fresh name on each call, so no test starts from a best score or a mute saved by another.
    /// </summary>
    static string NewPrefs() => Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".prefs");

    // A new process starts with Music's statics empty.
    static void Launch(string prefs = null)
    {
        // Engine.Launch clears only the engine's own lists; without this, Music's statics from an
        // earlier test would carry over.
        typeof(Music).GetField("_instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        ((List<GameObject>)typeof(Music).GetField("_ddolObjects", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null)).Clear();
        // Redirected before the launch, so the banner lines written during it land in log.
        Console.SetOut(log = new StringWriter());
        Game.Launch(prefs ?? NewPrefs());
    }

    /// <summary>
    /// Goes through the host's command, so the frames run with the finger up; the status it returns
    /// is dropped.
    /// </summary>
    static void Run(int frames) => Game.Command("wait " + frames);

    /// <summary>
    /// Checks the condition before each frame and returns how many frames ran: 0 if it already
    /// holds, most if it never does.
    /// </summary>
    static int RunUntil(Func<bool> done, int most = 1000)
    {
        int frames = 0;
        for (; !done() && frames < most; frames++) Engine.Frame();
        return frames;
    }

    /// <summary>
    /// Only objects active in the hierarchy are listed, in the order they were made, so prefabs and
    /// destroyed objects are left out.
    /// </summary>
    static List<T> All<T>() => Engine.objects.Where(g => g.activeInHierarchy).Select(g => g.GetComponent<T>()).Where(c => c != null).ToList();

    // A copy of one of the scene's prefabs, placed relative to the ball.
    static GameObject Place(GameObject prefab, Vector3 offset)
    {
        // Instantiate points the copy's fields at its own parts. The copy is a root object with
        // identity rotation, placed at the ball's position plus the offset.
        var copy = UnityEngine.Object.Instantiate(prefab, Ball.transform.position + offset, Quaternion.identity);
        // Prefab blocks are inactive and copies take that flag, so each copy must be switched on.
        copy.SetActive(true);
        return copy;
    }

    static GameObject Die()
    {
        // 1.4 is less than the ball's radius 0.5 plus the block's 1, so contact starts on the next
        // frame's physics step.
        var block = Place(Block, Vector3.up * 1.4f);
        Run(1);
        return block;
    }

    /// <summary>
    /// Inclusive at both ends.
    /// </summary>
    static void Near(float expected, float actual, float within = 0.01f) => Assert.InRange(actual, expected - within, expected + within);

    [Fact]
    public void StartPanelHoldsTheBallUntilTheFirstPress()
    {
        Launch();
        Run(30);
        Assert.True(Panels[0].activeSelf);
        Assert.False(Panels[1].activeSelf);
        // Gravity would pull the ball down, but the expected constraints zero its x and y
        // velocity.
        Assert.Equal(30, Ball.transform.position.y);
        Assert.Equal(RigidbodyConstraints.FreezePositionX | RigidbodyConstraints.FreezePositionY, Ball.GetComponent<Rigidbody>().constraints);
        // With a best of 0 the record marker stands at 28; the launch-to-launch test expects 2 ×
        // best + 28.
        Assert.Equal(28, Engine.objects.Single(g => g.name == "record" && g.activeInHierarchy).transform.position.y);
        Assert.Equal("0", GameObject.FindGameObjectWithTag("highscore").GetComponent<Text>().text);
        // A tap is one held frame, and the panels switch within it.
        Game.Command("tap");
        Assert.False(Panels[0].activeSelf);
        Assert.True(Panels[1].activeSelf);
        Run(10);
        Assert.True(Ball.transform.position.y > 32);
    }

    [Fact]
    public void BallClimbsAndTheMeterSavesTheBest()
    {
        Launch();
        Game.Command("tap");
        var y = Ball.transform.position.y;
        // The ball is nudged one unit off its line in z, and the test then expects z back at -6.
        Ball.transform.position += Vector3.forward;
        Run(60);
        // 60 frames at 1.5 × 10 / 60 a frame gives a climb of 15.
        Near(y + 60 * 10 * 1.5f / 60, Ball.transform.position.y, 0.3f);
        // The speed counts 62 frames of 1/60 s since launch (the launch frame, the tap and the 60
        // waited) at 1/70 a second: 1.5 + 62 / 60 / 70 ≈ 1.5148.
        Near(1.5f + 62 / 60f / 70, Ball.speed, 0.0001f);
        Assert.Equal(-6, Ball.transform.position.z);
        // The meter reads half the height less 15, rounded, so height 46 shows 8 M.
        var score = Mathf.Round(Ball.transform.position.y / 2 - 15);
        Assert.Equal(score + " M", Game.UI.Meter.text);
        Assert.Equal(score, PlayerPrefs.GetFloat("HighScore"));
        Assert.Equal((70, FontStyle.Bold), (Game.UI.Meter.fontSize, Game.UI.Meter.fontStyle));
    }

    [Fact]
    public void DragSpinsEverySegmentAboutTheUpAxis()
    {
        Launch();
        Run(3);
        var segments = All<Mechanics>();
        // Each live segment is expected to show between 1 and 15 of its 32 blocks.
        Assert.All(segments, m => Assert.InRange(m.Blocks.Count(b => b.activeSelf), 1, 15));
        var block = segments[0].Blocks.First(b => b.activeSelf).transform;
        var before = block.position;
        // Ten held frames at Mouse X 5. The block must keep its height and its distance from the
        // world's up axis, yet move more than 5 units, so it turns about that axis.
        Game.Command("drag 5 10");
        var after = block.position;
        Near(before.y, after.y);
        Near(new Vector3(before.x, 0, before.z).magnitude, new Vector3(after.x, 0, after.z).magnitude);
        Assert.True(Vector3.Distance(before, after) > 5);
        // One more frame with the finger up is expected to move the block further.
        Run(1);
        Assert.NotEqual(after, block.position);
    }

    [Fact]
    public void TubeGrowsAheadOfTheBallAndIsClearedBehindIt()
    {
        Launch();
        Run(2);
        var ys = All<Mechanics>().Select(m => m.transform.position.y).ToList();
        // After two frames, 23 segments stand 12 apart from 60 to 324, in the order made.
        Assert.Equal(Enumerable.Range(0, 23).Select(i => 60f + 12 * i), ys);
        Game.Command("tap");
        // Between the 24th and the 25th segment, the ball is expected to climb about 12, one
        // segment's height.
        RunUntil(() => All<Mechanics>().Count == 24);
        var y = Ball.transform.position.y;
        RunUntil(() => All<Mechanics>().Count == 25);
        Near(y + 12, Ball.transform.position.y, 0.3f);
        // A block 40 below the ball is expected to be gone within a frame; one 70 below is not.
        var behind = Place(Block, Vector3.down * 40);
        var farther = Place(Block, Vector3.down * 70);
        Run(1);
        Assert.False(behind.activeInHierarchy);
        Assert.True(farther.activeInHierarchy);
    }

    [Fact]
    public void RangeEdgeRisesOneEvery30SecondsAndStopsAt21()
    {
        Launch();
        // Expected to be 14 at launch and one more after 30 s of frames. It stops at 21, though
        // the next 9 steps of 30 s would reach 24.
        Assert.Equal(14, PlayerPrefs.GetInt("rangeEdge"));
        Run(30 * 60 + 1);
        Assert.Equal(15, PlayerPrefs.GetInt("rangeEdge"));
        Run(9 * 30 * 60);
        Assert.Equal(21, PlayerPrefs.GetInt("rangeEdge"));
    }

    [Fact]
    public void BlockEndsTheRun()
    {
        Launch();
        Game.Command("tap");
        var block = Die();
        Assert.True(Ball.Sounds[4].isPlaying);
        // Only the death panel is shown.
        Assert.Equal(new[] { false, false, false, true }, Panels.Select(p => p.activeSelf));
        Assert.False(Ball.meter.activeSelf);
        Assert.Equal(Mathf.Round(Ball.transform.position.y / 2 - 15) + " M", Ball.DeathMeter.text);
        Assert.Equal(Ball.red, Ball.whiteUI.GetComponent<Image>().color);
        Assert.Same(Ball.Parent.transform, block.transform.parent);
        Assert.NotNull(block.GetComponent<Rigidbody>());
        Assert.True(Ball.speed < 0.001f);
        Assert.False(Camera.enabled);
        var camera = Camera.transform;
        // The camera is expected to jump to 7 below and 16 behind the block and face it.
        Assert.Equal(block.transform.position + new Vector3(0, -7, -16), camera.position);
        Near(0, Vector3.Distance(camera.rotation * Vector3.forward, (block.transform.position - camera.position).normalized));
        var y = Ball.transform.position.y;
        // Six frames later the flash is expected gone and the ball falling.
        Run(6);
        Assert.False(Ball.whiteUI.activeSelf);
        Assert.True(Ball.transform.position.y < y);
    }

    [Fact]
    public void ContinueComesOnceAfterAnAd()
    {
        Launch();
        Game.Command("tap");
        Die();
        var y = Ball.transform.position.y;
        Run(10);
        // The continue click shows a rewarded ad, which always finishes here. The ball is then
        // expected back at x 0, z -6, at the height where it died.
        Game.Command("continue");
        Assert.Contains("ad shown: rewardedVideo", log.ToString());
        Near(0, Vector3.Distance(new Vector3(0, y, -6), Ball.transform.position), 0.001f);
        Assert.Equal(new[] { false, true, false, false }, Panels.Select(p => p.activeSelf));
        Assert.True(Camera.enabled);
        Assert.Equal(1.5f, Ball.speed);
        var start = Engine.now;
        // The collider is expected to stay off for about 1 s of game time.
        RunUntil(() => BallCollider.enabled);
        Near(1, (float)(Engine.now - start), 0.02f);
        Die();
        // After a second death continue is hidden, so the command is refused.
        Assert.Equal("continue is not shown", Game.Command("continue"));
    }

    [Fact]
    public void ClockSlowsTheBallAndAnAdSlowsTime()
    {
        Launch();
        Game.Command("tap");
        // 0.5 above the ball is within both radii, 0.5 + 0.5, so the clock is taken on the next
        // frame.
        var clock = Place(Ball.Boosts[0], Vector3.up * 0.5f);
        Run(1);
        Assert.False(clock.activeInHierarchy);
        Near(0.5f, Ball.speed);
        // Half speed is expected to last 120 frames, 2 s at time scale 1.
        Assert.Equal(120, RunUntil(() => Ball.speed > 1));
        Near(1.5f, Ball.speed);
        Place(Ball.AdBlock, Vector3.up * 0.5f);
        Run(1);
        Assert.Contains("ad shown: rewardedVideo", log.ToString());
        Assert.Equal(0.3f, Time.timeScale);
        // 0.7 s of game time takes 0.7 / 0.3 × 60 = 140 frames when each frame adds 0.3 / 60 s.
        Near(0.7f / 0.3f * 60, RunUntil(() => Time.timeScale == 1), 1);
    }

    [Fact]
    public void SpeedUpRushesThenStallsAndRestores()
    {
        Launch();
        Game.Command("tap");
        var speed = Ball.speed;
        Place(Ball.Boosts[1], Vector3.up * 0.5f);
        Run(1);
        Assert.True(Ball.speed < 0.001f);
        Assert.False(BallCollider.enabled);
        // During the rush, Camera.frame and rotSpeed are expected at 3 and 0.
        Assert.Equal((3f, 0f), (Camera.frame, PlayerPrefs.GetFloat("rotSpeed")));
        // Expected about 18 frames to reach speed 10, then 120 while above 1, then 18 to climb
        // back above 1 at the old speed, then 120 until the collider returns. Three of the ball's
        // coroutines are still listed afterwards.
        Near(18, RunUntil(() => Ball.speed >= 10), 1);
        Near(120, RunUntil(() => Ball.speed < 1), 1);
        Assert.Equal(10, PlayerPrefs.GetFloat("rotSpeed"));
        Near(18, RunUntil(() => Ball.speed > 1), 1);
        Near(speed, Ball.speed);
        Assert.Equal(0.9f, Camera.frame);
        Near(120, RunUntil(() => BallCollider.enabled), 1);
        Assert.Equal(3, Engine.routines.Count(r => r.owner == Ball));
    }

    [Fact]
    public void BombBlowsBlocksLooseInSlowMotion()
    {
        Launch();
        Game.Command("tap");
        Place(Ball.Boosts[2], Vector3.up * 0.5f);
        Run(1);
        Assert.True(Ball.whiteUI.activeSelf);
        Assert.Equal(0.7f, Time.timeScale);
        Assert.False(BallCollider.enabled);
        // Every collider within 40 of the ball is expected to have a Rigidbody, which blocks do
        // not start with.
        var near = Physics.OverlapSphere(Ball.transform.position, 40);
        Assert.NotEmpty(near);
        Assert.All(near, c => Assert.NotNull(c.GetComponent<Rigidbody>()));
        var start = Engine.now;
        // The cap of 200 frames covers 1.7 s at scale 0.7, about 146 frames, since Engine.now
        // counts scaled time.
        RunUntil(() => Time.timeScale == 1, 200);
        Near(1.7f, (float)(Engine.now - start), 0.02f);
        Assert.False(Ball.whiteUI.activeSelf);
        Near(120, RunUntil(() => BallCollider.enabled), 1);
    }

    [Fact]
    public void HealthShieldTakesTheFirstThingItTouches()
    {
        Launch();
        Game.Command("tap");
        Place(Ball.plusHealth, Vector3.up * 0.5f);
        Run(1);
        Assert.True(Ball.healthSprite.activeSelf);
        Assert.False(BallCollider.enabled);
        // The shield is expected to start no coroutine on the ball.
        Assert.DoesNotContain(Engine.routines, r => r.owner == Ball);
        // Blocks 3 and 6 above the ball; only the first one reached is expected to go.
        var first = Place(Block, Vector3.up * 3);
        var next = Place(Block, Vector3.up * 6);
        RunUntil(() => !first.activeInHierarchy, 20);
        Assert.False(first.activeInHierarchy);
        Assert.True(next.activeInHierarchy);
        Assert.False(Ball.healthSprite.activeSelf);
        Assert.True(BallCollider.enabled);
        Assert.Equal(3, Engine.routines.Count(r => r.owner == Ball));
    }

    [Fact]
    public void PickupsAppearAboveTheBallOnTheirClocks()
    {
        Launch();
        Game.Command("tap");
        // Each entry gives the tags that may appear, the second on the game clock and the height
        // above the ball. tags.Contains tests for substrings of that text.
        foreach (var (tags, seconds, above) in new[] { ("clock speedUp bomb", 16, 30), ("ad", 40, 25), ("health", 70, 35) })
        {
            GameObject Spawned() => All<TurnAround>().Select(t => t.gameObject).FirstOrDefault(g => tags.Contains(g.tag));
            // Stops 0.05 s short, so the block placed next is already there when the pickup
            // appears and is expected to be cleared. The cap of 10000 frames covers 70 s, which is
            // 4200 frames.
            RunUntil(() => Engine.now >= seconds - 0.05, 10000);
            var cleared = Place(Block, Vector3.up * above);
            RunUntil(() => Spawned() != null, 10);
            Near(seconds, (float)Engine.now, 0.02f);
            Assert.Equal(Ball.transform.position + Vector3.up * above, Spawned().transform.position);
            Assert.Same(Ball.Center.transform, Spawned().transform.parent);
            Assert.False(cleared.activeInHierarchy);
            // Removed so that the next entry's search does not find it.
            UnityEngine.Object.Destroy(Spawned());
        }
    }

    [Fact]
    public void CameraFollowsAtMostFrameAStep()
    {
        Launch();
        Game.Command("tap");
        var camera = Camera.transform;
        // Moved 10 down, the camera is expected to step 0.9 in one frame toward 9 below and 15
        // behind the ball, and to face the ball.
        camera.position += Vector3.down * 10;
        var before = camera.position;
        Run(1);
        var target = Ball.transform.position + new Vector3(0, -9, -15);
        Near(0.9f, Vector3.Distance(before, camera.position));
        Near(Vector3.Distance(before, target) - 0.9f, Vector3.Distance(camera.position, target));
        Near(0, Vector3.Distance(camera.rotation * Vector3.forward, (Ball.transform.position - camera.position).normalized));
    }

    [Fact]
    public void BestAndMuteAreKeptBetweenLaunches()
    {
        var prefs = NewPrefs();
        Launch(prefs);
        Game.Command("tap");
        Run(60);
        var best = PlayerPrefs.GetFloat("HighScore");
        Game.Command("mute");
        // Quit saves the preferences, so the next launch with the same file reads the best score
        // and the mute.
        Game.Command("quit");
        Launch(prefs);
        Assert.Equal(best + "", GameObject.FindGameObjectWithTag("highscore").GetComponent<Text>().text);
        Assert.Equal("HighScore= " + best, Game.UI.hScoreUI[0].text);
        // The record marker is expected at 2 × best + 28.
        Assert.Equal(best * 2 + 28, Engine.objects.Single(g => g.name == "record" && g.activeInHierarchy).transform.position.y);
        Assert.Same(Game.UI.onOff[1], Game.UI.AudioImage.sprite);
    }

    [Fact]
    public void QuitSavesThePreferencesAndEndsTheProgram()
    {
        var prefs = NewPrefs();
        Launch(prefs);
        // After quit the loop stops, so "wait 60" is never read. The three status lines are the
        // one at start, the one after tap and the one after quit.
        Console.SetIn(new StringReader("tap\nquit\nwait 60\n"));
        Game.Main(new[] { prefs });
        Assert.Equal(3, log.ToString().Split('\n').Count(l => l.StartsWith("[")));
        Assert.True(File.Exists(prefs));
    }

    [Fact]
    public void PauseFreezesTheBallUntilResume()
    {
        Launch();
        // The pause button sits on the game panel, which is hidden before the first tap.
        Assert.Equal("pause is not shown", Game.Command("pause"));
        Game.Command("tap");
        Game.Command("pause");
        Assert.Equal(new[] { false, false, true, false }, Panels.Select(p => p.activeSelf));
        var y = Ball.transform.position.y;
        Run(30);
        // 30 paused frames are expected to leave the height unchanged.
        Assert.Equal(y, Ball.transform.position.y);
        Game.Command("resume");
        Assert.Equal(new[] { false, true, false, false }, Panels.Select(p => p.activeSelf));
        Run(30);
        Assert.True(Ball.transform.position.y > y + 5);
    }

    [Fact]
    public void MuteFlipsEverySoundOnTheNextFrame()
    {
        Launch();
        foreach (var muted in new[] { true, false })
        {
            Game.Command("mute");
            // The preference changes at once; the sprite and the sources change only after a
            // frame.
            Assert.Equal(muted ? 1 : 0, PlayerPrefs.GetFloat("MuteValue"));
            Run(1);
            Assert.Same(Game.UI.onOff[muted ? 1 : 0], Game.UI.AudioImage.sprite);
            Assert.All(Game.UI.ASources, a => Assert.Equal(muted, a.mute));
        }
    }

    [Fact]
    public void RestartRebuildsTheSceneAndKeepsTheFirstMusic()
    {
        Launch();
        Game.Command("tap");
        Run(60);
        var best = PlayerPrefs.GetFloat("HighScore");
        var music = Game.UI.ASources[0];
        Game.Command("pause");
        Game.Command("restart");
        // The rebuilt scene is expected to start over at the start panel and height 30, keeping
        // the best score.
        Assert.True(Panels[0].activeSelf);
        Assert.Equal(30, Ball.transform.position.y);
        Assert.Equal("HighScore= " + best, Game.UI.hScoreUI[0].text);
        // The first launch's music is expected to be the only Music left and the source the
        // rebuilt UI mutes.
        Assert.Same(music, Game.UI.ASources[0]);
        Assert.Same(music.gameObject, All<Music>().Single().gameObject);
        Game.Command("mute");
        Run(1);
        Assert.True(music.mute);
    }

    [Fact]
    public void BannerIsLoadedAndShownAtTheBottom()
    {
        Launch();
        Assert.Contains("loaded smart-size banner", log.ToString());
        Assert.Contains("shown smart-size banner ca-app-pub-0000000000000000/0000000000 at the Bottom", log.ToString());
    }

    [Fact]
    public void TubeMaterialGetsARandomColour()
    {
        Launch();
        // The grey set by Scene is expected to be replaced.
        Assert.NotEqual(new Color(0.5f, 0.5f, 0.5f), All<GameManager>().Single().Renk.color);
    }

    [Fact]
    public void PickupsTurnADegreeAFrameAboutTheUpAxis()
    {
        Launch();
        // (0, 10, 6) from the ball at (0, 30, -6) puts the pickup at (0, 40, 0). 90 frames at one
        // degree a frame turn its forward to right, while its position stays.
        var pickup = Place(Ball.Boosts[0], new Vector3(0, 10, 6));
        Run(90);
        Assert.Equal(new Vector3(0, 40, 0), pickup.transform.position);
        Near(0, Vector3.Distance(Vector3.right, pickup.transform.rotation * Vector3.forward));
    }
}
