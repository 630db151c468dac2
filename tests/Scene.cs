using System;
using System.Linq;
using System.Runtime.CompilerServices;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Loads the host's scenes and plays them as a player would, by the host's commands.</summary>
static class Scene
{
    // The host's sprite order, which SetType and the shooters' index follow.
    public static readonly string[] Colours = { "Blue", "Cyan", "Gray", "Green", "Orange", "Purple", "Red" };

    static Scene()
    {
        RuntimeHelpers.RunClassConstructor(typeof(Host).TypeHandle);
    }

    /// <summary>Loads a scene with its first frame run; colours are drawn from the seed.</summary>
    public static void Load(string scene, int seed = 1)
    {
        UnityEngine.Random.InitState(seed);
        Do(scene);
    }

    /// <summary>Loads a scene whose grids start empty, for a test to lay out its own bubbles.</summary>
    public static void LoadEmpty(string scene)
    {
        UnityEngine.Random.InitState(1);
        Application.LoadLevel(scene);
        Engine.SetField(Manager(), "maxRows", 0);
        Do("wait 0.02");
    }

    public static void Do(string command)
    {
        Assert.Equal("", Host.Command(command));
    }

    public static MonoBehaviour Manager()
    {
        return Host.Manager();
    }

    public static T Get<T>(string name)
    {
        return GameObject.Find(name).GetComponent<T>();
    }

    public static GameObject[] Grid()
    {
        return GameObject.FindGameObjectsWithTag("GridBubble");
    }

    /// <summary>The colour index of the bubble that a shooter or preview shows.</summary>
    public static int Shown(string name)
    {
        return Array.IndexOf(Colours, Get<SpriteRenderer>(name).sprite.name);
    }

    /// <summary>The bubble's BubbleMechanics, or its BubbleMechanics2 in the dual scene.</summary>
    public static dynamic Mechanics(GameObject bubble)
    {
        return (object)bubble.GetComponent<BubbleMechanics>() ?? bubble.GetComponent<BubbleMechanics2>();
    }

    /// <summary>A grid bubble placed as the managers place theirs, before its Start runs.</summary>
    public static GameObject Bubble(float x, float y, int colour, bool isCpu = false)
    {
        dynamic manager = Manager();
        GameObject bubble = (GameObject)UnityEngine.Object.Instantiate(manager.ball, new Vector3(x, y, 0), Quaternion.Euler(0, 0, 0));
        bubble.tag = "GridBubble";
        dynamic mechanics = Mechanics(bubble);
        mechanics.isStatic = true;
        mechanics.SetType(colour);
        if (mechanics is BubbleMechanics2)
        {
            mechanics.isCpu = isCpu;
        }
        return bubble;
    }

    /// <summary>The bubble that is flying, fired by the player or else by the computer.</summary>
    public static GameObject Fired(bool byCpu = false)
    {
        return UnityEngine.Object.FindObjectsOfType<Rigidbody2D>().Select(body => body.gameObject)
            .Single(go => go.tag != "GridBubble" && (go.GetComponent<BubbleMechanics2>() == null || go.GetComponent<BubbleMechanics2>().isCpu == byCpu));
    }

    public static float Angle(Vector3 direction)
    {
        return Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg;
    }
}
