using UnityEngine;

/// <summary>
/// A Rigidbody2D and some Collider2D must stay on the object while this is attached.
/// </summary>
[RequireComponent(typeof(Rigidbody2D), typeof(Collider2D))]
public class Bullet2D : MonoBehaviour
{
    [Header("壽命")]
    [Tooltip("子彈自動銷毀時間（秒）")]
    public float lifeTime = 3f;

    [Header("碰撞後殘留物")]
    [Tooltip("命中後生成的殘留物 Prefab（可為貼花/粒子等）")]
    public GameObject residuePrefab;
    [Tooltip("殘留物自動銷毀時間（<=0 則不自動銷毀）")]
    public float residueLife = 3f;
    [Tooltip("讓殘留物的排序比玩家低多少（預設 -1 代表在玩家下方）")]
    public int residueOrderOffsetRelativeToPlayer = -1;

    [Header("物理選項")]
    [Tooltip("使用觸發器檢測命中（Collider2D.isTrigger = true）")]
    public bool useTrigger = true;

    public int damage = 1;  // 对方要受到多少伤害

    // 发射：2D 子弹请保持 dir.z = 0
    public void Launch(Vector2 dir, float speed, PlayerShooting2D owner)
    {
        // 基础物理
        var rb = GetComponent<Rigidbody2D>();
        // Zero gravity keeps the bullet on a straight line.
        rb.gravityScale = 0f;
        // Direction is normalized, so speed alone sets the magnitude, e.g. dir (3,4) and speed 10
        // give (6,8); a zero dir leaves the bullet at rest.
        rb.linearVelocity = dir.normalized * speed;
    }
}
