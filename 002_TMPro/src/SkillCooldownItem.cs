using UnityEngine;
using UnityEngine.UI;
using TMPro;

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
    [Tooltip("冷却中文本是否显示一位小数（false 则显示整数）")]
    public bool showOneDecimal = false;

    [Tooltip("冷却中是否将图标置灰（0~1）")]
    [Range(0f, 1f)]
    public float iconDimMultiplier = 0.5f;
 
    /// <summary>
    /// Only the starting state is set here: full mask, duration text, a locked button and a dimmed
    /// icon.
    /// </summary>
    public void BeginCooldown(float duration)
    {
        if (cooldownMask)
        {
            cooldownMask.type = Image.Type.Filled;
            cooldownMask.fillMethod = Image.FillMethod.Radial360;
            cooldownMask.fillClockwise = true;
            cooldownMask.fillAmount = 1f;
        }

        SetText(duration);

        if (skillButton) skillButton.interactable = false;

        if (skillIcon)
        {
            var c = skillIcon.color;
            // The alpha is replaced rather than multiplied, so 0.5 leaves the icon half
            // transparent whatever its previous alpha was.
            c.a = iconDimMultiplier;
            skillIcon.color = c;
        }
    }
 
    public void EndCooldown()
    {
        if (cooldownMask) cooldownMask.fillAmount = 0f;
        if (cooldownLabel) cooldownLabel.text = string.Empty;

        if (skillButton) skillButton.interactable = true;
        if (skillIcon)
        {
            var c = skillIcon.color;
            c.a = 1f;
            skillIcon.color = c;
        }
    }
 
    /// <summary>
    /// This does the same as EndCooldown.
    /// </summary>
    public void ResetUI()
    {
        if (cooldownMask) cooldownMask.fillAmount = 0f;
        if (cooldownLabel) cooldownLabel.text = string.Empty;
        if (skillButton) skillButton.interactable = true;
        if (skillIcon)
        {
            var c = skillIcon.color;
            c.a = 1f;
            skillIcon.color = c;
        }
    }

    void SetText(float seconds)
    {
        if (!cooldownLabel) return;

        if (showOneDecimal)
        {
            // F1 keeps one decimal, e.g. 2.34 shows "2.3"; zero or negative shows "0.0".
            cooldownLabel.text = seconds > 0 ? seconds.ToString("F1") : "0.0";
        }
        else
        {
            // This rounds up, so 4.01 s shows "5" and 0.2 s still shows "1".
            int s = Mathf.CeilToInt(seconds);
            cooldownLabel.text = (s > 0) ? s.ToString() : "0";
        }
    }
}
