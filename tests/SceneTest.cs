using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;

// The engine's state is static: tests run one at a time, each on a freshly loaded scene.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Each test loads the example's game scene and drives it with the example's commands.</summary>
public abstract class SceneTest
{
    protected readonly GameScene scene = Program.scene = GameScene.Load();

    protected Transform player => scene.player.transform;
    protected ActorHealth playerHealth => scene.player.GetComponent<ActorHealth>();

    protected static void Run(params string[] commands)
    {
        foreach (string c in commands) Program.Run(c);
    }

    /// <summary>What the commands print, Debug.Log lines included.</summary>
    protected static string Output(params string[] commands)
    {
        TextWriter console = Console.Out;
        var output = new StringWriter();
        Console.SetOut(output);
        try
        {
            Run(commands);
        }
        finally
        {
            Console.SetOut(console);
        }
        return output.ToString();
    }

    protected void WithoutEnemies()
    {
        scene.enemy.SetActive(false);
        scene.sweeper.SetActive(false);
    }

    /// <summary>Keeps the sweeper away and the enemy where it stands, doing nothing.</summary>
    protected ActorHealth StillEnemy(float x, float y)
    {
        scene.sweeper.SetActive(false);
        scene.enemy.transform.position = new Vector3(x, y, 0f);
        scene.enemy.GetComponent<AiMove>().enabled = false;
        scene.enemy.GetComponent<AiAtt>().enabled = false;
        scene.enemy.GetComponent<AiSkill>().enabled = false;
        return scene.enemy.GetComponent<ActorHealth>();
    }

    /// <summary>Seeds Random so that its next call draws what the test needs.</summary>
    protected static void SeedFor(Func<bool> firstDraw)
    {
        int seed = 0;
        do
        {
            Random.InitState(++seed);
        }
        while (!firstDraw());
        Random.InitState(seed);
    }

    protected void ClearTerrain(int layers)
    {
        Host.Step();
        for (int i = 0; i < layers; i++)
        {
            Texture2D t = scene.terrain[i].sprite.texture;
            t.SetPixels(new Color[t.width * t.height]);
        }
    }

    protected int Dug(int layer) => scene.terrain[layer].sprite.texture.GetPixels().Count(c => c.a <= 0.1f);

    protected string Played() => string.Join(" ", scene.player.GetComponent<PlayerMusic>().sfxSource.played.Select(c => c.name));

    protected static Wall2D[] Walls() => Object.FindObjectsOfType<Wall2D>().OrderBy(w => w.a.x).ToArray();

    protected static void Near(Vector2 expected, Vector2 actual, float tolerance = 0.05f)
    {
        Assert.True(Vector2.Distance(expected, actual) <= tolerance, $"expected {expected}, got {actual}");
    }
}
