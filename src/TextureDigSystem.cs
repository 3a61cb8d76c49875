/*
 * Makes stacked sprite layers diggable. Start replaces each layer's sprite with a writable copy of
 * its pixels. While dig mode is on, a left-button drag draws a rectangle preview that is green or
 * red depending on whether its centre is within maxDigDistance of the player. Releasing inside
 * range clears, for each pixel in the rectangle, the topmost layer that is still opaque there.
 * GetTerrainAtPosition reads the same copies to report which layer shows at a point. The dig mode
 * is switched by HandleModeToggle and is ended by PlayerActionState reporting CanShoot, by a
 * released drag, or by a completed dig.
 */
using UnityEngine;

public class TextureDigSystem : MonoBehaviour
{
    public static TextureDigSystem Instance;
    public Transform playerTransform;

    [Header("圖層 (由上而下拖入: Ground -> Water -> Lava)")]
    public SpriteRenderer[] layers;

    [Header("設定")]
    public float maxDigDistance = 12f;
    public Color validColor = Color.green;
    public Color invalidColor = Color.red;

    [Header("視覺效果")]
    public LineRenderer selectionPreview;

    // 狀態
    private bool isDigMode = false;
    private bool isDragging = false;
    private Vector3 startPos;
    private Vector3 currentPos;
    private Texture2D[] textureInstances;

    // 地形類型 - 用於挖掘判定
    public enum TerrainType { Ground, Water, Lava, Void }

    void Awake()
    {
        // Instance points at the most recent TextureDigSystem to run Awake.
        Instance = this;
    }

    void Start()
    {
        InitializeTextures();
    }

    void Update()
    {
        // 瞄準被取消（ESC／右鍵）時，一併退出挖掘模式
        if (isDigMode && PlayerActionState.Instance != null && PlayerActionState.Instance.CanShoot) HandleModeToggle();

        if (isDigMode)
        {
            HandleInput();
        }
    }

    void InitializeTextures()
    {
        // Layer textures are copied so that digging edits the runtime copies and leaves the source
        // sprite textures unchanged.
        textureInstances = new Texture2D[layers.Length];

        for (int i = 0; i < layers.Length; i++)
        {
            Sprite sprite = layers[i].sprite;
            // 複製像素資料
            Texture2D tex = new Texture2D((int)sprite.rect.width, (int)sprite.rect.height);
            tex.filterMode = FilterMode.Point;
            // Reading from textureRect picks out only this sprite's region, even when it shares a
            // texture with others. GetPixels needs the source texture to be marked readable.
            tex.SetPixels(sprite.texture.GetPixels((int)sprite.textureRect.x, (int)sprite.textureRect.y, (int)sprite.textureRect.width, (int)sprite.textureRect.height));
            tex.Apply();

            // Sprite.pivot is in pixels but Sprite.Create expects a 0 to 1 fraction, so pivot (50,
            // 50) on a 100×100 sprite becomes (0.5, 0.5). Keeping pixelsPerUnit keeps the world
            // size unchanged.
            Vector2 pivot = new Vector2(sprite.pivot.x / sprite.rect.width, sprite.pivot.y / sprite.rect.height);
            Sprite newSprite = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), pivot, sprite.pixelsPerUnit);
            layers[i].sprite = newSprite;
            textureInstances[i] = tex;
        }
    }

    public void HandleModeToggle()
    {
        isDigMode = !isDigMode;
        // Leaving dig mode cancels any drag and clears the preview line.
        if (!isDigMode)
        {
            isDragging = false;
            selectionPreview.positionCount = 0;
        }
        Debug.Log(isDigMode ? "Dig Mode: ON" : "Dig Mode: OFF");
    }

    void HandleInput()
    {
        Vector3 mousePos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
        // Setting z to 0 puts the mouse point on the layer plane before the distance check and the
        // pixel conversion.
        mousePos.z = 0;

        if (Input.GetMouseButtonDown(0))
        {
            isDragging = true;
            startPos = mousePos;
        }

        if (isDragging)
        {
            currentPos = mousePos;
            // Validity is rechecked every frame of the drag, so the colour follows the mouse and
            // the release uses the latest result.
            bool valid = CheckDistance(startPos, currentPos);
            UpdatePreviewRectangle(startPos, currentPos, valid);

            if (Input.GetMouseButtonUp(0))
            {
                if (valid)
                {
                    DigArea(startPos, currentPos);
                }
                isDragging = false;
                selectionPreview.positionCount = 0;
                // Dig mode ends after one release whether or not the dig happened. This skips
                // HandleModeToggle and its log.
                isDigMode = false;

            }
        }
    }

    bool CheckDistance(Vector3 p1, Vector3 p2)
    {
        // Only the rectangle's centre is tested, and Vector2.Distance ignores z.
        return Vector2.Distance((p1 + p2) / 2f, playerTransform.position) <= maxDigDistance;
    }

    void UpdatePreviewRectangle(Vector3 p1, Vector3 p2, bool isValid)
    {
        float minX = Mathf.Min(p1.x, p2.x);
        float maxX = Mathf.Max(p1.x, p2.x);
        float minY = Mathf.Min(p1.y, p2.y);
        float maxY = Mathf.Max(p1.y, p2.y);

        Vector3[] pos = new Vector3[5];
        pos[0] = new Vector3(minX, maxY, 0);
        pos[1] = new Vector3(maxX, maxY, 0);
        pos[2] = new Vector3(maxX, minY, 0);
        pos[3] = new Vector3(minX, minY, 0);
        pos[4] = new Vector3(minX, maxY, 0);

        selectionPreview.positionCount = 5;
        selectionPreview.SetPositions(pos);
        selectionPreview.startColor = isValid ? validColor : invalidColor;
        selectionPreview.endColor = isValid ? validColor : invalidColor;
    }

    // 世界座標轉像素
    Vector2Int WorldToPixelCoordinates(SpriteRenderer sr, Texture2D tex, Vector3 worldPos)
    {
        // InverseTransformPoint removes the layer's position, rotation and scale, so the result is
        // in the sprite's own units.
        Vector3 localPos = sr.transform.InverseTransformPoint(worldPos);
        float ppu = sr.sprite.pixelsPerUnit;
        Vector2 pivot = sr.sprite.pivot;

        // Local units times pixels per unit, shifted by the pivot in pixels. With 100 PPU and
        // pivot (50, 50), local (0.5, -0.2) gives pixel (100, 30).
        // Floored, so the point gets the pixel that holds it.
        float pixelX = (localPos.x * ppu) + pivot.x;
        float pixelY = (localPos.y * ppu) + pivot.y;

        return new Vector2Int(Mathf.FloorToInt(pixelX), Mathf.FloorToInt(pixelY));
    }

    // 取得地形類型的公開方法
    public TerrainType GetTerrainAtPosition(Vector3 worldPos)
    {
        // Before Start has built the copies, every query reports Ground.
        if (textureInstances == null || textureInstances.Length == 0)
        {
            return TerrainType.Ground;
        }

        // 檢查最上層貼圖（Ground）
        Vector2Int pixelGround = WorldToPixelCoordinates(layers[0], textureInstances[0], worldPos);

        // Pixels are computed against layer 0 only, so points outside its texture count as Void
        // whatever the lower layers hold.
        if (pixelGround.x < 0 || pixelGround.x >= textureInstances[0].width ||
            pixelGround.y < 0 || pixelGround.y >= textureInstances[0].height)
        {
            return TerrainType.Void;
        }

        // An alpha above 0.1 counts as solid, and a dug pixel (Color.clear) does not. Layers 1 and
        // 2 are read at layer 0's pixel coordinates, which assumes all layers share size, pivot,
        // PPU and placement.
        if (textureInstances[0].GetPixel(pixelGround.x, pixelGround.y).a > 0.1f)
        {
            return TerrainType.Ground;
        }

        // 檢查 Water 層
        if (layers.Length > 1 && textureInstances[1].GetPixel(pixelGround.x, pixelGround.y).a > 0.1f)
        {
            return TerrainType.Water;
        }

        // 檢查 Lava 層
        if (layers.Length > 2 && textureInstances[2].GetPixel(pixelGround.x, pixelGround.y).a > 0.1f)
        {
            return TerrainType.Lava;
        }

        return TerrainType.Void;
    }

    void DigArea(Vector3 worldStart, Vector3 worldEnd)
    {
        SpriteRenderer groundLayer = layers[0];
        Texture2D groundTex = textureInstances[0];

        Vector2Int pixelStart = WorldToPixelCoordinates(groundLayer, groundTex, worldStart);
        Vector2Int pixelEnd = WorldToPixelCoordinates(groundLayer, groundTex, worldEnd);

        // The maximums are exclusive. For example, start pixel (10, 20) and end pixel (4, 30) give
        // x 4 to 9 and y 20 to 29, which is 6 × 10 = 60 pixels. Clamping to the texture size keeps
        // a drag that runs off the sprite within valid pixels.
        int xMin = Mathf.Clamp(Mathf.Min(pixelStart.x, pixelEnd.x), 0, groundTex.width);
        int yMin = Mathf.Clamp(Mathf.Min(pixelStart.y, pixelEnd.y), 0, groundTex.height);
        int xMax = Mathf.Clamp(Mathf.Max(pixelStart.x, pixelEnd.x), 0, groundTex.width);
        int yMax = Mathf.Clamp(Mathf.Max(pixelStart.y, pixelEnd.y), 0, groundTex.height);

        int width = xMax - xMin;
        int height = yMax - yMin;

        // A drag entirely off the texture, or one that is zero pixels wide, returns here, before
        // any pixels change and before PlayerActionState is notified.
        if (width <= 0 || height <= 0) return;

        // GetPixels returns every layer's block in the same row order, so index i refers to the
        // same pixel in every layer.
        Color[][] allLayersPixels = new Color[layers.Length][];
        for (int l = 0; l < layers.Length; l++)
        {
            allLayersPixels[l] = textureInstances[l].GetPixels(xMin, yMin, width, height);
        }

        int pixelCount = width * height;
        for (int i = 0; i < pixelCount; i++)
        {
            for (int l = 0; l < layers.Length; l++)
            {
                // The break stops at the first opaque layer, so each dig removes one layer per
                // pixel. Ground goes first, and a second dig over the same spot clears Water.
                if (allLayersPixels[l][i].a > 0.1f)
                {
                    allLayersPixels[l][i] = Color.clear;
                    break;
                }
            }
        }

        for (int l = 0; l < layers.Length; l++)
        {
            // Every layer is written back and applied, including layers with no changed pixels.
            textureInstances[l].SetPixels(xMin, yMin, width, height, allLayersPixels[l]);
            textureInstances[l].Apply();
        }

        // 立即進入攻擊狀態（播放動作立即，能級在挖掘後給予）
        if (PlayerActionState.Instance != null)
        {
            // This runs only after the pixels are applied, and only when the dig area was
            // non-empty.
            PlayerActionState.Instance.NotifySkillCastComplete(3);
            PlayerActionState.Instance.CancelTargeting();
        }
    }
}
