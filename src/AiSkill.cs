/*
 * Every skillInterval seconds, picks one of three skills at random and runs it as a coroutine,
 * blocking new casts until it ends. DrawWall spawns a temporary wall from this object toward a
 * point near the player, drawn with a line renderer and given a box collider. Erase destroys
 * objects on wallLayerMask inside a circle near the player. Dig draws a yellow rectangle that
 * grows with a moving cursor, turns it red, then clears pixels of the stacked terrain textures
 * inside it. The component's own LineRenderer serves only the dig preview, and the cursor is
 * created once and toggled on and off.
 */
using UnityEngine;
using System.Collections;

[RequireComponent(typeof(LineRenderer))]
public class AiSkill : MonoBehaviour
{
    [Header("基礎設定")]
    public string playerTag = "Player";
    public float skillInterval = 5f;
    
    [Header("場景地形引用 (由上而下: Ground -> Water -> Lava)")]
    public SpriteRenderer[] terrainLayers; 
    /// <summary>
    /// Only Erase uses this mask. Walls from DrawWall sit on the layer named by wallLayerName, so
    /// they are erased only if that layer is in the mask.
    /// </summary>
    public LayerMask wallLayerMask;

    [Header("技能 1: 造牆")]
    public float wallThickness = 0.35f;
    public Color wallVisualColor = new Color(0.9f, 0.2f, 0.1f, 0.85f);
    public string wallLayerName = "Wall";
    public float wallDuration = 8f;

    [Header("技能 2: 擦除")]
    public float eraseRadius = 2.5f;

    [Header("技能 3: 挖掘 (仿 EnemyBehavior 視覺)")]
    // 游標 (指針) Prefab
    public GameObject cursorPrefab; 
    public float digWarningTime = 1f;
    /// <summary>
    /// Width and height are drawn independently between the min and max components.
    /// </summary>
    public Vector2 minDigSize = new Vector2(2f, 2f);
    public Vector2 maxDigSize = new Vector2(4f, 4f);
    /// <summary>
    /// The dig centre is a random point within this radius of the player.
    /// </summary>
    public float digOffsetRadius = 2f;

    // 顏色設定
    public Color previewColor = new Color(1f, 0.92f, 0.016f, 0.5f); // 金黃
    public Color actionColor = new Color(1f, 0f, 0f, 1f);           // 鮮紅

    Transform target;
    /// <summary>
    /// Update skips the countdown while a cast runs, so the next cast comes skillInterval seconds
    /// after the previous one finishes.
    /// </summary>
    float timer;
    LineRenderer lr; // 矩形線條

    // 用於在挖掘期間暫存 Cursor 實例
    GameObject currentCursorInstance;

    public enum SkillType { None, DrawWall, Erase, Dig }
    
    // 避免技能重疊
    bool isCastingSkill = false;

    void Start()
    {
        GameObject p = GameObject.FindGameObjectWithTag(playerTag);
        if (p != null) target = p.transform;

        lr = GetComponent<LineRenderer>();
        // 預設不畫線，挖掘時才畫矩形
        lr.positionCount = 0; 
        lr.useWorldSpace = true;
        lr.startWidth = 0.05f; lr.endWidth = 0.05f;
        // Each instance gets its own material, which OnDestroy releases.
        lr.material = new Material(Shader.Find("Sprites/Default")); // 確保有材質

        // === [關鍵] 預先生成 Cursor，讓 Sprite 常駐，避免生成瞬間閃爍 ===
        if (cursorPrefab != null)
        {
            // 生成並作為 AI 的子物件
            currentCursorInstance = Instantiate(cursorPrefab, transform);
            // 預設隱藏
            currentCursorInstance.SetActive(false);
        }

        // The first cast comes only after a full interval.
        timer = skillInterval;
    }

    void OnDestroy()
    {
        // 釋放 Start 建立的材質
        if (lr != null) Destroy(lr.material);
    }

    void Update()
    {
        if (target == null || isCastingSkill) return;

        timer -= Time.deltaTime;
        if (timer <= 0f)
        {
            StartCoroutine(CastRandomSkillRoutine());
            timer = skillInterval;
        }
    }

    IEnumerator CastRandomSkillRoutine()
    {
        isCastingSkill = true;
        // The integer Random.Range excludes its upper bound, so choices 0–2 map to DrawWall, Erase
        // and Dig, never None.
        int choice = Random.Range(0, 3);

        switch ((SkillType)(choice + 1))
        {
            case SkillType.DrawWall:
                Skill_DrawWall();
                // The short wait keeps isCastingSkill set for half a second after the instant
                // skills.
                yield return new WaitForSeconds(0.5f); 
                break;
            case SkillType.Erase:
                Skill_Erase();
                yield return new WaitForSeconds(0.5f); 
                break;
            case SkillType.Dig:
                // Waits for the whole dig, including the warning time and both delays.
                yield return StartCoroutine(Skill_Dig_Routine());
                break;
        }
        isCastingSkill = false;
    }

    // --- 技能 1, 2 ---
    void Skill_DrawWall() {
        if (target == null) return;
        Vector3 spawnPos = transform.position;
        // The far end lands up to 1.5 units from the player.
        Vector3 targetPos = target.position + (Vector3)(Random.insideUnitCircle * 1.5f);
        CreateAiWall(spawnPos, targetPos);
    }

    void CreateAiWall(Vector2 p1, Vector2 p2)
    {
        GameObject wallObj = new GameObject("AI_Wall");
        wallObj.layer = LayerMask.NameToLayer(wallLayerName);
        // The object sits at the midpoint and is rotated along p1→p2, so the centred box spans
        // both ends. For example, p1 (0,0) and p2 (4,3) give a centre of (2,1.5), length 5, about
        // 36.87° and a 5 × 0.35 collider.
        wallObj.transform.position = (p1 + p2) / 2f;

        LineRenderer wLr = wallObj.AddComponent<LineRenderer>();
        wLr.useWorldSpace = true;
        wLr.positionCount = 2;
        wLr.SetPosition(0, p1); wLr.SetPosition(1, p2);
        wLr.startWidth = wallThickness; wLr.endWidth = wallThickness;
        wLr.material = new Material(Shader.Find("Sprites/Default"));
        wLr.startColor = wallVisualColor; wLr.endColor = wallVisualColor;

        BoxCollider2D col = wallObj.AddComponent<BoxCollider2D>();
        Vector2 dir = p2 - p1;
        float dist = dir.magnitude;
        float ang = Mathf.Atan2(dir.y, dir.x) * Mathf.Rad2Deg;
        wallObj.transform.rotation = Quaternion.Euler(0, 0, ang);
        // The size is in local space, so the length runs along the rotated x axis.
        col.size = new Vector2(dist, wallThickness);

        Destroy(wallObj, wallDuration);
        // Each wall's material is freed at the same moment as the wall itself.
        Destroy(wLr.material, wallDuration); // 材質隨牆一起釋放
    }

    void Skill_Erase() {
        if (target == null) return;
        // The erase centre is up to 1 unit from the player.
        Vector3 center = target.position + (Vector3)(Random.insideUnitCircle * 1f);
        Collider2D[] hits = Physics2D.OverlapCircleAll(center, eraseRadius, wallLayerMask);
        // The whole GameObject of every hit collider is destroyed, not just the collider.
        foreach (var hit in hits) Destroy(hit.gameObject);
    }

    // ================================================
    // 仿照 EnemyBehavior 的挖掘流程 (移除 Sprite Swap)
    // ================================================
    IEnumerator Skill_Dig_Routine()
    {
        // With no target or no terrain layers, the cast ends at once without effect.
        if (target == null || terrainLayers == null || terrainLayers.Length == 0) yield break;

        // 1. 計算隨機參數
        Vector2 targetHit = target.position + (Vector3)(Random.insideUnitCircle * digOffsetRadius);
        float w = Random.Range(minDigSize.x, maxDigSize.x);
        float h = Random.Range(minDigSize.y, maxDigSize.y);

        // boundsMin = hit - (wh/2)..., boundsMax = hit + (wh/2)...
        // 左上角 = 中心 + (-宽/2, 高/2)
        Vector2 startPoint = targetHit + new Vector2(-w / 2f, h / 2f);
        // 右下角 = 中心 + (宽/2, -高/2)
        Vector2 endPoint   = targetHit + new Vector2(w / 2f, -h / 2f);

        // 2. 顯示矩形預警 (黃色)
        lr.enabled = true;
        // Five points, with the last repeating the first, close the outline.
        lr.positionCount = 5;
        lr.startColor = previewColor; lr.endColor = previewColor;

        // === 初始化 Cursor 位置 (這就是 EnemyBehavior 的 CursorSpawner) Sprite 其實就是Prefab里的圖案 ===
        if (currentCursorInstance != null)
        {
            currentCursorInstance.SetActive(true);
            currentCursorInstance.transform.position = startPoint;
        }

        // p goes from 0 to 1, eased by SmoothStep. At p = 0.5 the cursor is halfway, so the
        // preview covers half the width and half the height from the top-left corner.
        float t = 0f;
        while (t < digWarningTime)
        {
            t += Time.deltaTime;
            float p = Mathf.Clamp01(t / digWarningTime);
            
            // === 移動 Cursor 位置 (這就是 CursorGoToTarget) ===
            Vector2 currentCursorPos = Vector2.Lerp(startPoint, endPoint, Mathf.SmoothStep(0f, 1f, p));
            if (currentCursorInstance != null)
            {
                currentCursorInstance.transform.position = currentCursorPos;
            }

            // === 預警區域隨 Cursor 位置擴展 ===
            UpdateRectanglePreview(startPoint, currentCursorPos);
            // One frame per loop pass. A digWarningTime of zero or less skips the loop entirely.
            yield return null; 
        }

        // === Cursor 放到终点 (這就是 WaitForCursor) ===
        if (currentCursorInstance != null)
        {
            currentCursorInstance.transform.position = endPoint;
        }
        
        // 最後刷新一次預警框，確保對準目標
        UpdateRectanglePreview(startPoint, endPoint);

        // 3. 攻擊反饋 (變紅)
        lr.startColor = actionColor; lr.endColor = actionColor;
        // The red outline shows for 0.1 s before any pixel changes.
        yield return new WaitForSeconds(0.1f); 

        // 4. 執行挖掘 (精確矩形挖掘)
        DigAreaExact(startPoint, endPoint);

        // 5. 結束清理
        yield return new WaitForSeconds(0.2f);
        // The preview stays on 0.2 s after the dig, then hides.
        lr.enabled = false;
        
        // === 挖掘結束，隱藏Cursor (這就是 DisableCursor) ===
        if (currentCursorInstance != null) currentCursorInstance.SetActive(false);
    }

    /// <summary>
    /// Min and max normalise the corners, so any two opposite corners give the same outline. z is
    /// always 0.
    /// </summary>
    void UpdateRectanglePreview(Vector3 p1, Vector3 p2)
    {
        // 畫出矩形四個頂點
        float minX = Mathf.Min(p1.x, p2.x);
        float maxX = Mathf.Max(p1.x, p2.x);
        float minY = Mathf.Min(p1.y, p2.y);
        float maxY = Mathf.Max(p1.y, p2.y);

        Vector3[] points = new Vector3[5] {
            new Vector3(minX, maxY, 0), // Top-Left
            new Vector3(maxX, maxY, 0), // Top-Right
            new Vector3(maxX, minY, 0), // Bottom-Right
            new Vector3(minX, minY, 0), // Bottom-Left
            new Vector3(minX, maxY, 0)  // Close
        };
        lr.SetPositions(points);
    }

    // 仿照 EnemyBehavior.cs 的 DigAreaCoroutine 核心:
    // 逐個檢查每個圖層的 Alpha，每個像素只挖存在的最高層。
    void DigAreaExact(Vector3 worldStart, Vector3 worldEnd)
    {
        // Layer 0 drives the pixel rectangle. If it is unset, no layer is dug.
        SpriteRenderer topL = terrainLayers[0];
        if (topL == null) return;
        
        // 獲取像素座標
        Texture2D tex = topL.sprite.texture;
        // The whole texture behind the top sprite is used, with pixel positions measured from the
        // sprite's pivot.
        Vector2Int sPix = WorldToPixelCoordinates(topL, tex, worldStart);
        Vector2Int ePix = WorldToPixelCoordinates(topL, tex, worldEnd);

        // Clamping to 0..width makes w an exclusive extent. For example, sPix.x -10 and ePix.x 50
        // give x 0 and w 50.
        int x = Mathf.Clamp(Mathf.Min(sPix.x, ePix.x), 0, tex.width);
        int y = Mathf.Clamp(Mathf.Min(sPix.y, ePix.y), 0, tex.height);
        int w = Mathf.Clamp(Mathf.Max(sPix.x, ePix.x), 0, tex.width) - x;
        int h = Mathf.Clamp(Mathf.Max(sPix.y, ePix.y), 0, tex.height) - y;

        // A rectangle entirely off the texture clamps to zero width or height, so nothing is dug.
        if (w <= 0 || h <= 0) return;

        // 批量讀取所有層的像素
        Color[][] allLayerPixels = new Color[terrainLayers.Length][];
        bool[] layerModifications = new bool[terrainLayers.Length];

        for (int i = 0; i < terrainLayers.Length; i++)
        {
            if (terrainLayers[i] == null || terrainLayers[i].sprite == null) continue;
            // GetPixels needs a CPU-readable texture. The block is row-major from the bottom-left,
            // so index i is the same pixel in every layer's array.
            allLayerPixels[i] = terrainLayers[i].sprite.texture.GetPixels(x, y, w, h);
        }

        // 逐像素處理 (模擬 EnemyBehavior 的嵌套循環)
        int totalPixels = w * h;
        
        for (int i = 0; i < totalPixels; i++)
        {
            // 遍歷所有圖層 (Top -> Bottom)
            for (int layerIdx = 0; layerIdx < terrainLayers.Length; layerIdx++)
            {
                if (allLayerPixels[layerIdx] == null) continue;

                // 如果該層在此像素上是可見的
                if (allLayerPixels[layerIdx][i].a > 0.1f)
                {
                    // 挖掉它
                    allLayerPixels[layerIdx][i] = Color.clear;
                    layerModifications[layerIdx] = true;
                    
                    // 關鍵: 挖掉當前層後，立即停止檢查下面的層
                    // 這模擬了 EnemyBehavior 中的 "levelTextures[l][worldPixelIndex] = Color.clear; break;"
                    // 防止底部的像素因為"上層被挖"而被錯誤挖掉
                    break;
                }
            }
        }

        // 將修改應用回貼圖
        for (int i = 0; i < terrainLayers.Length; i++)
        {
            if (layerModifications[i])
            {
                Texture2D targetTex = terrainLayers[i].sprite.texture;
                // Only changed layers are written back. Apply uploads the pixels, and because the
                // texture object itself changes, every renderer using it shows the hole.
                targetTex.SetPixels(x, y, w, h, allLayerPixels[i]);
                targetTex.Apply();
            }
        }
    }
    
    Vector2Int WorldToPixelCoordinates(SpriteRenderer sr, Texture2D tex, Vector3 worldPos)
    {
        // The point is mapped into the sprite's local space, scaled by pixelsPerUnit and offset by
        // the pixel pivot. For example, ppu 100, pivot (512,512) and local (1.5,-2) give
        // (662,312).
        Vector3 localPos = sr.transform.InverseTransformPoint(worldPos);
        float ppu = sr.sprite.pixelsPerUnit;
        Vector2 pivot = sr.sprite.pivot;
        float xPix = (localPos.x * ppu) + pivot.x;
        float yPix = (localPos.y * ppu) + pivot.y;
        return new Vector2Int(Mathf.RoundToInt(xPix), Mathf.RoundToInt(yPix));
    }
}
