using UnityEngine;

/// <summary>
/// Adding this component also adds a LineRenderer, which Unity keeps from being removed while this
/// is attached.
/// </summary>
[RequireComponent(typeof(LineRenderer))]
public class AiSkill : MonoBehaviour
{
    [Header("基礎設定")]
    public string playerTag = "Player";
    public float skillInterval = 5.0f; // AI 每隔幾秒釋放一次技能

    [Header("場景地形引用 (由上而下: Ground -> Water -> Lava)")]
    public SpriteRenderer[] terrainLayers; // 請務必按順序填入與玩家相同的圖層

    [Header("技能 1: 造牆")]
    public float wallThickness = 0.5f;
    public Color wallVisualColor = new Color(1f, 0.5f, 0f, 1f);
    public string wallLayerName = "Wall";
    public float wallDuration = 8.0f; // 牆壁持續時間

    [Header("技能 2: 擦除")]
    public float eraseRadius = 1.2f;
    public LayerMask wallLayerMask;

    [Header("技能 3: 挖掘 (仿 EnemyBehavior 視覺)")]
    public GameObject cursorPrefab;
    public float digWarningTime = 0.6f;
    public Vector2 minDigSize = new Vector2(1f, 0.5f);
    public Vector2 maxDigSize = new Vector2(3f, 1.5f);
    public float digOffsetRadius = 1.5f;
    public Color previewColor = new Color(1f, 0.64f, 0f, 0.8f);
    public Color actionColor = Color.red;

    /// <summary>
    /// None is the first value, so an unset SkillType field defaults to None.
    /// </summary>
    public enum SkillType 
    { 
        None, 
        DrawWall, 
        Erase, 
        Dig 
    }
}
