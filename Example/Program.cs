using System;
using System.Globalization;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using Object = UnityEngine.Object;

/// <summary>
/// The start: does the engine's part for the scripts. It loads the game scene, then plays it from
/// commands read from standard input, one a line, until the input ends.
/// </summary>
public static class Program
{
    public static GameScene scene;

    /// <summary>
    /// Commands run until ReadLine returns null at the end of input. There is no quit command.
    /// </summary>
    public static void Main()
    {
        scene = GameScene.Load();
        string line;
        while ((line = Console.ReadLine()) != null) Run(line);
    }

    /// <summary>Runs one typed command.</summary>
    public static void Run(string line)
    {
        // Empty entries are dropped, so runs of spaces and blank lines are harmless. A tab is not
        // a separator.
        string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0) return;
        // Only parse and argument errors are reported and skipped. That means FormatException from
        // a bad number, IndexOutOfRangeException from a missing word, and ArgumentException from
        // an unknown key name or field kind. Any other exception ends the program.
        try
        {
            Run(words);
        }
        catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException || e is ArgumentException)
        {
            Console.WriteLine($"cannot read '{line}': {e.Message}");
        }
    }

    static void Run(string[] w)
    {
        switch (w[0])
        {
            case "mouse":
                Mouse(F(w[1]), F(w[2]));
                Host.Step();
                break;
            case "key":
                // Press and release are both set before the single step, so no frame runs between
                // them.
                Host.SetKey(Key(w[1]), true);
                Host.SetKey(Key(w[1]), false);
                Host.Step();
                break;
            case "hold":
                Host.SetKey(Key(w[1]), true);
                Host.Run(F(w[2]));
                // The release gets its own step so scripts see the key go up.
                Host.SetKey(Key(w[1]), false);
                Host.Step();
                break;
            case "down":
            case "up":
                Host.SetMouseButton(0, w[0] == "down");
                Host.Step();
                break;
            case "click":
            case "rightclick":
                // One step runs with the button down and one with it up, so a click spans two
                // frames.
                int button = w[0] == "click" ? 0 : 1;
                Host.SetMouseButton(button, true);
                Host.Step();
                Host.SetMouseButton(button, false);
                Host.Step();
                break;
            case "drag":
                Mouse(F(w[1]), F(w[2]));
                Host.SetMouseButton(0, true);
                Host.Step();
                for (int i = 1; i <= 10; i++)
                {
                    // Point i lies at fraction i/10 of the way. For example, "drag 0 0 10 0" moves
                    // x through 1, 2, ... 10. The tenth point equals the end, so the release
                    // happens at the end position.
                    Mouse(F(w[1]) + (F(w[3]) - F(w[1])) * i / 10f, F(w[2]) + (F(w[4]) - F(w[2])) * i / 10f);
                    Host.Step();
                }
                Mouse(F(w[3]), F(w[4]));
                Host.SetMouseButton(0, false);
                Host.Step();
                break;
            case "wait":
                Host.Run(F(w[1]));
                break;
            case "show":
                Show();
                break;
            case "dropdown":
                scene.dropdowns[0].value = int.Parse(w[1]);
                scene.dropdowns[1].value = int.Parse(w[2]);
                scene.dropdownButton.onClick.Invoke();
                Console.WriteLine(scene.dropdownText.text);
                break;
            case "type":
                TMP_InputValidator validator = w[1] == "phone" ? scene.phoneValidator : w[1] == "digits" ? scene.digitValidator : throw new ArgumentException("phone or digits");
                string text = "";
                int pos = 0;
                // The words are joined back with single spaces, so extra spaces typed between them
                // are lost. Each command starts from an empty field with the caret at 0.
                foreach (char ch in string.Join(" ", w.Skip(2))) validator.Validate(ref text, ref pos, ch);
                Console.WriteLine($"field: {text}");
                break;
            case "hover":
                // The event system calls this when the pointer enters the text.
                scene.selector.OnPointerEnter(new PointerEventData());
                Console.WriteLine($"text colour: {scene.selector.GetComponent<TMP_Text>().color}");
                break;
            default:
                Console.WriteLine($"unknown command '{w[0]}': mouse, key, hold, down, up, click, rightclick, drag, wait, show, dropdown, type, hover");
                break;
        }
    }

    /// <summary>
    /// The invariant culture reads "1.5" the same way in every locale. "1,5" throws
    /// FormatException.
    /// </summary>
    static float F(string s) => float.Parse(s, CultureInfo.InvariantCulture);

    /// <summary>
    /// Names are case-sensitive KeyCode names such as W or Alpha1. A numeric string also parses, as
    /// the enum value.
    /// </summary>
    static KeyCode Key(string name) => Enum.Parse<KeyCode>(name);

    /// <summary>
    /// z 0 is the plane the sprites lie on.
    /// </summary>
    static void Mouse(float x, float y) => Host.SetMousePosition(Camera.main.WorldToScreenPoint(new Vector3(x, y, 0f)));

    static void Show()
    {
        Console.WriteLine($"time {Time.time:F2}");
        // Unity's null test treats a destroyed player as missing too.
        var health = scene.player ? scene.player.GetComponent<ActorHealth>() : null;
        if (health)
        {
            Transform t = scene.player.transform;
            Console.WriteLine($"player {(Vector2)t.position} facing {t.eulerAngles.z:F0} hp {health._hp} of {health.maxHP} on {scene.digSystem.GetTerrainAtPosition(t.position)}");
            PlayerUIManager bar = Object.FindObjectsOfType<PlayerUIManager>().FirstOrDefault(b => b.playerHealth == health);
            Console.WriteLine($"health bar {(bar ? bar.healthText.text : "none")}");
        }
        else
        {
            Console.WriteLine("player gone");
        }
        string state = PlayerActionState.Instance ? PlayerActionState.Instance.CurrentMode.ToString() : "none";
        Console.WriteLine($"mode {state}, skill system {scene.skillSystem.CurrentMode}, crosshair {scene.crosshair.crosshairImage.sprite.name}");
        for (int i = 0; i < 3; i++)
        {
            SkillCooldownItem item = scene.skillItems[i];
            string label = item.cooldownLabel.gameObject.activeSelf ? item.cooldownLabel.text : "-";
            string mask = item.cooldownMask.enabled ? item.cooldownMask.fillAmount.ToString("F2", CultureInfo.InvariantCulture) : "off";
            Console.WriteLine($"skill {i + 1}: label {label}, mask {mask}, button {(item.skillButton.interactable ? "on" : "off")}");
        }
        foreach (Wall2D wall in Object.FindObjectsOfType<Wall2D>()) Console.WriteLine($"wall {wall.a} to {wall.b}");
        foreach (LineRenderer lr in Object.FindObjectsOfType<LineRenderer>().Where(l => l.name == "AI_Wall")) Console.WriteLine($"enemy wall {(Vector2)lr.GetPosition(0)} to {(Vector2)lr.GetPosition(1)}");
        // NameToLayer gives -1 for an unknown layer name, and no object has that layer, so the
        // count is then 0.
        int residues = Object.FindObjectsOfType<Transform>().Count(t => t.gameObject.layer == LayerMask.NameToLayer("Residue"));
        Console.WriteLine($"residues {residues}, bullets {Object.FindObjectsOfType<Bullet2D>().Length}, enemy bullets {Object.FindObjectsOfType<AiBullet>().Length}");
        // A pixel counts as dug at alpha 0.1 or below, the complement of the > 0.1 test AiSkill
        // uses for a visible pixel.
        Console.WriteLine("dug " + string.Join(", ", scene.terrain.Select(l => $"{l.name} {l.sprite.texture.GetPixels().Count(c => c.a <= 0.1f)}")));
        foreach (GameObject e in new[] { scene.enemy, scene.sweeper }.Where(e => e))
        {
            ActorHealth hp = e.GetComponent<ActorHealth>();
            Console.WriteLine($"enemy {e.name} {(Vector2)e.transform.position} hp {(hp ? hp._hp.ToString() : "-")}");
        }
        // Instantiated copies are named after the prefab with "(Clone)" appended. A renamed clone
        // is not counted.
        Console.WriteLine($"spawned {Object.FindObjectsOfType<Transform>().Count(t => t.name == scene.minionPrefab.name + "(Clone)")}");
        Vector2 mouse = Camera.main.ScreenToWorldPoint(Input.mousePosition);
        Console.WriteLine($"dig depth at mouse {mouse}: {scene.maskSystem.GetDigDepthAtPosition(mouse)}");
        foreach (AudioSource source in Object.FindObjectsOfType<AudioSource>())
        {
            Console.WriteLine($"audio {source.name}: {string.Join(" ", source.played.Select(c => c.name))}{(source.isPlaying ? " (playing)" : "")}");
        }
        Console.WriteLine($"camera {Camera.main.transform.position}");
    }
}
