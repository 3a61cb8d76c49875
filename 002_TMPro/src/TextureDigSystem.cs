using UnityEngine;

public class TextureDigSystem : MonoBehaviour
{
    /// <summary>
    /// DamageableEntity only checks this for null to choose between a delayed and an immediate
    /// destroy.
    /// </summary>
    public static TextureDigSystem Instance;

    [Header("設定")]
    public float maxDigDistance;
    public Transform playerTransform;
    public Color validColor;
    public Color invalidColor;

    [Header("圖層 (由上而下拖入: Ground -> Water -> Lava)")]
    public SpriteRenderer[] layers;

    [Header("視覺效果")]
    public LineRenderer selectionPreview;

    public enum TerrainType
    {
        Ground,
        Water,
        Lava,
        Void
    }
}
