/*
 * A trigger-based projectile that moves as a kinematic body. It is destroyed when it hits an
 * ActorHealth (after damaging it), when it touches the wall or ground layer, or after lifetime
 * seconds. Init records the shooter and switches off physics contacts with the shooter's
 * colliders. Launch is a separate entry that sets velocity and facing from speed. The trigger
 * handler also skips anything under the owner's transform, and a solid-collision handler repeats
 * the same damage and layer checks.
 */
using UnityEngine;

[RequireComponent(typeof(Rigidbody2D), typeof(Collider2D))]
public class AiBullet : MonoBehaviour
{
    [Header("子弹参数")]
    public float speed = 10f;
    public float lifetime = 5f;
    public int damageAmount = 1;

    [Header("命中设置")]
    [Tooltip("命中哪些层算“墙体/地面”并销毁子弹")]
    public string wallLayerName = "Wall";
    public string groundLayerName = "Ground";

    [Header("归属（可选，用于忽略自碰）")]
    public Transform owner;                // 由发射者指定，避免打到自己
    public Collider2D[] ownerColliders;    // 由发射者传入，用于忽略碰撞

    private Rigidbody2D rb;
    private Collider2D col;
    private bool inited;

    void Awake()
    {
        rb  = GetComponent<Rigidbody2D>();
        col = GetComponent<Collider2D>();

        // 运动学刚体 + 连续检测更稳
        rb.bodyType = RigidbodyType2D.Kinematic;
        rb.gravityScale = 0f;
        rb.collisionDetectionMode = CollisionDetectionMode2D.Continuous;
        // Forcing trigger mode makes OnTriggerEnter2D the handler that normally runs.
        if (col) col.isTrigger = true;   // 用触发器
    }

    void Start()
    {
        // A lifetime of zero or less leaves the bullet alive until it hits something.
        if (lifetime > 0f) Destroy(gameObject, lifetime);
    }

    /// <summary>
    /// 由发射者调用：传入发射者及其碰撞体，初始化忽略碰撞。
    /// </summary>
    public void Init(Transform ownerTransform, Collider2D[] ownerCols = null)
    {
        owner = ownerTransform;
        ownerColliders = ownerCols;

        // 忽略自身的碰撞体
        if (col != null && ownerColliders != null)
        {
            foreach (var c in ownerColliders)
            {
                if (c) Physics2D.IgnoreCollision(col, c, true);
            }
        }
        inited = true;
    }

    /// <summary>发射时设置方向与朝向。</summary>
    public void Launch(Vector2 direction)
    {
        // A near-zero direction (squared length at most 0.0001) falls back to straight up, so the
        // bullet still moves.
        direction = direction.sqrMagnitude > 0.0001f ? direction.normalized : Vector2.up;
        rb.velocity = direction * speed;

        // 面向飞行方向
        float angle = Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg - 90f;
        // Subtracting 90 points an up-facing sprite along the direction. For example, direction
        // (1,0) gives atan2 0°, so the rotation is -90°.
        transform.rotation = Quaternion.Euler(0, 0, angle);

        inited = true;
    }

    void OnTriggerEnter2D(Collider2D other)
    {
        if (!col) return;
        // The bullet's own collider is ignored.
        if (other == col) return;

        // 跳过发射者自己的所有碰撞体
        if (owner && other.transform.IsChildOf(owner)) return;

        // 命中怪物：用统一血量
        var hp = other.GetComponentInParent<ActorHealth>();
        // GetComponentInParent means touching any child collider of a character damages that
        // character's health.
        if (hp != null)
        {
            hp.ReceiveDamage(damageAmount);
            Destroy(gameObject);
            return;
        }

        // 撞墙 / 地面：直接销毁（也可加碰撞粒子等）
        int layer = other.gameObject.layer;
        // NameToLayer returns -1 for an unknown name, which matches no real layer, so a missing
        // layer name never destroys the bullet. An empty ground name skips that check.
        if (layer == LayerMask.NameToLayer(wallLayerName) ||
            (!string.IsNullOrEmpty(groundLayerName) && layer == LayerMask.NameToLayer(groundLayerName)))
        {
            Destroy(gameObject);
            return;
        }
    }

    // 如果你改为非触发碰撞，也可保留这段
    void OnCollisionEnter2D(Collision2D collision)
    {
        // Unlike the trigger path, there is no owner transform check here. Only the
        // IgnoreCollision pairs set up in Init keep the shooter out.
        var hp = collision.collider.GetComponentInParent<ActorHealth>();
        if (hp != null)
        {
            hp.ReceiveDamage(damageAmount);
            Destroy(gameObject);
            return;
        }

        int layer = collision.gameObject.layer;
        if (layer == LayerMask.NameToLayer(wallLayerName) ||
            (!string.IsNullOrEmpty(groundLayerName) && layer == LayerMask.NameToLayer(groundLayerName)))
        {
            Destroy(gameObject);
        }
    }
}
