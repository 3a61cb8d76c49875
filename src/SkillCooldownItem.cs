/*
 * Drives one skill slot's cooldown display from Time.time. BeginCooldown records an end time and
 * puts the mask, label, button and icon into their cooling state. Update then redraws the radial
 * fill and countdown each frame from the time left, and calls EndCooldown to restore them once
 * that time reaches zero. Awake must run first, because it fixes the mask's fill settings and
 * stores the icon colour that EndCooldown and ResetUI restore. Every reference is optional, and
 * each null one is skipped.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

/// <summary>
/// 可复用的单个技能 UI 组件
/// 功能：
/// - 启动/停止冷却
/// - 遮罩以圆形扇形填充显示冷却进度
/// - 倒计时文字（剩余秒数）
/// - 可选：图标变暗、按钮禁用
/// </summary>
public class SkillCooldownItem : MonoBehaviour
{
    [Header("UI 引用")]
    [Tooltip("技能图标（非必须，仅用于变灰/高亮等视觉反馈）")]
    public Image skillIcon;

    [Tooltip("用于显示冷却进度的圆形遮罩（Image.type = Filled, fillMethod = Radial360）")]
    public Image cooldownMask;

    [Tooltip("倒计时文本（建议用 TextMeshProUGUI）")]
    public TMP_Text cooldownLabel;

    [Tooltip("可选：技能按钮（冷却中禁用交互）")]
    public Button skillButton;

    [Header("视觉选项")]
    [Tooltip("冷却中是否将图标置灰（0~1）")]
    [Range(0f, 1f)]
    public float iconDimMultiplier = 0.5f;

    [Tooltip("冷却中文本是否显示一位小数（false 则显示整数）")]
    public bool showOneDecimal = false;

    // 运行时状态
    private float _cdDuration;
    /// <summary>
    /// Absolute Time.time at which the cooldown ends. Time.time follows Time.timeScale, so a slowed
    /// or paused game slows or stops the countdown.
    /// </summary>
    private float _cdEndTime;
    private bool _running;
    /// <summary>
    /// Captured only once in Awake, so a colour set on the icon later is overwritten when the
    /// cooldown ends or the UI is reset.
    /// </summary>
    private Color _iconOriginalColor;

    void Awake()
    {
        if (skillIcon != null)
        {
            _iconOriginalColor = skillIcon.color;
        }

        if (cooldownMask != null)
        {
            // 确保遮罩是圆形 Filled/Radial360
            cooldownMask.type = Image.Type.Filled;
            if (cooldownMask.fillMethod != Image.FillMethod.Radial360)
            {
                cooldownMask.fillMethod = Image.FillMethod.Radial360;
            }
            // 起始为“无冷却”：不填充
            cooldownMask.fillOrigin = (int)Image.Origin360.Top; // Top=2
            cooldownMask.fillClockwise = false;
            cooldownMask.fillAmount = 0f; // 0 表示已完成（不显示遮罩）
            cooldownMask.enabled = false; // 初始不显示遮罩
        }

        if (cooldownLabel != null)
        {
            cooldownLabel.gameObject.SetActive(false);
        }
    }

    void Update()
    {
        if (!_running) return;

        float remaining = _cdEndTime - Time.time;
        if (remaining <= 0f)
        {
            EndCooldown();
            return;
        }

        // 更新遮罩
        if (cooldownMask != null && _cdDuration > 0f)
        {
            // Fraction of the cooldown still left. With a 4 s duration and 1 s elapsed, remaining
            // is 3 and the mask is three-quarters full, shrinking toward 0. The duration check
            // above keeps a zero duration from dividing by zero.
            float fill = Mathf.Clamp01(remaining / _cdDuration);
            cooldownMask.fillAmount = fill;
        }

        // 更新文本
        if (cooldownLabel != null)
        {
            // A remaining time of 2.3 s shows as "2.3" with one decimal, or as "3" otherwise;
            // because remaining is positive here, the whole-second text never reads 0.
            if (showOneDecimal)
            {
                cooldownLabel.text = remaining.ToString("F1");
            }
            else
            {
                // 秒级倒计时（向上取整）
                cooldownLabel.text = Mathf.CeilToInt(remaining).ToString();
            }
        }
    }

    /// <summary>外部调用：开始冷却</summary>
    public void BeginCooldown(float duration)
    {
        // A negative duration is clamped to 0.
        // A zero duration still runs, so Update ends it on the next frame.
        _cdDuration = Mathf.Max(0f, duration);
        _cdEndTime = Time.time + _cdDuration;
        _running = true;

        if (cooldownMask != null)
        {
            cooldownMask.fillAmount = 1f; // 冷却中：满遮罩
            cooldownMask.enabled = true;
        }

        if (cooldownLabel != null)
        {
            cooldownLabel.gameObject.SetActive(true);
        }

        if (skillButton != null)
        {
            skillButton.interactable = false;
        }

        if (skillIcon != null)
        {
            var dim = _iconOriginalColor;
            // With the default 0.5, an opaque icon's alpha becomes 0.501, and even a multiplier of
            // 0 leaves 0.001. The base is always the stored original colour, so repeated calls
            // don't compound the dimming.
            dim.a *= Mathf.Clamp01(iconDimMultiplier + 0.001f); // 仅修改透明度
            skillIcon.color = dim;
        }
    }

    /// <summary>外部调用/内部调用：结束冷却并清理 UI</summary>
    public void EndCooldown()
    {
        _running = false;

        if (cooldownMask != null)
        {
            cooldownMask.fillAmount = 0f;
            cooldownMask.enabled = false;
        }

        if (cooldownLabel != null)
        {
            cooldownLabel.gameObject.SetActive(false);
        }

        if (skillButton != null)
        {
            skillButton.interactable = true;
        }

        if (skillIcon != null)
        {
            skillIcon.color = _iconOriginalColor;
        }
    }

    /// <summary>强制重置 UI（不触发冷却）</summary>
    public void ResetUI()
    {
        _running = false;
        _cdDuration = 0f;
        _cdEndTime = 0f;

        if (cooldownMask != null)
        {
            cooldownMask.fillAmount = 0f;
            cooldownMask.enabled = false;
        }

        if (cooldownLabel != null)
        {
            cooldownLabel.gameObject.SetActive(false);
        }

        if (skillButton != null)
        {
            skillButton.interactable = true;
        }

        if (skillIcon != null)
        {
            skillIcon.color = _iconOriginalColor;
        }
    }
}
