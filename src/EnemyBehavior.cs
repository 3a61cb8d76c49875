/*
 * Drives an enemy that closes in on the player until within attackTriggerRange. Once in range it
 * either runs a timed area attack or spawns a prefab, chosen by a per-frame random roll. The
 * attack coroutine picks a random rectangle near the player and sweeps a LineRenderer outline and
 * an optional marker across it during warningTime. It then damages every DamageableEntity whose
 * collider overlaps the rectangle, and waits out a short display time and a cooldown. The
 * isAttacking flag ties Update and the coroutine together, because Update does nothing while it is
 * set.
 */
using UnityEngine;
using System.Collections;

[RequireComponent(typeof(LineRenderer))]
public class EnemyBehavior : MonoBehaviour
{
    [Header("移動與目標")]
    public float moveSpeed = 2f;
    public Transform playerTransform; // 玩家的位置
    public float attackTriggerRange = 6f; // 開始瞄準的距離

    [Header("攻擊參數")]
    public Vector2 minBoxSize = new Vector2(2f, 2f);
    public Vector2 maxBoxSize = new Vector2(5f, 5f);
    public float offsetRadius = 3f; // 瞄準玩家周圍的浮動範圍
    public float warningTime = 1f;
    public float attackCooldown = 2f;

    [Header("判定設定")]
    public LayerMask hitLayers;

    [Header("視覺效果")]
    public GameObject cursorPrefab; // 指向鼠標的 Prefab
    public Color warningColor = new Color(1f, 0.92f, 0.016f, 0.5f); // 黃色半透明
    public Color attackColor = new Color(1f, 0f, 0f, 1f);           // 紅色實心

    private LineRenderer lineRenderer;
    /// <summary>
    /// Set at the start of AttackRoutine and cleared only at its end, so at most one attack routine
    /// runs at a time and the enemy stands still throughout.
    /// </summary>
    private bool isAttacking = false;
    private GameObject currentCursorInstance; // 暫存當前產生出來的 Prefab
    public GameObject prefabToSpawn;

    void Start()
    {
        lineRenderer = GetComponent<LineRenderer>();
        lineRenderer.positionCount = 0;
        lineRenderer.startWidth = 0.05f;
        lineRenderer.endWidth = 0.05f;
        lineRenderer.useWorldSpace = true;
        // Each enemy gets its own material instance, which OnDestroy releases.
        lineRenderer.material = new Material(Shader.Find("Sprites/Default"));

        // 如果有設定 Prefab，就先在場景中實例化一個出來（保持為隱藏中，用的時候才秀出來）
        if (cursorPrefab != null)
        {
            // The marker is created once as a child of the enemy and reused by every attack,
            // toggled with SetActive rather than instantiated each time.
            currentCursorInstance = Instantiate(cursorPrefab, transform);
            currentCursorInstance.SetActive(false);
        }
    }

    void OnDestroy()
    {
        // 釋放 Start 建立的材質
        if (lineRenderer != null) Destroy(lineRenderer.material);
    }

    void Update()
    {
        if (playerTransform == null) return;

        // Distance uses only x and y, so differences in z are ignored.
        float distanceToPlayer = Vector2.Distance(transform.position, playerTransform.position);

        // 只有在非攻擊狀態下才移動和判定
        if (!isAttacking)
        {
            float getRandom = Random.value;

            // Each frame the enemy is not attacking, Random.value decides the action. Values of
            // 0.35 or more start an attack when the player is in range. Lower values spawn
            // prefabToSpawn instead. Out of range, both branches just move toward the player.
            if (getRandom >= 0.35f)
            {
                if (distanceToPlayer <= attackTriggerRange)
                {
                    // 進入瞄準狀態
                    StartCoroutine(AttackRoutine());
                }
                else
                {
                    // 正常往玩家移動
                    transform.position = Vector2.MoveTowards(transform.position, playerTransform.position, moveSpeed * Time.deltaTime);
                }
            }
            else
            {
                // When the spawn branch is taken while in range, isAttacking stays false, so the
                // roll repeats on the next frame.
                if (distanceToPlayer <= attackTriggerRange)
                {
                    // 生成敵人
                    Instantiate(prefabToSpawn, transform.position, Quaternion.identity);

                }
                else
                {
                    // 正常往玩家移動
                    transform.position = Vector2.MoveTowards(transform.position, playerTransform.position, moveSpeed * Time.deltaTime);
                }
            }

        }
    }

    IEnumerator AttackRoutine()
    {
        // Set before any yield, so Update's next frame already sees the enemy as busy.
        isAttacking = true;

        // 1. 決定矩形
        Vector2 randomOffset = Random.insideUnitCircle * offsetRadius;
        Vector2 targetCenter = (Vector2)playerTransform.position + randomOffset;

        float width = Random.Range(minBoxSize.x, maxBoxSize.x);
        float height = Random.Range(minBoxSize.y, maxBoxSize.y);

        // With targetCenter (4, 1), width 3 and height 2, boxMin is (2.5, 0) and boxMax is (5.5,
        // 2). The sweep then runs from (2.5, 2) to (5.5, 0).
        Vector2 boxMin = targetCenter - new Vector2(width / 2, height / 2);
        Vector2 boxMax = targetCenter + new Vector2(width / 2, height / 2);

        // 首尾端點配置：左上角 ➔ 右下角
        Vector2 startPoint = new Vector2(boxMin.x, boxMax.y); // 線條啟動點（左上角）
        Vector2 endPoint = new Vector2(boxMax.x, boxMin.y);   // 線條終結點（右下角）

        // 初始化閉合矩形（共 5 個頂點：起點、上、右、下、回到起點）
        lineRenderer.positionCount = 5;
        
        // 設定警告色
        lineRenderer.startColor = warningColor;
        lineRenderer.endColor = warningColor;

        // 啟用鼠標座標 Prefab，並初始定位於線條的「啟動端點」（左上角）
        if (currentCursorInstance != null)
        {
            currentCursorInstance.SetActive(true);
            currentCursorInstance.transform.position = startPoint;
        }

        // 2. 警告階段：矩形線條發光，同時「指對鼠標座標」分段掃掠至結論端點
        float timer = 0;
        // If warningTime is 0 or less the loop is skipped, and the full rectangle is drawn
        // straight away below.
        while (timer < warningTime)
        {
            timer += Time.deltaTime;
            // Progress can pass 1 on the last frame. SmoothStep clamps it, so the sweep never
            // overshoots endPoint. At progress 0.5 in the example above, the extent is (4, 1) and
            // the drawn box spans x 2.5 to 4 and y 1 to 2.
            float progress = timer / warningTime;
            
            // 使用平滑曲線（Ease In Out）控制 Prefab 的對齊座標掃掠
            float smoothProgress = Mathf.SmoothStep(0f, 1f, progress);
            
            // 演算目前鼠標指向的客觀座標
            Vector2 currentMouseExtent = Vector2.Lerp(startPoint, endPoint, smoothProgress);
            
            // 完美將 Prefab 定位在當前掃動的端點上
            if (currentCursorInstance != null)
            {
                currentCursorInstance.transform.position = currentMouseExtent;
            }
            
            // 將 LineRenderer 閉合矩形連線也一併同時繪製
            DrawRectangle(startPoint, currentMouseExtent); 
            
            yield return null;
        }
        
        // 確保動畫達到結束端點
        DrawRectangle(startPoint, endPoint);
        // The loop can end with the drawing just short of the corner, so the final frame is set
        // explicitly.
        if (currentCursorInstance != null)
        {
            currentCursorInstance.transform.position = endPoint;
        }

        // 3. 攻擊判定階段
        lineRenderer.startColor = attackColor;
        lineRenderer.endColor = attackColor;
        
        // The hit test always uses the full rectangle, however far the drawing got. The same
        // rectangle is checked once, at the moment the colour turns to attackColor.
        Collider2D[] hitEntities = Physics2D.OverlapAreaAll(boxMin, boxMax, hitLayers);
        if (hitEntities.Length > 0)
        {
            // Damage is applied once per overlapping collider, so an entity with two colliders in
            // the box receives two calls.
            foreach (Collider2D entity in hitEntities)
            {
                // 這裡呼叫你玩家身上的受傷方法，99 是你設定的傷害值
                DamageableEntity target = entity.GetComponent<DamageableEntity>();
                if (target != null)
                {
                    target.ReceiveDamage(99);
                }
            }
        }

        // 4. 攻擊持續 0.2 秒後結束
        yield return new WaitForSeconds(0.2f);

        // 5. 清除繪圖與關閉鼠標指示
        lineRenderer.positionCount = 0; 
        
        // 將對準的 Prefab 指向回「收回」或隱藏
        if (currentCursorInstance != null)
        {
            currentCursorInstance.SetActive(false);
        }

        // 6. 冷卻時間
        yield return new WaitForSeconds(attackCooldown);
        // With the defaults, the enemy is busy for 1 + 0.2 + 2 = 3.2 seconds before Update takes
        // over again.
        isAttacking = false;
    }

    // 四邊形繪製：(p1: 啟動/左上) 掃掠 ➔ (p2: 終點/右下)
    void DrawRectangle(Vector2 p1, Vector2 p2)
    {
        // Taking min and max per axis makes the result independent of corner order, so the outline
        // grows from the top-left corner as p2 moves toward the bottom-right.
        float minX = Mathf.Min(p1.x, p2.x);
        float maxX = Mathf.Max(p1.x, p2.x);
        float minY = Mathf.Min(p1.y, p2.y);
        float maxY = Mathf.Max(p1.y, p2.y);

        // 依序連線：左上 (minX, maxY) -> 右上 (maxX, maxY) -> 右下 (maxX, minY) -> 左下 (minX, minY) -> 閉合回起點
        Vector3[] points = new Vector3[5];
        points[0] = new Vector3(minX, maxY, 0);
        points[1] = new Vector3(maxX, maxY, 0);
        points[2] = new Vector3(maxX, minY, 0);
        points[3] = new Vector3(minX, minY, 0);
        points[4] = new Vector3(minX, maxY, 0);
        
        lineRenderer.SetPositions(points);
    }

    // 輔助線：讓你在場景中看得到敵人的警戒範圍
    void OnDrawGizmosSelected()
    {
        Gizmos.color = Color.red;
        Gizmos.DrawWireSphere(transform.position, attackTriggerRange);
    }
}
