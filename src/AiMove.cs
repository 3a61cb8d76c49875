/*
 * Moves an object toward the tagged player every physics step, turning smoothly to face it and
 * stopping once within stopDistance. When both a terrain system and this object's ActorHealth
 * exist, the terrain underneath changes the step. Water halves the speed, lava deals 1 damage per
 * accumulated second, and void deals 999 and skips turning and moving. The rotation is Slerped by
 * rotationSpeed × fixedDeltaTime of the remaining angle per step, for example 5 × 0.02 = 10%.
 */
using UnityEngine;

public class AiMove : MonoBehaviour
{
    [Header("移動設定")]
    public string playerTag = "Player"; // 追蹤目標
    public float moveSpeed = 3f;       // 固定移動速度
    public float stopDistance = 3f;    // 保持距離
    public float rotationSpeed = 5f;   // 轉向平滑度

    Transform target;
    Rigidbody2D rb;
    ActorHealth myHealth; // 引用自身血量
    
    /// <summary>
    /// Reset on any terrain not listed below. Water leaves it untouched, so lava time carries over
    /// through water.
    /// </summary>
    float lavaDamageTimer; // 用於扣血計時

    void Start()
    {
        rb = GetComponent<Rigidbody2D>();
        myHealth = GetComponent<ActorHealth>(); // 獲取自身血量組件
        GameObject playerObj = GameObject.FindGameObjectWithTag(playerTag);
        if (playerObj != null) target = playerObj.transform;
    }

    void FixedUpdate()
    {
        if (target == null) return;

        // If the object already sits on the target, this is the zero vector and neither facing nor
        // movement changes meaningfully.
        Vector2 moveDirection = (target.position - transform.position).normalized;
        float distance = Vector2.Distance(transform.position, target.position);

        // --- 地形檢測邏輯 ---
        float currentSpeed = moveSpeed;
        
        if (TextureDigSystem.Instance != null && myHealth != null)
        {
            var terrain = TextureDigSystem.Instance.GetTerrainAtPosition(transform.position);
            
            switch (terrain)
            {
                case TextureDigSystem.TerrainType.Water:
                    currentSpeed *= 0.5f; // 水域減速 50%
                    break;
                case TextureDigSystem.TerrainType.Lava:
                    // 岩漿：每秒扣 1 血
                    lavaDamageTimer += Time.fixedDeltaTime;
                    // For example, at 0.02 s per step, 50 steps on lava reach one second and cost
                    // 1 HP.
                    if (lavaDamageTimer >= 1f)
                    {
                        myHealth.ReceiveDamage(1);
                        lavaDamageTimer = 0f; // 重置計時
                    }
                    break;
                case TextureDigSystem.TerrainType.Void:
                    // 虛空：直接扣 999 血 (秒殺)
                    myHealth.ReceiveDamage(999);
                    // Leaving here skips rotation and movement for this step.
                    return; // 死亡後停止計算
                default:
                    lavaDamageTimer = 0f;
                    break;
            }
        }
        // -----------------------------

        // 面向目標 (圖片朝上，所以減去 90 度)
        Quaternion targetRotation = Quaternion.AngleAxis(
            Mathf.Atan2(moveDirection.y, moveDirection.x) * Mathf.Rad2Deg - 90f, 
            Vector3.forward
        );
        
        // 使用 Slerp 平滑旋轉至目標
        // 這樣轉身時會有「轉彎半徑」，不會瞬間轉動
        transform.rotation = Quaternion.Slerp(
            transform.rotation, 
            targetRotation, 
            rotationSpeed * Time.fixedDeltaTime
        );

        // 移動
        if (distance > stopDistance)
        {
            // rb is fetched once in Start, so a Rigidbody2D added later is not used.
            if (rb != null)
            {
                rb.MovePosition(rb.position + moveDirection * currentSpeed * Time.fixedDeltaTime);
            }
            else
            {
                // MoveTowards never overshoots the target position. The distance > stopDistance
                // check is what keeps the object back.
                transform.position = Vector3.MoveTowards(
                    transform.position, 
                    target.position, 
                    currentSpeed * Time.fixedDeltaTime
                );
            }
        }
    }
}
