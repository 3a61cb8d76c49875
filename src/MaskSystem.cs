/*
 * Lets the player mark rectangular areas by dragging with the left mouse button while a toggle key
 * has dig mode switched on. While the button is held, a tinted square sprite created at runtime
 * previews the rectangle. On release, the rectangle is stored with depth 1 and an optional prefab
 * is placed over it. Both the preview and the stored area are refused when the rectangle's centre
 * is more than maxRange from this object. GetDigDepthAtPosition lets other code query the stored
 * areas.
 */
using System.Collections.Generic;
using UnityEngine;

public class MaskSystem : MonoBehaviour
{
    [Header("層級背景，由下到上")]
    public SpriteRenderer[] layers;

    [Header("基本設定")]
    public KeyCode key = KeyCode.E;
    public float maxRange = 12f;

    [Header("挖洞預製件")]
    public GameObject digAreaPrefab;

    private bool isActive = false;

    /// <summary>
    /// Stores the rectangle's world bounds and its depth. Every area is created with depth 1.
    /// </summary>
    private class DigArea
    {
        public Bounds bounds;
        public int depth;
    }

    /// <summary>
    /// Areas are only ever added, so overlapping drags all stay in the list.
    /// </summary>
    private List<DigArea> digAreas = new List<DigArea>();

    private Vector2 startPos;

    private GameObject previewGO;

    private Camera mainCam;


    void Awake()
    {
        // 自動獲取主相機（標記為 MainCamera）
        mainCam = Camera.main;
        if (mainCam == null)
        {
            Debug.LogError("場景中沒有標記為 MainCamera 的 Camera！");
        }
        CreatePreviewObject();
    }

    void Update()
    {
        if (Input.GetKeyDown(key))
        {
            // Turning the mode off hides the preview immediately. A drag in progress is then
            // dropped without creating an area, because the rest of Update is skipped.
            isActive = !isActive;
            if (previewGO != null) previewGO.SetActive(isActive);
            Debug.Log(isActive ? "挖洞模式開啟" : "挖洞模式關閉");
        }

        if (!isActive) return;

        // 取得滑鼠世界座標
        Vector2 mousePos = GetMouseWorldPos();

        // 按下滑鼠
        if (Input.GetMouseButtonDown(0))
        {
            // The drag origin is set only on button-down while active, and every later preview and
            // area measures from it.
            startPos = mousePos;
        }

        // 按住拖拽
        if (Input.GetMouseButton(0))
        {
            UpdatePreview(startPos, mousePos);
        }

        // 放開滑鼠 → 挖洞
        if (Input.GetMouseButtonUp(0))
        {
            // A click with no movement still reaches CreateDigArea, with a size of zero.
            CreateDigArea(startPos, mousePos);
            HidePreview();
        }
    }

    Vector2 GetMouseWorldPos()
    {
        if (mainCam == null) return Vector2.zero;
        // The result is converted to Vector2, which drops z. On an orthographic camera, x and y do
        // not depend on the screen z of the mouse.
        return mainCam.ScreenToWorldPoint(Input.mousePosition);
    }

    void CreatePreviewObject()
    {
        previewGO = new GameObject("PreviewDigRect");
        SpriteRenderer sr = previewGO.AddComponent<SpriteRenderer>();
        sr.sprite = CreateSquareSprite();
        sr.color = new Color(0, 1, 1, 0.35f);
        sr.sortingOrder = 1000;
        previewGO.SetActive(false);

        // 把預覽掛到挖洞系統底下，統一管理
        previewGO.transform.SetParent(transform);
    }

    Sprite CreateSquareSprite()
    {
        Texture2D tex = new Texture2D(2, 2);
        tex.SetPixels(new[] { Color.white, Color.white, Color.white, Color.white });
        tex.Apply();
        // A 2 by 2 white texture with a centered pivot, so sr.color alone sets its tint.
        // At 2 pixels per unit it is one unit wide, so localScale equals the dragged size.
        return Sprite.Create(tex, new Rect(0, 0, 2, 2), Vector2.one * 0.5f, 2f);
    }

    void UpdatePreview(Vector2 start, Vector2 end)
    {
        if (previewGO == null) return;

        Vector2 pos = (start + end) / 2f;
        Vector2 size = new Vector2(Mathf.Abs(end.x - start.x), Mathf.Abs(end.y - start.y));

        // 超出距離不顯示
        if (Vector2.Distance(transform.position, pos) > maxRange) return;

        // When the centre is out of range, the method returns before this point, so the preview
        // keeps its last in-range position and scale rather than hiding.
        previewGO.transform.position = pos;
        previewGO.transform.localScale = size;
        previewGO.SetActive(true);
    }

    void CreateDigArea(Vector2 start, Vector2 end)
    {
        Vector2 pos = (start + end) / 2f;
        Vector2 size = new Vector2(Mathf.Abs(end.x - start.x), Mathf.Abs(end.y - start.y));

        // Range is measured from this object's position to the rectangle's centre, not to the
        // nearest edge.
        if (Vector2.Distance(transform.position, pos) > maxRange) return;

        DigArea area = new DigArea();
        area.bounds = new Bounds(pos, size);
        area.depth = 1;
        digAreas.Add(area);

        if (digAreaPrefab != null)
        {
            GameObject go = Instantiate(digAreaPrefab, pos, Quaternion.identity);
            go.transform.localScale = size;
        }

        Debug.Log($"已挖洞：中心 {pos}, 大小 {size}, 深度 {area.depth}");
    }

    void HidePreview()
    {
        if (previewGO != null) previewGO.SetActive(false);
    }

    // 給地形系統用
    public int GetDigDepthAtPosition(Vector2 position)
    {
        // The deepest containing area wins, and depths do not add up. Two overlapping depth-1
        // areas still give 1, and a point outside every area gives 0.
        int maxDepth = 0;
        foreach (var area in digAreas)
        {
            if (area.bounds.Contains(position))
            {
                maxDepth = Mathf.Max(maxDepth, area.depth);
            }
        }
        return maxDepth;
    }

    void OnDrawGizmosSelected()
    {
        Gizmos.color = Color.cyan;
        Gizmos.DrawWireSphere(transform.position, maxRange);

        Gizmos.color = new Color(1, 0, 0, 0.3f);
        // The list is filled only at runtime, so in edit mode only the range sphere appears.
        foreach (var area in digAreas)
        {
            Gizmos.DrawWireCube(area.bounds.center, area.bounds.size);
        }
    }
}
