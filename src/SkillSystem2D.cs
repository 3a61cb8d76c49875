/*
 * Runs a mouse-driven 2D skill session. EnterDrawWall or EnterErase picks a mode, Update
 * dispatches to it each frame, and ESC, right-click or a finished cast returns to Mode.None
 * through CancelMode. Drawing previews a line capped at maxWallLength and, on release, bakes it
 * into a Wall2D object tracked in walls. Erasing overlaps a circle on each frame the left button
 * is held: it deletes residue and other erasable hits, and trims each hit wall with
 * SubtractCircleFromSegment, which may shorten, split or remove it. A completed cast reports its
 * skill number to PlayerActionState.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 2D 会话式技能系统：
/// - 进入技能模式（Draw / Erase）
/// - Draw：按住绘制直线，Wall 图层，长度≤maxWallLength；松开烘焙为 Wall 物体
/// - Erase：按住圆形擦除，切割 Wall，删除 Residue
/// - ESC/右击 → 退出技能模式
/// 
/// 擦除裁剪（SubtractCircleFromSegment）：
/// - 端点判定带边界容差 boundaryEps
/// - 恰一端在圆内 → 从交点切一刀；与圆两次相交 → 横切成两段
/// - 剩余长度 &lt; keepSegmentMinLength 的小尾巴丢弃
/// </summary>
public partial class SkillSystem2D : MonoBehaviour
{
    public enum Mode { None, DrawWall, Erase }

    /// <summary>
    /// Set by the first Awake; a later instance destroys its whole GameObject instead of replacing
    /// this one.
    /// </summary>
    public static SkillSystem2D Instance { get; private set; }
    public Mode CurrentMode { get; private set; } = Mode.None;

    [Header("引用")]
    public CrosshairUI crosshair;
    public PlayerActionState actionState;

    [Header("墙体外观/物理")]
    public Color wallColor = new Color(0.9f, 0.2f, 0.1f, 0.85f);
    [Min(0.01f)] public float wallWidth = 0.35f;
    [Min(0.01f)] public float wallThickness = 0.35f;
    [Min(0.1f)] public float maxWallLength = 10f;

    [Header("擦除（基本）")]
    [Tooltip("可擦除的对象层（至少包含 Wall + Residue）")]
    public LayerMask erasableMask;

    [Tooltip("擦除半径：圈多大就切多大")]
    [Min(0.05f)] public float eraseRadius = 0.6f;

    [Tooltip("对擦除半径做 +/- 偏移，正值更“宽松”，负值更“严格”")]
    public float radiusPadding = 0f;

    [Header("擦除（手感微调）")]
    [Tooltip("端点/贴边的容差，正值更容易将端点判定在圆内")]
    [Min(0f)] public float boundaryEps = 0.01f;

    [Tooltip("仅触到端点/切线时，也强制裁剪端头")]
    public bool cutWhenTangentOrEndpoint = false;

    [Tooltip("裁剪后若剩余线段长度 < 此值则丢弃，避免针尖小段")]
    [Min(0f)] public float keepSegmentMinLength = 0.02f;

    [Header("层设置")]
    public string wallLayerName = "Wall";
    public string residueLayerName = "Residue";
    public string wallSortingLayer = "Default";

    [Header("Z 轴/排序（2D 可不调）")]
    public float skillZ = 0f;
    public int wallSortingOrder = 0;

    // 运行时
    private Camera cam;
    /// <summary>
    /// One reusable preview line. Its colour and width are copied from the inspector once in
    /// CreatePreviewLine, while baked walls read wallColor and wallWidth at the moment they are
    /// created.
    /// </summary>
    private LineRenderer previewLR;
    /// <summary>
    /// Shared by both modes. In DrawWall it means a stroke is under way; in Erase it means at least
    /// one erasing frame has run, so the release counts as a completed cast.
    /// </summary>
    private bool drawing = false;
    private Vector3 startPos, endPos;

    // 集合
    private readonly List<GameObject> walls = new List<GameObject>();
    /// <summary>
    /// Residues registered through RegisterResidue; entries destroyed elsewhere turn null and are
    /// pruned during erasing.
    /// </summary>
    private readonly HashSet<GameObject> residues = new HashSet<GameObject>();

    void Awake()
    {
        if (Instance != null && Instance != this)
        {
            Destroy(gameObject);
            return;
        }
        Instance = this;

        cam = Camera.main;

        // Fallback lookups when the inspector fields are empty. Either may stay null, and every
        // use below tests it first.
        if (crosshair == null) crosshair = FindObjectOfType<CrosshairUI>();
        if (actionState == null) actionState = FindObjectOfType<PlayerActionState>();

        CreatePreviewLine();
    }

    private void CreatePreviewLine()
    {
        var go = new GameObject("PreviewWall");
        go.transform.SetParent(transform);
        previewLR = go.AddComponent<LineRenderer>();
        previewLR.material = new Material(Shader.Find("Sprites/Default"));
        previewLR.startColor = wallColor;
        previewLR.endColor = wallColor;
        previewLR.startWidth = wallWidth;
        previewLR.endWidth = wallWidth;
        previewLR.numCornerVertices = 8;
        previewLR.numCapVertices = 5;
        previewLR.sortingLayerName = wallSortingLayer;
        previewLR.sortingOrder = wallSortingOrder;
        previewLR.useWorldSpace = true;
        previewLR.positionCount = 0;
        previewLR.enabled = false; // 默认不显示
    }

    // =============== 模式入口/退出 ===============

    public void EnterDrawWall()
    {
        CancelMode();
        CurrentMode = Mode.DrawWall;
        if (crosshair) crosshair.SetSkill(1); // 技能1
        drawing = false;
    }

    public void EnterErase()
    {
        CancelMode();
        CurrentMode = Mode.Erase;
        if (crosshair) crosshair.SetSkill(2); // 技能2
        drawing = false;
    }

    public void CancelMode()
    {
        // The early return makes repeated calls do nothing and keeps actionState.CancelTargeting
        // from running when no mode is active.
        if (CurrentMode == Mode.None) return;
        CurrentMode = Mode.None;
        drawing = false;
        previewLR.enabled = false;
        previewLR.positionCount = 0;
        if (crosshair) crosshair.SetDefault();
        if (actionState) actionState.CancelTargeting(); // 兼容玩家状态
    }

    void Update()
    {
        if (CurrentMode == Mode.None) return;

        if (CurrentMode == Mode.DrawWall) UpdateDrawWall();
        else if (CurrentMode == Mode.Erase) UpdateErase();

        // The mode update runs before this check. A frame that has both a left-button release and
        // ESC therefore completes the cast first, and this CancelMode then finds Mode.None.
        if (Input.GetKeyDown(KeyCode.Escape) || Input.GetMouseButtonDown(1))
        {
            CancelMode();
        }
    }

    // =============== 绘制墙体 ===============

    private void UpdateDrawWall()
    {
        var mouseWorld = GetMouseWorld();

        if (Input.GetMouseButtonDown(0))
        {
            drawing = true;
            startPos = mouseWorld;
            startPos.z = skillZ;
            previewLR.enabled = true;
            previewLR.positionCount = 2;
            previewLR.SetPosition(0, startPos);
            previewLR.SetPosition(1, startPos);
        }

        if (drawing && Input.GetMouseButton(0))
        {
            // Clamping keeps the drag direction but caps the length, so the preview never shows a
            // longer wall than the one that gets baked.
            endPos = ClampToMaxLength(startPos, mouseWorld, maxWallLength);
            endPos.z = skillZ;
            previewLR.SetPosition(1, endPos);
        }

        if (drawing && Input.GetMouseButtonUp(0))
        {
            drawing = false;
            previewLR.enabled = false;

            if (Vector2.Distance(startPos, endPos) >= 0.05f)
            {
                BakeWallLine(startPos, endPos);
                if (actionState) actionState.NotifySkillCastComplete(1); // 技能1完成：音效与冷却
            }
            // 结束本次绘制即退出技能
            CancelMode();
        }
    }

    private Vector3 GetMouseWorld()
    {
        var mp = Input.mousePosition;
        // Without a camera every point is the origin. In either case z is forced to skillZ, so all
        // geometry stays on one plane.
        var w = cam ? cam.ScreenToWorldPoint(mp) : Vector3.zero;
        w.z = skillZ;
        return w;
    }

    private static Vector3 ClampToMaxLength(Vector3 from, Vector3 to, float maxLen)
    {
        var dir = (to - from);
        float len = dir.magnitude;
        // A near-zero drag returns the start point itself, avoiding a division by zero in the
        // scaling below.
        if (len <= Mathf.Epsilon) return from;
        // Example: from (0,0) to (6,8) the length is 10; with maxLen 5, dir becomes (3,4), so the
        // result is (3,4).
        if (len > maxLen) dir = dir / len * maxLen;
        return from + dir;
    }

    private void BakeWallLine(Vector3 va, Vector3 vb)
    {
        Vector2 a = va; Vector2 b = vb;

        var go = new GameObject("Wall");
        go.layer = LayerMask.NameToLayer(wallLayerName);
        var wall = go.AddComponent<Wall2D>();
        wall.SetEndpoints(a, b);
        wall.RebuildVisualAndPhysics(wallWidth, wallThickness, wallSortingLayer, wallSortingOrder, wallColor);

        walls.Add(go);
    }

    // =============== 擦除墙体与残余 ===============

    private void UpdateErase()
    {
        // 擦除后松开左键：技能2完成（音效与冷却），退出技能
        if (drawing && Input.GetMouseButtonUp(0))
        {
            if (actionState) actionState.NotifySkillCastComplete(2);
            CancelMode();
            return;
        }

        if (!Input.GetMouseButton(0)) return;
        drawing = true;

        Vector2 O = GetMouseWorld();
        // A negative padding can shrink the radius, and a net negative value is clamped to 0
        // before the overlap query.
        float r = eraseRadius + radiusPadding; if (r < 0) r = 0;

        var hits = Physics2D.OverlapCircleAll(O, r, erasableMask);

        var processedRoots = new HashSet<GameObject>();
        foreach (var h in hits)
        {
            if (!h) continue;
            // Hits are grouped by their Rigidbody2D owner when there is one. processedRoots
            // handles each root once per frame, even if several of its colliders overlap.
            var root = h.attachedRigidbody ? h.attachedRigidbody.gameObject : h.gameObject;
            if (!root) continue;
            if (processedRoots.Contains(root)) continue;
            processedRoots.Add(root);

            // Residue：直接删
            if (residues.Contains(root) || root.layer == LayerMask.NameToLayer(residueLayerName))
            {
                EraseObject(root);
                continue;
            }

            // 只裁剪 Wall2D
            var wall = root.GetComponent<Wall2D>();
            // EraseObject destroys only objects tracked in walls or residues, or placed on the
            // wall or residue layer; any other hit is left alone.
            if (wall == null)
            {
                // 非 Wall2D 的命中对象：一并删除
                EraseObject(root);
                continue;
            }

            // The circle is tested against the wall's current endpoints a and b. The returned list
            // holds zero, one or two kept pieces.
            var list = SubtractCircleFromSegment(
                wall.a, wall.b, O, r,
                boundaryEps, keepSegmentMinLength, cutWhenTangentOrEndpoint
            );

            if (list.Count == 0)
            {
                walls.Remove(root);
                Destroy(root);
                continue;
            }

            if (list.Count == 1)
            {
                var (p0, p1) = list[0];
                wall.SetEndpoints(p0, p1);
                wall.RebuildVisualAndPhysics(wallWidth, wallThickness, wallSortingLayer, wallSortingOrder, wallColor);
            }
            else
            {
                // 生成第二段（两段都存在 → 横切成两半）
                var (p0, p1) = list[0];
                var (q0, q1) = list[1];
                wall.SetEndpoints(p0, p1);
                wall.RebuildVisualAndPhysics(wallWidth, wallThickness, wallSortingLayer, wallSortingOrder, wallColor);

                // The second piece is a new object added to walls. It is not among this frame's
                // hits, so it is not trimmed again until the next frame.
                var go2 = new GameObject("Wall");
                go2.layer = LayerMask.NameToLayer(wallLayerName);
                var w2 = go2.AddComponent<Wall2D>();
                w2.SetEndpoints(q0, q1);
                w2.RebuildVisualAndPhysics(wallWidth, wallThickness, wallSortingLayer, wallSortingOrder, wallColor);

                walls.Add(go2);
            }
        }

        // 删除中心落在圆内的 Residue，并清理已销毁的引用
        if (residues.Count > 0)
        {
            // Removals are collected first because a HashSet cannot be modified while it is being
            // enumerated.
            var toRemove = new List<GameObject>();
            foreach (var r0 in residues)
            {
                if (r0 == null) { toRemove.Add(r0); continue; }
                // This pass also removes registered residue whose collider was not hit, comparing
                // centre distance with the same padded radius.
                if (Vector2.Distance(O, r0.transform.position) <= r) // 中心距离
                {
                    Destroy(r0);
                    toRemove.Add(r0);
                }
            }
            foreach (var d in toRemove) residues.Remove(d);
        }
    }

    // 删除墙/残余对象（按传入的 root 物体）
    private void EraseObject(GameObject root)
    {
        if (root == null) return;

        // 如果属于 walls 列表内，也从列表里移除
        if (walls.Contains(root))
        {
            walls.Remove(root);
            Destroy(root);
            return;
        }

        if (residues.Contains(root))
        {
            residues.Remove(root);
            Destroy(root);
            return;
        }

        // 兜底：按 layer 判断
        int wallL = LayerMask.NameToLayer(wallLayerName);
        int resL = LayerMask.NameToLayer(residueLayerName);
        if (root.layer == wallL || root.layer == resL)
        {
            Destroy(root);
        }
    }

    // =============== 残余管理 ===============

    public void RegisterResidue(GameObject residue)
    {
        if (residue == null) return;
        residues.Add(residue);
        // A trigger CircleCollider2D of radius 0.2 is added only when the object has no collider,
        // so overlap queries can find the residue once its layer is in erasableMask.
        if (residue.GetComponent<Collider2D>() == null)
        {
            var c = residue.AddComponent<CircleCollider2D>();
            c.isTrigger = true;
            c.radius = 0.2f;
        }
        residue.layer = LayerMask.NameToLayer(residueLayerName);
    }

    public void UnregisterResidue(GameObject residue)
    {
        if (residue == null) return;
        residues.Remove(residue);
    }

    // =============== 调试可视化 ===============
    void OnDrawGizmosSelected()
    {
        if (CurrentMode == Mode.Erase)
        {
            Gizmos.color = new Color(1f, 0.7f, 0.2f, 0.35f);
            Gizmos.DrawWireSphere(GetMouseWorld(), eraseRadius + radiusPadding);
        }
    }

    // ======（核心）线段与圆的横切（带边界容差  & 最小保留长度） ======
    /// <summary>
    /// 用圆 (O,r) 擦掉线段 AB 上“落在圆内”的部分，返回剩余的保留在圆外的线段列表（0、1 或 2 段）。
    /// 内置边界容差：端点被视为“在圆内”条件为 |端点-O| ≤ r + boundaryEps；裁剪后若剩余长度 &lt;= minKeepLen 则丢弃该尾巴。
    /// </summary>
    static List<(Vector2, Vector2)> SubtractCircleFromSegment(
        Vector2 A, Vector2 B, Vector2 O, float r,
        float boundaryEps, float minKeepLen, bool cutWhenTangentOrEndpoint)
    {
        var result = new List<(Vector2, Vector2)>();

        // 判定端点是否“视为在圆内”（带容差）
        bool aIn = Vector2.Distance(A, O) <= r + boundaryEps;
        bool bIn = Vector2.Distance(B, O) <= r + boundaryEps;

        // 严格求交（不带容差）
        float t0, t1; int hit = SegmentCircleIntersections(A, B, O, r, out t0, out t1);
        // Zero hits covers two cases. A segment wholly outside the circle is kept. A segment
        // wholly inside has both roots outside [0,1] while aIn and bIn are true, so it is erased.
        if (hit == 0)
        {
            // 无严格交点：两端都在容差圈内才整段擦除，否则保留整段
            if (!(aIn && bIn)) result.Add((A, B));
            return result;
        }

        Vector2 d = B - A;

        // Example: A=(0,0), B=(10,0), O=(0,0), r=2 gives t0=0.2, so P=(2,0). aIn is true and bIn
        // is false, so (2,0)-(10,0) is kept.
        if (hit == 1)
        {
            // 恰 1 个严格交点（切线或一端在圆内一端在圆外）
            Vector2 P = A + t0 * d;
            if (aIn && !bIn)
            {
                if (Vector2.Distance(P, B) > minKeepLen) result.Add((P, B));
            }
            else if (!aIn && bIn)
            {
                if (Vector2.Distance(A, P) > minKeepLen) result.Add((A, P));
            }
            else if (!(aIn && bIn))
            {
                // Reached when both endpoints fall outside the tolerant test, such as a tangent.
                if (cutWhenTangentOrEndpoint)
                {
                    // 强制裁掉被“接触”的一头
                    if (Vector2.Distance(A, P) < Vector2.Distance(B, P))
                    {
                        if (Vector2.Distance(P, B) > minKeepLen) result.Add((P, B));
                    }
                    else
                    {
                        if (Vector2.Distance(A, P) > minKeepLen) result.Add((A, P));
                    }
                }
                else if (Vector2.Distance(A, B) > minKeepLen)
                {
                    result.Add((A, B)); // 仅相切/触端点 → 不裁剪
                }
            }
            // 否则一端严格在圆内、另一端在容差圈内：整段都算在圆内，整段擦除
            return result;
        }

        // hit == 2 两个严格交点
        Vector2 P0 = A + t0 * d;
        Vector2 P1 = A + t1 * d;

        if (Vector2.Distance(A, P0) > minKeepLen) result.Add((A, P0));
        if (Vector2.Distance(P1, B) > minKeepLen) result.Add((P1, B));

        return result;
    }

    /// <summary>
    /// 线段 A→B 与圆(O,r) 的交点：返回交点数量（0/1/2）以及参数 t0,t1（t∈[0,1]）。
    /// 注：这里返回的是**严格**几何交点，容差由调用者处理。
    /// </summary>
    static int SegmentCircleIntersections(Vector2 A, Vector2 B, Vector2 O, float r, out float t0, out float t1)
    {
        Vector2 d = B - A;
        Vector2 f = A - O;
        // Solves |A + t·d − O|² = r² as a·t² + b·t + c = 0. A negative discriminant means the
        // infinite line misses the circle.
        float a = Vector2.Dot(d, d);
        float b = 2f * Vector2.Dot(f, d);
        float c = Vector2.Dot(f, f) - r * r;
        float disc = b * b - 4 * a * c;
        t0 = t1 = 0;
        if (disc < 0) return 0;
        float s = Mathf.Sqrt(disc);
        float inv2a = 1f / (2 * a);
        float tA = (-b - s) * inv2a;
        float tB = (-b + s) * inv2a;
        bool inA = (tA >= 0f && tA <= 1f);
        bool inB = (tB >= 0f && tB <= 1f);
        // A discriminant of exactly 0 makes tA equal tB. A tangent point on the segment is
        // therefore reported here as 2 hits, with t0 equal to t1.
        if (inA && inB)
        {
            t0 = Mathf.Min(tA, tB);
            t1 = Mathf.Max(tA, tB);
            return 2;
        }
        if (inA)
        {
            t0 = t1 = tA;
            return 1;
        }
        if (inB)
        {
            t0 = t1 = tB;
            return 1;
        }
        return 0;
    }
}
