using UnityEngine;
using System;

public class PlayerActionState : MonoBehaviour
{
    public enum Mode { Combat, Targeting }

    [Header("引用")]
    public CrosshairUI crosshair;
    public SkillSystem2D skillSystem;
    public TextureDigSystem textureDigSystem;

    [Header("输入键位")]
    public KeyCode skill1Key = KeyCode.Alpha1;
    public KeyCode skill2Key = KeyCode.Alpha2;
    public KeyCode skill3Key = KeyCode.Alpha3;
    public KeyCode cancelKey = KeyCode.Escape;
    public bool rightClickCancel = true;

    [Header("冷却（秒）")]
    [Min(0f)] public float skill1Cooldown = 5f;
    [Min(0f)] public float skill2Cooldown = 5f;
    [Min(0f)] public float skill3Cooldown = 5f;

    [Header("冷却触发时机")]
    [Tooltip("true：进入Targeting立刻开始CD；false：等技能真正完成时再开始CD（推荐）")]
    public bool startCooldownOnEnter = false;
 
    public static PlayerActionState Instance { get; private set; }

    public Mode CurrentMode { get; private set; } = Mode.Combat;

    // UI订阅：开始冷却/冷却结束
    public event Action<int, float> OnSkillCooldownStart; // (skillIndex, duration)
    public event Action<int> OnSkillCooldownEnd;          // (skillIndex)

    void Awake()
    {
        // A duplicate destroys its whole GameObject, so any other components on that object go
        // with it.
        if (Instance != null && Instance != this) { Destroy(gameObject); return; }
        Instance = this;

        // Passing true makes FindObjectOfType include inactive objects, so a disabled
        // SkillSystem2D or TextureDigSystem is still picked up.
        if (skillSystem == null)
            skillSystem = FindObjectOfType<SkillSystem2D>(true);

        if (textureDigSystem == null)
            textureDigSystem = FindObjectOfType<TextureDigSystem>(true);
    }
 
    /// <summary>
    /// Shooting is allowed only outside Targeting.
    /// </summary>
    public bool CanShoot => Mode.Combat == CurrentMode;

    public void NotifySkillCastComplete(int skillIndex)
    {
        // 技能真正释放/完成后触发冷却。
        if (startCooldownOnEnter) return;
        StartCooldown(skillIndex);
    }

    // 技能按钮进入“选点模式”
    public void EnterTargeting(int skillIndex)
    {
        // Entering again while already targeting is ignored, so switching to another skill needs
        // CancelTargeting first.
        if (CurrentMode == Mode.Targeting) return;

        CurrentMode = Mode.Targeting;

        // 切换准心
        if (crosshair != null)
            crosshair.SetSkill(skillIndex);

        // 且锁射击
        SetCombatLocked(true);

        // 根据技能类型切换 SkillSystem2D 的模式
        if (skillSystem != null)
        {
            if (skillIndex == 1)
                skillSystem.EnterDrawWall();      // 绘制墙体模式
            else if (skillIndex == 2)
                skillSystem.EnterErase();         // 擦除模式
        }

        // 根据技能類型啟用 TextureDigSystem 的鎖定模式（僅奶油屋支持）
        if (textureDigSystem != null)
        {
            SceneSwitcher switcher = FindObjectOfType<SceneSwitcher>();
            bool isCreamHouse = switcher != null && switcher.CurrentIsCream;

            // 緊急技能（3號）和造牆原長度（1號）在非奶油屋也可觸發瞄準
            bool forceTargetingOnOtherScenes = (skillIndex == 3) || (skillIndex == 1);

            // Skills 1 and 3 turn the action flag on in any scene, while skill 2 does so only when
            // the switcher reports the cream house.
            if (isCreamHouse || forceTargetingOnOtherScenes)
            {
                // The private field isActionMode is set through reflection; if that field is
                // renamed, GetField returns null and the ?. skips the write silently.
                textureDigSystem.GetType().GetField("isActionMode", 
                    System.Reflection.BindingFlags.NonPublic | 
                    System.Reflection.BindingFlags.Instance)?.SetValue(textureDigSystem, true);
            }
        }

        // Subscribers get duration 0 on entering targeting, so a 0 must be read as aiming and not
        // as a finished cooldown.
        OnSkilCooldownStartSafe(skillIndex, 0f); // 触发事件但duration=0，表示是进入瞄准（不是冷却）
    }

    // 取消选点模式
    public void CancelTargeting()
    {
        if (CurrentMode == Mode.Combat) return;

        CurrentMode = Mode.Combat;

        // 恢復預設準心
        if (crosshair != null)
            crosshair.SetDefault();

        // 解锁射击
        SetCombatLocked(false);

        // 同时退出技能系统的建立/擦除准备态
        if (skillSystem != null)
            skillSystem.CancelMode();

        // 退出時關閉 TextureDigSystem 的鎖定模式
        if (textureDigSystem != null)
        {
            textureDigSystem.GetType().GetField("isActionMode", 
                System.Reflection.BindingFlags.NonPublic | 
                System.Reflection.BindingFlags.Instance)?.SetValue(textureDigSystem, false);
        }

        // The end event always carries index 0, because the mode does not record which skill was
        // active.
        OnSkilCooldownEndSafe(0);
    }

    // 强制冷却（冷却显示/禁用按钮时可用）
    void StartCooldown(int skillIndex, float duration)
    {
        OnSkilCooldownStartSafe(skillIndex, duration);
    }

    void StartCooldown(int skillIndex)
    {
        // An index other than 1 to 3 yields a 0 s duration.
        float duration = GetCooldownDuration(skillIndex);
        StartCooldown(skillIndex, duration);
    }

    float GetCooldownDuration(int skillIndex)
    {
        switch (skillIndex)
        {
            case 1: return skill1Cooldown;
            case 2: return skill2Cooldown;
            case 3: return skill3Cooldown;
            default: return 0f;
        }
    }

    void OnSkilCooldownStartSafe(int idx, float duration)
    {
        // A throwing subscriber is logged as a warning and swallowed so the mode switch still
        // completes, but later subscribers are skipped for that call.
        try { OnSkillCooldownStart?.Invoke(idx, duration); }
        catch (Exception e) { Debug.LogWarning($"OnSkillCooldownStart 事件异常: {e.Message}"); }
    }

    void OnSkilCooldownEndSafe(int idx)
    {
        try { OnSkillCooldownEnd?.Invoke(idx); }
        catch (Exception e) { Debug.LogWarning($"OnSkillCooldownEnd 事件异常: {e.Message}"); }
    }

    /// <summary>
    /// Only the first found shooter, move executor and follow executor are toggled; further
    /// instances of those types keep running.
    /// </summary>
    void SetCombatLocked(bool locked)
    {
        // 尽量“软”一点：阻止成员移动射击，但不把 PlayerActionState 自己禁用。
        // 让队员在 skill mode 停止、路径清空，这里用组件禁用来达成同样效果。
        var shooter = FindObjectOfType<PlayerShooting2D>(true);
        if (shooter != null) shooter.enabled = !locked;

        var moveExec = FindObjectOfType<MoveToRunnerExecutor>(true);
        if (moveExec != null) moveExec.enabled = !locked;

        var followExec = FindObjectOfType<FollowLeaderExecutor>(true);
        if (followExec != null) followExec.enabled = !locked;
    }
}
