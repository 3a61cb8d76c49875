using UnityEngine;

/// <summary>
/// Unity adds a LineRenderer along with this component and keeps it while this is attached.
/// </summary>
[RequireComponent(typeof(LineRenderer))]
public class EnemyBehavior : MonoBehaviour
{
    [Header("移動與目標")]
    public Transform playerTransform;
    public float moveSpeed = 2f;
    public float attackTriggerRange = 8f;

    [Header("攻擊參數")]
    public Vector2 minBoxSize = new Vector2(1f, 1f); // 長方形最小尺寸
    public Vector2 maxBoxSize = new Vector2(4f, 2f); // 長方形最大尺寸
    public float offsetRadius = 3f;
    public float warningTime = 1f;
    public float attackCooldown = 2f;

    [Header("判定設定")]
    public LayerMask hitLayers;

    [Header("視覺效果")]

    public GameObject cursorPrefab;
    public Color warningColor = Color.yellow;
    public Color attackColor = Color.red;
    public GameObject prefabToSpawn;
}
