using System.Linq;
using System.Reflection;
using TMPro;
using TMPro.Examples;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The game scene with every component of the game, wired as the inspector would wire it. Blank
/// sprites stand in for the missing art. The tests load this same scene.
/// </summary>
public class GameScene
{
    public GameObject player;
    public GameObject enemy;
    public GameObject sweeper;
    public GameObject minionPrefab;
    public SpriteRenderer[] terrain;
    public TextureDigSystem digSystem;
    public SkillSystem2D skillSystem;
    public CrosshairUI crosshair;
    public SkillCooldownItem[] skillItems;
    public MaskSystem maskSystem;
    public TMP_Dropdown[] dropdowns;
    public Button dropdownButton;
    public TextMeshProUGUI dropdownText;
    public TMP_TextSelector_A selector;
    public TMP_InputValidator phoneValidator;
    public TMP_InputValidator digitValidator;

    /// <summary>
    /// The order matters here: reset the host, then seed Random, then build the scene. Every Random
    /// draw made by scene scripts then follows the seed, and the same seed replays the same draws.
    /// </summary>
    public static GameScene Load(int seed = 1)
    {
        Host.Reset();
        Random.InitState(seed);
        var scene = new GameScene();
        Host.LoadScene(scene.Build);
        return scene;
    }

    /// <summary>
    /// Each object is created before anything that holds a reference to it. Prefabs come before the
    /// actors that spawn them, and the player comes before the camera, dig system and enemies that
    /// point at it.
    /// </summary>
    void Build()
    {
        // Terrain, top down: Ground over Water over Lava, 16 by 12 units around the origin.
        terrain = new[]
        {
            Terrain("Ground", new Color(0.45f, 0.3f, 0.15f), 2),
            Terrain("Water", new Color(0.1f, 0.3f, 0.9f), 1),
            Terrain("Lava", new Color(0.9f, 0.3f, 0.05f), 0)
        };

        // Prefabs
        GameObject residue = Sprite(Host.Prefab("Residue"));
        GameObject bullet = Sprite(Host.Prefab("Bullet"));
        bullet.AddComponent<CircleCollider2D>().radius = 0.1f;
        var bullet2D = bullet.AddComponent<Bullet2D>();
        bullet2D.residuePrefab = residue;
        // Nothing here adds a Rigidbody2D to the enemy bullet. AiAtt.Shoot sets a velocity only
        // when the bullet has one.
        GameObject enemyBullet = Sprite(Host.Prefab("EnemyBullet"));
        enemyBullet.AddComponent<CircleCollider2D>().radius = 0.1f;
        enemyBullet.AddComponent<AiBullet>();
        GameObject cursor = Sprite(Host.Prefab("Cursor"));
        GameObject digArea = Sprite(Host.Prefab("DigArea"));
        minionPrefab = Sprite(Host.Prefab("Minion"));
        minionPrefab.AddComponent<CircleCollider2D>().radius = 0.3f;
        minionPrefab.AddComponent<ActorHealth>().maxHP = 1;
        // The player and the enemy share this one health bar prefab through uiPrefab.
        GameObject healthBar = Host.Prefab("HealthBar");
        healthBar.AddComponent<RectTransform>();
        healthBar.AddComponent<Canvas>().renderMode = RenderMode.WorldSpace;
        var bar = healthBar.AddComponent<PlayerUIManager>();
        bar.healthSlider = Ui("Slider", healthBar.transform).AddComponent<Slider>();
        bar.healthText = Ui("Text", healthBar.transform).AddComponent<Text>();

        // Camera
        var cameraObject = new GameObject("Main Camera") { tag = "MainCamera" };
        // At z -10 the camera sits in front of the sprites on z 0. Orthographic size 6 shows 12
        // units of height, which is the full height of the terrain.
        cameraObject.transform.position = new Vector3(0f, 0f, -10f);
        var cam = cameraObject.AddComponent<Camera>();
        cam.orthographic = true;
        cam.orthographicSize = 6f;

        // Player at the origin
        player = Sprite(new GameObject("Player") { tag = "Player" });
        player.GetComponent<SpriteRenderer>().sortingOrder = 5;
        // Gravity is zero because the view is top down.
        player.AddComponent<Rigidbody2D>().gravityScale = 0f;
        player.AddComponent<CircleCollider2D>().radius = 0.4f;
        var health = player.AddComponent<ActorHealth>();
        health.maxHP = 20;
        health.uiPrefab = healthBar;
        player.AddComponent<PlayerController2D>();
        player.AddComponent<PlayerShooting2D>().bulletPrefab = bullet2D;
        var music = player.AddComponent<PlayerMusic>();
        music.clipShoot = Clip("shoot");
        music.clipDraw = Clip("draw");
        music.clipErase = Clip("erase");
        music.clipDig = Clip("dig");
        music.clipSwim = Clip("swim");
        music.sfxSource = Child("SFX", player.transform).AddComponent<AudioSource>();
        music.loopSource = Child("Swim", player.transform).AddComponent<AudioSource>();
        player.AddComponent<PlayerActionState>();
        player.AddComponent<DamageableEntity>();
        cameraObject.AddComponent<CameraFollow2D>().target = player.transform;

        // Skill systems
        var dig = new GameObject("TextureDigSystem");
        digSystem = dig.AddComponent<TextureDigSystem>();
        digSystem.layers = terrain;
        digSystem.playerTransform = player.transform;
        digSystem.selectionPreview = dig.AddComponent<LineRenderer>();
        skillSystem = new GameObject("SkillSystem2D").AddComponent<SkillSystem2D>();
        skillSystem.erasableMask = LayerMask.GetMask("Wall", "Residue");
        maskSystem = new GameObject("MaskSystem").AddComponent<MaskSystem>();
        // MaskSystem gets the layers bottom up (Lava, Water, Ground), the reverse of the terrain
        // array.
        maskSystem.layers = new[] { terrain[2], terrain[1], terrain[0] };
        maskSystem.digAreaPrefab = digArea;

        // Overlay canvas: crosshair and the three cooldown items
        GameObject canvas = Ui("Canvas", null);
        canvas.AddComponent<Canvas>();
        GameObject cross = Ui("Crosshair", canvas.transform);
        cross.AddComponent<Image>();
        crosshair = cross.AddComponent<CrosshairUI>();
        crosshair.defaultCrosshair = Blank("default");
        crosshair.skill1Crosshair = Blank("draw");
        crosshair.skill2Crosshair = Blank("erase");
        crosshair.skill3Crosshair = Blank("dig");
        var cooldownUI = Ui("SkillCooldownUI", canvas.transform).AddComponent<SkillCooldownUI>();
        skillItems = new SkillCooldownItem[3];
        for (int i = 0; i < 3; i++)
        {
            GameObject slot = Ui("Skill" + (i + 1), cooldownUI.transform);
            var item = skillItems[i] = slot.AddComponent<SkillCooldownItem>();
            item.skillIcon = slot.AddComponent<Image>();
            item.skillButton = slot.AddComponent<Button>();
            item.cooldownMask = Ui("Mask", slot.transform).AddComponent<Image>();
            item.cooldownLabel = Ui("Label", slot.transform).AddComponent<TextMeshProUGUI>();
        }
        cooldownUI.skill1UI = skillItems[0];
        cooldownUI.skill2UI = skillItems[1];
        cooldownUI.skill3UI = skillItems[2];

        // An enemy that chases, shoots and casts the three skills
        enemy = Sprite(new GameObject("Enemy"));
        enemy.transform.position = new Vector3(6f, 4f, 0f);
        enemy.AddComponent<Rigidbody2D>().gravityScale = 0f;
        enemy.AddComponent<CircleCollider2D>().radius = 0.4f;
        enemy.AddComponent<ActorHealth>().uiPrefab = healthBar;
        enemy.AddComponent<AiMove>();
        var att = enemy.AddComponent<AiAtt>();
        att.bulletPrefab = enemyBullet;
        att.fireRate = 2f;
        var skill = enemy.AddComponent<AiSkill>();
        // Index 0 must be the top layer. AiSkill digs the highest visible layer first and maps
        // pixels through layer 0, which works only because all three layers share size, pivot,
        // scale and position.
        skill.terrainLayers = terrain;
        skill.wallLayerMask = LayerMask.GetMask("Wall");
        skill.cursorPrefab = cursor;

        // An enemy that sweeps rectangle attacks at the player and spawns minions; it starts off the
        // map and walks in
        sweeper = Sprite(new GameObject("Sweeper"));
        // x -30 is well past the left map edge at -8.
        sweeper.transform.position = new Vector3(-30f, 0f, 0f);
        var sweep = sweeper.AddComponent<EnemyBehavior>();
        sweep.playerTransform = player.transform;
        // Nothing here changes the player's layer, so it stays Default (0) and the mask is 1.
        sweep.hitLayers = 1 << player.layer;
        sweep.cursorPrefab = cursor;
        sweep.prefabToSpawn = minionPrefab;

        // TextMesh Pro samples
        GameObject sample = Ui("DropdownSample", canvas.transform);
        var dropdownSample = sample.AddComponent<DropdownSample>();
        dropdownText = Ui("Text", sample.transform).AddComponent<TextMeshProUGUI>();
        dropdowns = new[] { Ui("Dropdown", sample.transform).AddComponent<TMP_Dropdown>(), Ui("Dropdown (placeholder)", sample.transform).AddComponent<TMP_Dropdown>() };
        dropdowns[1].value = -1;
        // These names must match private fields of DropdownSample exactly; see Wire.
        Wire(dropdownSample, "text", dropdownText);
        Wire(dropdownSample, "dropdownWithoutPlaceholder", dropdowns[0]);
        Wire(dropdownSample, "dropdownWithPlaceholder", dropdowns[1]);
        dropdownButton = Ui("Button", sample.transform).AddComponent<Button>();
        dropdownButton.onClick.AddListener(dropdownSample.OnButtonClick);
        GameObject hoverText = Ui("SelectorText", canvas.transform);
        hoverText.AddComponent<TextMeshProUGUI>().text = "Point at me";
        selector = hoverText.AddComponent<TMP_TextSelector_A>();
        phoneValidator = ScriptableObject.CreateInstance<TMP_PhoneNumberValidator>();
        digitValidator = ScriptableObject.CreateInstance<TMP_DigitValidator>();
    }

    static SpriteRenderer Terrain(string name, Color color, int order)
    {
        var tex = new Texture2D(160, 120);
        tex.SetPixels(Enumerable.Repeat(color, 160 * 120).ToArray());
        var layer = new GameObject(name).AddComponent<SpriteRenderer>();
        // A centred pivot at 10 pixels per unit makes the 160 by 120 pixels span x -8 to 8 and y
        // -6 to 6. The pivot in pixels is (80, 60).
        layer.sprite = UnityEngine.Sprite.Create(tex, new Rect(0, 0, 160, 120), Vector2.one * 0.5f, 10f);
        layer.sortingOrder = order;
        return layer;
    }

    static Sprite Blank(string name)
    {
        var tex = new Texture2D(1, 1);
        tex.SetPixels(new[] { Color.white });
        Sprite sprite = UnityEngine.Sprite.Create(tex, new Rect(0, 0, 1, 1), Vector2.one * 0.5f, 1f);
        // Show prints this name for the current crosshair, so the four crosshairs need distinct
        // names.
        sprite.name = name;
        return sprite;
    }

    static GameObject Sprite(GameObject go)
    {
        go.AddComponent<SpriteRenderer>().sprite = Blank(go.name);
        return go;
    }

    /// <summary>
    /// 4410 samples at 44100 Hz on one channel make a clip of 0.1 seconds.
    /// </summary>
    static AudioClip Clip(string name) => AudioClip.Create(name, 4410, 1, 44100, false);

    static GameObject Child(string name, Transform parent)
    {
        var go = new GameObject(name);
        // With worldPositionStays false the child sits at its parent's origin. A null parent
        // leaves it at the root.
        go.transform.SetParent(parent, false);
        return go;
    }

    static GameObject Ui(string name, Transform parent)
    {
        GameObject go = Child(name, parent);
        go.AddComponent<RectTransform>();
        return go;
    }

    // The inspector sets private [SerializeField] fields; so does this.
    static void Wire(object target, string field, object value)
    {
        // Only non-public instance fields are searched. For a misspelt or renamed field, GetField
        // returns null and SetValue throws a NullReferenceException, which Program.Run does not
        // catch.
        target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);
    }
}
