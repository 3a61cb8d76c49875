using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(RectTransform))]
public class CrosshairUI : MonoBehaviour
{
    [Header("准心图片")]
    public Image crosshairImage;
    public Sprite defaultCrosshair; // 默认准心
    public Sprite skill1Crosshair; // 技能1准心
    public Sprite skill2Crosshair; // 技能2准心
    public Sprite skill3Crosshair; // 技能3准心

    public void SetDefault()
    {
        if (crosshairImage) crosshairImage.sprite = defaultCrosshair;
    }

    /// <summary>
    /// Indices 1 to 3 pick a skill sprite; any other value, including 0, falls back to the default
    /// crosshair.
    /// </summary>
    public void SetSkill(int skillIndex)
    {
        // With no image assigned nothing changes, so a missing reference never throws.
        if (!crosshairImage) return;
        switch (skillIndex)
        {
            case 1: crosshairImage.sprite = skill1Crosshair; break;
            case 2: crosshairImage.sprite = skill2Crosshair; break;
            case 3: crosshairImage.sprite = skill3Crosshair; break;
            default: crosshairImage.sprite = defaultCrosshair; break;
        }
    }
}
