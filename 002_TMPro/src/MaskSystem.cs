using UnityEngine;

public class MaskSystem : MonoBehaviour
{
    [Header("基本設定")]
    public KeyCode key = KeyCode.Alpha5;
    public float maxRange;          // 簡易紀錄深度範圍

    /// <summary>
    /// The header asks for bottom-to-top order, the reverse of the top-to-bottom order in
    /// TextureDigSystem and AiSkill.
    /// </summary>
    [Header("層級背景，由下到上")]
    public SpriteRenderer[] layers;

    private class DigArea
    {
        public Bounds bounds;
        public int depth;           // 紀錄各挖掘區域的深度
    }

    [Header("挖洞預製件")]
    public GameObject digAreaPrefab;    // 負責挖洞的預製件

    // 根據全域 position 座標取出對應位置的 depth 數值
    public int GetDigDepthAtPosition(Vector2 position)
    {
        return 0;
    }
}
