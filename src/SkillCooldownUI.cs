/*
 * Routes cooldown events from the PlayerActionState singleton to three SkillCooldownItem slots,
 * mapping skill indices 1, 2 and 3 to the matching field. Enabling starts the subscription and
 * polls every 0.05 s until the singleton exists. Disabling cancels any pending retry and removes
 * the handlers. The subscribed flag keeps the handlers from being attached twice.
 */
using UnityEngine;

public class SkillCooldownUI : MonoBehaviour
{
    [Header("三个技能的UI节点")]
    public SkillCooldownItem skill1UI;
    public SkillCooldownItem skill2UI;
    public SkillCooldownItem skill3UI;

    // 订阅用
    private PlayerActionState pas;
    private bool subscribed;

    void OnEnable()
    {
        TrySubscribeOrWait();
    }

    void OnDisable()
    {
        // 停用時取消待重試的訂閱；再次啟用時 OnEnable 會重新開始
        CancelInvoke(nameof(TrySubscribeOrWait));
        Unsubscribe();
    }

    /// <summary>
    /// 订阅技能冷却事件；若此时 PAS 还未初始化，则稍后重试。
    /// 依赖 PAS 的静态唯一实例 PlayerActionState.Instance。
    /// </summary>
    private void TrySubscribeOrWait()
    {
        if (subscribed) return;

        // pas keeps the exact instance subscribed to, so Unsubscribe detaches from that same
        // object even if Instance later points elsewhere.
        pas = PlayerActionState.Instance;
        if (pas != null)
        {
            pas.OnSkillCooldownStart += HandleCooldownStart;
            pas.OnSkillCooldownEnd += HandleCooldownEnd;
            subscribed = true;
            Debug.Log("[UI] Subscribed cooldown events to PAS.");
        }
        else
        {
            Debug.Log("[UI] PAS not ready, wait and retry subscribe...");
            Invoke(nameof(TrySubscribeOrWait), 0.05f);
        }
    }

    private void Unsubscribe()
    {
        if (!subscribed || pas == null) return;
        pas.OnSkillCooldownStart -= HandleCooldownStart;
        pas.OnSkillCooldownEnd -= HandleCooldownEnd;
        subscribed = false;
        pas = null;
        Debug.Log("[UI] Unsubscribed cooldown events from PAS.");
    }

    /// <summary>
    /// 事件处理：开始冷却
    /// </summary>
    private void HandleCooldownStart(int skillIndex, float duration)
    {
        Debug.Log($"[UI] CooldownStart skill={skillIndex}, duration={duration}");

        // Indices other than 1 to 3 are ignored. The implicit bool test on each slot skips
        // unassigned or destroyed components.
        switch (skillIndex)
        {
            case 1:
                if (skill1UI) skill1UI.BeginCooldown(duration);
                break;
            case 2:
                if (skill2UI) skill2UI.BeginCooldown(duration);
                break;
            case 3:
                if (skill3UI) skill3UI.BeginCooldown(duration);
                break;
        }
    }

    /// <summary>
    /// 事件处理：冷却结束
    /// </summary>
    private void HandleCooldownEnd(int skillIndex)
    {
        Debug.Log($"[UI] CooldownEnd skill={skillIndex}");

        switch (skillIndex)
        {
            case 1:
                if (skill1UI) skill1UI.EndCooldown();
                break;
            case 2:
                if (skill2UI) skill2UI.EndCooldown();
                break;
            case 3:
                if (skill3UI) skill3UI.EndCooldown();
                break;
        }
    }

    #region 自测
    /// <summary>
    /// Editor context-menu entry that drives skill 1's display directly, bypassing
    /// PlayerActionState and its events.
    /// </summary>
    [ContextMenu("SelfTest: Start 3s Cooldown on Skill1")]
    private void SelfTest()
    {
        if (skill1UI) skill1UI.BeginCooldown(3f);
    }
    #endregion
}
