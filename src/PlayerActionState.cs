/*
 * Holds the player's Combat or Targeting mode and the cooldowns of three skills, and turns skill
 * key presses into targeting. Each frame Update first expires finished cooldowns. In Combat it
 * then checks keys 1 to 3, switches to Targeting, updates the crosshair and starts the matching
 * wall, erase or dig system; in Targeting it only listens for cancel. Cooldowns are stored as
 * three ready timestamps. With startCooldownOnEnter off, a cooldown starts only when another
 * component calls NotifySkillCastComplete, which also plays the skill's sound. Shooting code reads
 * CanShoot through the static Instance.
 */
using System;
using UnityEngine;

public class PlayerActionState : MonoBehaviour
{
    public enum Mode { Combat, Targeting }

    [Header("引用")]
    public CrosshairUI crosshair;
    public SkillSystem2D skillSystem; // 畫牆系統（自動找）
    public TextureDigSystem textureDigSystem; // 挖洞系統（自動找）
    
    // 事件：用于UI同步冷却进度条
    public event Action<int, float> OnSkillCooldownStart; // (skillIndex, duration)
    /// <summary>
    /// Raised from TickCooldowns on the first frame Time.time reaches a skill's ready stamp, with
    /// the skill index 1 to 3; zero-length cooldowns never set a stamp, so they never raise it.
    /// </summary>
    public event Action<int> OnSkillCooldownEnd;

    [Header("冷却触发时机")]
    [Tooltip("true：进入Targeting立刻开始CD；false：等技能真正完成时再开始CD（推荐）")]
    public bool startCooldownOnEnter = false;

    public Mode CurrentMode { get; private set; } = Mode.Combat;

    public bool CanShoot => CurrentMode == Mode.Combat;

    [Header("输入键位")]
    public KeyCode skill1Key = KeyCode.Alpha1;
    public KeyCode skill2Key = KeyCode.Alpha2;
    public KeyCode skill3Key = KeyCode.Alpha3;
    public KeyCode cancelKey = KeyCode.Escape;
    public bool rightClickCancel = true;

    [Header("冷却（秒）")]
    [Min(0f)] public float skill1Cooldown = 4f;
    [Min(0f)] public float skill2Cooldown = 2.5f;
    [Min(0f)] public float skill3Cooldown = 6f;
    private PlayerMusic musicController;

    // 实际可再次使用的时间戳（<= Time.time 即可 cast）
    private float _nextReady1;
    /// <summary>
    /// Zero means no pending cooldown; TickCooldowns resets a stamp to zero once it passes so the
    /// end event fires just once per cooldown.
    /// </summary>
    private float _nextReady2;
    private float _nextReady3;

    /// <summary>
    /// Set in Awake; a later instance destroys its whole GameObject, so the first one stays the
    /// singleton.
    /// </summary>
    public static PlayerActionState Instance { get; private set; }

    private void Awake()
    {
        if (Instance != null && Instance != this)
        {
            Destroy(gameObject);
            return;
        }
        Instance = this;
        // Missing references are searched scene-wide once here and may still be null, so every
        // later use is null-checked.
        if (crosshair == null) crosshair = FindObjectOfType<CrosshairUI>();
        if (skillSystem == null) skillSystem = FindObjectOfType<SkillSystem2D>();
        if (textureDigSystem == null) textureDigSystem = FindObjectOfType<TextureDigSystem>();

        if (crosshair != null) crosshair.SetDefault();
        musicController = GetComponent<PlayerMusic>(); // 优化：缓存引用
    }

    private void Update()
    {
        // Runs every frame whatever the mode, so end events still fire while the player is
        // targeting.
        TickCooldowns();

        if (CurrentMode == Mode.Combat)
        {
            // The else-if chain accepts at most one skill per frame; if several keys go down
            // together, skill 1 wins over 2 and 2 over 3.
            if (Input.GetKeyDown(skill1Key))
            {
                if (TryActivateSkill(1, skill1Cooldown, ref _nextReady1))
                {
                    EnterTargeting(1);
                    if (skillSystem != null) skillSystem.EnterDrawWall();
                    if (startCooldownOnEnter) StartCooldownNow(1, skill1Cooldown, ref _nextReady1);
                }
            }
            else if (Input.GetKeyDown(skill2Key))
            {
                if (TryActivateSkill(2, skill2Cooldown, ref _nextReady2))
                {
                    EnterTargeting(2);
                    if (skillSystem != null) skillSystem.EnterErase();
                    if (startCooldownOnEnter) StartCooldownNow(2, skill2Cooldown, ref _nextReady2);
                }
            }
            else if (Input.GetKeyDown(skill3Key))
            {
                if (TryActivateSkill(3, skill3Cooldown, ref _nextReady3))
                {
                    EnterTargeting(3);
                    if (textureDigSystem != null)
                    {
                        textureDigSystem.HandleModeToggle();
                    }
                    if (startCooldownOnEnter) StartCooldownNow(3, skill3Cooldown, ref _nextReady3);
                }
            }
        }
        else if (CurrentMode == Mode.Targeting)
        {
            // Cancelling only returns to Combat and resets the crosshair; no cooldown starts here,
            // so with startCooldownOnEnter off a cancelled skill can be used again at once.
            if (Input.GetKeyDown(cancelKey) || (rightClickCancel && Input.GetMouseButtonDown(1)))
            {
                CancelTargeting();
            }
        }
    }

    private void TickCooldowns()
    {
        float now = Time.time;
        // 推进就绪状态并触发结束事件
        if (_nextReady1 > 0f && now >= _nextReady1) { _nextReady1 = 0f; OnSkillCooldownEnd?.Invoke(1); }
        if (_nextReady2 > 0f && now >= _nextReady2) { _nextReady2 = 0f; OnSkillCooldownEnd?.Invoke(2); }
        if (_nextReady3 > 0f && now >= _nextReady3) { _nextReady3 = 0f; OnSkillCooldownEnd?.Invoke(3); }
    }

    /// <summary>
    /// 尝试激活技能（只检查冷却，不启动）
    /// </summary>
    private bool TryActivateSkill(int skillIndex, float cd, ref float nextReadyStamp)
    {
        float now = Time.time;
        // Ready when the stamp is at or before now, which includes the cleared value 0.
        if (nextReadyStamp > now)
        {
            float remain = nextReadyStamp - now;
            Debug.Log($"Skill {skillIndex} 冷却中，剩余 {remain:F2}s");
            return false;
        }
        return true;
    }

    /// <summary>
    /// 启动技能冷却
    /// </summary>
    private void StartCooldownNow(int skillIndex, float cd, ref float nextReadyStamp)
    {
        float now = Time.time;
        // A zero cooldown clears the stamp instead of setting it to now, and no start event is
        // raised, so UI never sees a zero-length bar.
        nextReadyStamp = cd > 0f ? now + cd : 0f; // 没冷却就直接可用
        if (cd > 0f) OnSkillCooldownStart?.Invoke(skillIndex, cd);
    }

    /// <summary>
    /// 技能真正施放完成时调用（供外部）：若未启用“进入即CD”，在此启动CD
    /// </summary>
    public void NotifySkillCastComplete(int skillIndex)
    {
        // The sound plays on every completion call, whatever the cooldown setting; indexes other
        // than 1 to 3 play nothing and start no cooldown.
        if (musicController != null)
        {
            switch (skillIndex)
            {
                case 1: musicController.PlayDraw(); break;    // 畫圖
                case 2: musicController.PlayErase(); break;   // 橡皮擦
                case 3: musicController.PlayDig(); break;     // 挖洞
            }
        }

        switch (skillIndex)
        {
            case 1: 
                // Skipped when startCooldownOnEnter is on because the cooldown already began in
                // Update when targeting was entered.
                if (!startCooldownOnEnter) StartCooldownNow(1, skill1Cooldown, ref _nextReady1); 
                break;

            case 2: 
                if (!startCooldownOnEnter) StartCooldownNow(2, skill2Cooldown, ref _nextReady2);
                break;

            case 3: 
                if (!startCooldownOnEnter) StartCooldownNow(3, skill3Cooldown, ref _nextReady3); 
                break;
        }
    }

    public void EnterTargeting(int skillIndex)
    {
        // Public, so other code can switch modes too; while in Targeting CanShoot is false and
        // PlayerShooting2D stops firing.
        CurrentMode = Mode.Targeting;
        if (crosshair) crosshair.SetSkill(skillIndex);
    }

    public void CancelTargeting()
    {
        // Since CurrentMode has a private setter, this is the only member that sets Combat again
        // after targeting.
        CurrentMode = Mode.Combat;
        if (crosshair) crosshair.SetDefault();
    }
}
