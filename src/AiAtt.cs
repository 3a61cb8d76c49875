/*
 * Fires a bullet at the tagged player on a fixed interval. Each bullet starts at the fire point,
 * is rotated to face its flight and is given a velocity. The target is looked up once in Start, so
 * a player that appears later is never aimed at. Each bullet gets the shooter's colliders through
 * AiBullet.Init so it can skip them.
 */
using UnityEngine;

public class AiAtt : MonoBehaviour
{
    [Header("攻擊設定")]
    public GameObject bulletPrefab;
    public Transform firePoint;  // 發射點
    public float fireRate = 1.5f; // 射速
    public float bulletSpeed = 10f; // 子彈速度
    public string playerTag = "Player";

    Transform target;
    /// <summary>
    /// Starts at zero, so the first shot goes out on the first Update that has a target.
    /// </summary>
    float nextFireTime;

    void Start()
    {
        GameObject playerObj = GameObject.FindGameObjectWithTag(playerTag);
        if (playerObj != null) target = playerObj.transform;
    }

    void Update()
    {
        if (target == null) return;

        // 簡單攻擊邏輯：只要時間到了就射擊 (通常會搭配視線檢測，這裡做簡化)
        if (Time.time >= nextFireTime)
        {
            Shoot();
            // fireRate is the number of seconds between shots, not shots per second: 1.5 gives one
            // shot every 1.5 s.
            nextFireTime = Time.time + fireRate;
        }
    }

    void Shoot()
    {
        // With no prefab nothing spawns, but Update still pushes nextFireTime forward.
        if (bulletPrefab == null) return;

        // 1. 決定生成位置
        Vector3 spawnPos = (firePoint != null) ? firePoint.position : transform.position;

        // 2. 實例化子彈 (先不管旋轉，Prefab 建議設為向上)
        GameObject bulletObj = Instantiate(bulletPrefab, spawnPos, Quaternion.identity);

        // 3. 計算方向向量 (從 AI 發射點指向 玩家)
        // .normalized 確保速度一致，不會因為距離遠近導致飛很快
        Vector2 dir = (target.position - spawnPos).normalized;

        // 4. 方向轉角度：計算子彈的旋轉角度
        // Atan2 是反正切函數：輸入座標(x, y) -> 輸出弧度(Radian)
        // Mathf.Rad2Deg：把弧度轉成角度 (因為 Unity 的 Rotate 函數看的是角度制)
        // - 90f 修正：假設子彈貼圖是「頭部朝上 (Vector3.up)」的
        float angle = Mathf.Atan2(dir.y, dir.x) * Mathf.Rad2Deg - 90f;
        
        // 5. 強制修正子彈的朝向
        bulletObj.transform.rotation = Quaternion.Euler(0, 0, angle);

        // 告訴子彈發射者及其碰撞體，避免打到自己
        AiBullet aiBullet = bulletObj.GetComponent<AiBullet>();
        // Passes every Collider2D on this object and its children, so hitting any part of the
        // shooter is ignored.
        if (aiBullet != null) aiBullet.Init(transform, GetComponentsInChildren<Collider2D>());

        // 6. 給予子彈推力
        Rigidbody2D rb = bulletObj.GetComponent<Rigidbody2D>();
        // The velocity is set here even though AiBullet also has Launch. This path never uses
        // AiBullet.speed.
        if (rb != null)
        {
            // 設定速度，而不是 Addforce。這更直觀。
            rb.velocity = dir * bulletSpeed; 
        }
        else
        {
            Debug.LogWarning("AI 子彈缺少 Rigidbody2D，可能無法移動");
        }
    }
}
