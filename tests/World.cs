using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Starts the game as a new process would, through the example's own builders and commands.</summary>
static class World
{
    /// <summary>Runs as the tests load, before any test sets LANG itself.</summary>
    [System.Runtime.CompilerServices.ModuleInitializer]
    internal static void englishByDefault()
    {
        Environment.SetEnvironmentVariable("LANG", "en_US.UTF-8");
    }

    /// <summary>A new start with empty saved prefs; prefs, when given, are saved before the start.</summary>
    public static void start(Action prefs = null)
    {
        Environment.SetEnvironmentVariable("PLAYERPREFS_PATH", Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid() + ".json"));
        restart(prefs);
    }

    /// <summary>A new start that keeps the saved prefs.</summary>
    public static void restart(Action prefs = null)
    {
        newProcess();
        prefs?.Invoke();
        Play.start();
    }

    /// <summary>The process's state as at its start, with nothing loaded.</summary>
    public static void newProcess()
    {
        Host.restart();
        UnityEngine.Random.InitState(7);
        Scenes.skins = null;
        foreach (var type in typeof(MenuManager).Assembly.GetTypes().Where(t => t != typeof(ImageCacher) && !t.Name.StartsWith("<")))
            foreach (var field in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
                if (!field.IsInitOnly && !field.IsLiteral)
                    field.SetValue(null, field.FieldType.IsValueType ? Activator.CreateInstance(field.FieldType) : null);
    }

    public static MenuManager menu { get { return Scenes.menu; } }
    public static GameManager game { get { return Scenes.menu.gameManager; } }
    public static Transform light { get { return game.mask.transform; } }
    public static Vector3 ball { get { return game.player.transform.position; } }

    public static ActivatedObjectInsideMask[] live(string name)
    {
        return game.containerObjects.GetComponentsInChildren<ActivatedObjectInsideMask>().Where(o => o.name.StartsWith(name)).ToArray();
    }

    /// <summary>Starts a run and waits until the light has grown and the objects are queued.</summary>
    public static void play()
    {
        Play.run("click play");
        while (light.localScale.x < 2f) Host.frame();
    }

    /// <summary>Stops the ball where it is, so that the light reaches nothing new.</summary>
    public static void holdStill()
    {
        game.GetComponent<SwipeManager>().setCurrentSwipe(new Vector2(0, 0));
    }

    /// <summary>Holds the ball still for a run of the given length, then lets the light fall to 0.5 and the death animation end.</summary>
    public static void loseAfter(float seconds)
    {
        holdStill();
        Play.wait(seconds);
        light.localScale = new Vector3(0.5f, 0.5f);
        Play.wait(1.1f);
    }

    /// <summary>Lets the light reach every queued object for one frame, then sets it to scale (at most 2).</summary>
    public static void reveal(float scale)
    {
        light.localScale = new Vector3(40, 40);
        Host.frame();
        light.localScale = new Vector3(scale, scale);
    }

    /// <summary>What the action printed.</summary>
    public static string output(Action action)
    {
        var before = Console.Out;
        var writer = new StringWriter();
        Console.SetOut(writer);
        try
        {
            action();
        }
        finally
        {
            Console.SetOut(before);
        }
        return writer.ToString();
    }
}
