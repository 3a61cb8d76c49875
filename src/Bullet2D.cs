/*
 * A player projectile that keeps the constant velocity set by Launch and ignores contacts with the
 * shooter's colliders. On its first accepted hit it damages any ActorHealth in the hit object's
 * parents, leaves an optional residue object and destroys itself. useTrigger selects whether the
 * trigger or the solid-collision callback feeds HandleHit. Residue is sorted relative to the
 * shooter's sprite, handed to SkillSystem2D when one exists, and destroyed after residueLife.
 */
using UnityEngine;

[RequireComponent(typeof(Rigidbody2D), typeof(Collider2D))]
public class Bullet2D : MonoBehaviour
{
    [Header("壽命")]
    [Tooltip("子彈自動銷毀時間（秒）")]
    public float lifeTime = 3f;

    [Tooltip("殘留物自動銷毀時間（<=0 則不自動銷毀）")]
    public float residueLife = 6f;

    [Tooltip("讓殘留物的排序比玩家低多少（預設 -1 代表在玩家下方）")]
    public int residueOrderOffsetRelativeToPlayer = -1;

    [Header("碰撞後殘留物")]
    [Tooltip("命中後生成的殘留物 Prefab（可為貼花/粒子等）")]
    public GameObject residuePrefab;

    [Header("物理選項")]
    [Tooltip("使用觸發器檢測命中（Collider2D.isTrigger = true）")]
    public bool useTrigger = true;
    public int damage = 1;

    private Rigidbody2D rb;
    private Collider2D  col;
    private Vector2 _dir;
    private float _speed;
    private PlayerShooting2D _owner; // 發射者 (用來忽略自身碰撞)
    private bool _hit; // 已命中：銷毀延到幀末，同一物理步的其他碰撞不再處理

    void Awake()
    {
        rb  = GetComponent<Rigidbody2D>();
        col = GetComponent<Collider2D>();

        // 2D 射擊通常不需要重力
        rb.gravityScale = 0f;
        rb.collisionDetectionMode = CollisionDetectionMode2D.Continuous; // 高速避免穿牆
        rb.interpolation = RigidbodyInterpolation2D.Interpolate;

        if (useTrigger && col != null) col.isTrigger = true;
    }

    /// <summary>
    /// 由發射端呼叫：設定方向、速度與擁有者（用於忽略自身碰撞）
    /// </summary>
    public void Launch(Vector2 dir, float speed, PlayerShooting2D owner)
    {
        // A zero dir stays zero, so the bullet sits still but still expires after lifeTime.
        _dir = dir.normalized;
        _speed = speed;
        _owner = owner;

        // 忽略與發射者所有碰撞體
        if (_owner != null && _owner.playerColliders != null && col != null)
        {
            foreach (var pc in _owner.playerColliders)
            {
                if (pc) Physics2D.IgnoreCollision(col, pc, true);
            }
        }

        // 設線速度
        rb.velocity = _dir * _speed;

        // 生命時間
        if (lifeTime > 0f) Destroy(gameObject, lifeTime);
    }

    /// <summary>
    /// Before Launch, _dir and _speed are zero, so this holds the bullet in place.
    /// </summary>
    void FixedUpdate()
    {
        // 保持恆定速度（防止被外力影響）
        rb.velocity = _dir * _speed;
    }

    // ---- 命中（觸發器模式） ----
    void OnTriggerEnter2D(Collider2D other)
    {
        if (!useTrigger) return;
        // ClosestPoint gives the spot on the other collider nearest the bullet's centre, which is
        // where the residue appears.
        HandleHit(other.transform, other.ClosestPoint(transform.position));
    }

    // ---- 命中（實體碰撞模式） ----
    void OnCollisionEnter2D(Collision2D collision)
    {
        if (useTrigger) return;
        // Only the first contact point of the collision is used.
        var contact = collision.GetContact(0);
        HandleHit(collision.transform, contact.point);
    }

    void HandleHit(Transform hitTransform, Vector2 hitPoint)
    {
        // 忽略發射者自己
        if (_owner != null && hitTransform.IsChildOf(_owner.transform)) return;
        if (_hit) return;
        // Anything that passes the owner check, including walls and ground, uses up the hit.
        _hit = true;

        // 若打到帶生命系統的物件（例如敵人），可在此扣血
        var hp = hitTransform.GetComponentInParent<ActorHealth>(); 
        // Whether the damage counts is decided by the target's own invincibility window.
        if (hp != null)
        {
            hp.ReceiveDamage(damage); // 告訴目標：我給你一點傷害
        }

        // 什麼都沒打到（牆/地面）也會產生殘留物

        // 生成殘留物並將排序放在玩家下層
        SpawnResidue(hitPoint);

        // 子彈本身消失
        Destroy(gameObject);
    }

    void SpawnResidue(Vector2 at)
    {
        // Without a prefab no residue appears, but HandleHit still destroys the bullet.
        if (residuePrefab == null) return;

        GameObject obj = Instantiate(residuePrefab, at, Quaternion.identity);

        // 讓殘留物貼在玩家下方（sortingOrder 比較低）
        var r = obj.GetComponentInChildren<SpriteRenderer>();
        // Without an owner or a player sprite, the residue keeps its prefab's sorting.
        if (r != null && _owner != null && _owner.playerSR != null)
        {
            r.sortingLayerID = _owner.playerSR.sortingLayerID;
            r.sortingOrder   = _owner.playerSR.sortingOrder + residueOrderOffsetRelativeToPlayer;
        }

        // 交給 SkillSystem2D 統一處理重力與淡出
        if (SkillSystem2D.Instance != null)
            SkillSystem2D.Instance.RegisterResidue(obj);

        // 物件於 residueLife 後自行銷毀
        if (residueLife > 0f) Destroy(obj, residueLife);
    }
}
