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
    static StringWriter log;
    static BallMovement Ball => Game.Ball;
    static GameObject[] Panels => Game.UI.UIPanels;
    static Collider BallCollider => Ball.GetComponent<Collider>();
    static CameraFolow Camera => GameObject.FindGameObjectWithTag("MainCamera").GetComponent<CameraFolow>();
    static GameObject Block => All<PipeSpawner>()[0].roadPrefabs[0].GetComponent<Mechanics>().Blocks[0];

    static string NewPrefs() => Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".prefs");

    // A new process starts with Music's statics empty.
    static void Launch(string prefs = null)
    {
        typeof(Music).GetField("_instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        ((List<GameObject>)typeof(Music).GetField("_ddolObjects", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null)).Clear();
        Console.SetOut(log = new StringWriter());
        Game.Launch(prefs ?? NewPrefs());
    }

    static void Run(int frames) => Game.Command("wait " + frames);

    static int RunUntil(Func<bool> done, int most = 1000)
    {
        int frames = 0;
        for (; !done() && frames < most; frames++) Engine.Frame();
        return frames;
    }

    static List<T> All<T>() => Engine.objects.Where(g => g.activeInHierarchy).Select(g => g.GetComponent<T>()).Where(c => c != null).ToList();

    // A copy of one of the scene's prefabs, placed relative to the ball.
    static GameObject Place(GameObject prefab, Vector3 offset)
    {
        var copy = UnityEngine.Object.Instantiate(prefab, Ball.transform.position + offset, Quaternion.identity);
        copy.SetActive(true);
        return copy;
    }

    static GameObject Die()
    {
        var block = Place(Block, Vector3.up * 1.4f);
        Run(1);
        return block;
    }

    static void Near(float expected, float actual, float within = 0.01f) => Assert.InRange(actual, expected - within, expected + within);

    [Fact]
    public void StartPanelHoldsTheBallUntilTheFirstPress()
    {
        Launch();
        Run(30);
        Assert.True(Panels[0].activeSelf);
        Assert.False(Panels[1].activeSelf);
        Assert.Equal(30, Ball.transform.position.y);
        Assert.Equal(RigidbodyConstraints.FreezePositionX | RigidbodyConstraints.FreezePositionY, Ball.GetComponent<Rigidbody>().constraints);
        Assert.Equal(28, Engine.objects.Single(g => g.name == "record" && g.activeInHierarchy).transform.position.y);
        Assert.Equal("0", GameObject.FindGameObjectWithTag("highscore").GetComponent<Text>().text);
        Game.Command("tap");
        Assert.False(Panels[0].activeSelf);
        Assert.True(Panels[1].activeSelf);
        Run(10);
        Assert.True(Ball.transform.position.y > 32);
    }
}
