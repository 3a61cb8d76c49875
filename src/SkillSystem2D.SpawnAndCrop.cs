/*
 * Creates drawn walls and reshapes them when they are erased. SpawnWall builds a GameObject
 * carrying the components Wall2D requires, sets its endpoints and then has Wall2D build its line
 * and collider from them. EraseCropAtPoint finds Wall2D objects touched by an eraser circle and
 * moves their endpoints in place instead of destroying them, so the number of walls stays the
 * same. OnDestroy releases the static Instance, and OnDrawGizmos draws the stored bounds in the
 * Scene view.
 */
using System.Collections.Generic;
using UnityEngine;

public partial class SkillSystem2D : MonoBehaviour
{
    #region Gizmo Data
    // 仅用于场景 Gizmos 可视化
    readonly List<(Bounds b, float width, float depth)> _gizmoBounds = new List<(Bounds, float, float)>();
    #endregion

    #region Unity
    void OnDestroy()
    {
        // The static reference is cleared only if it still points to this object, so destroying a
        // second instance does not null out the live one.
        if (Instance == this) Instance = null;
    }

    void OnDrawGizmos()
    {
        if (_gizmoBounds == null || _gizmoBounds.Count == 0) return;
        Gizmos.color = new Color(0f, 0.9f, 1f, 0.25f);

        // Every cube uses the size of the last stored bounds. Depth grows by 0.2 on each side (0.4
        // in total), and each center shifts 0.2 in z.
        Vector3 size = _gizmoBounds[_gizmoBounds.Count - 1].b.size;
        Vector3 zPad = new Vector3(0f, 0f, 0.2f);
        size.z += zPad.z * 2f;

        foreach (var data in _gizmoBounds)
        {
            Vector3 c = data.b.center;
            c.z += zPad.z;

            Gizmos.DrawCube(c, size);
        }
    }
    #endregion

    #region Spawn Wall
    void SpawnWall(Vector2 p0, Vector2 p1, float width = 0f, float thickness = 0f)
    {
        // A width or thickness of zero or less, including the default 0, falls back to wallWidth
        // or wallThickness.
        if (width <= 0f) width = wallWidth;
        if (thickness <= 0f) thickness = wallThickness;

        // An empty layer name means this object's own layer is used.
        int wallLayer = string.IsNullOrEmpty(wallLayerName) ? gameObject.layer : LayerMask.NameToLayer(wallLayerName);

        // 生成 Wall
        var go = new GameObject("Wall");
        go.transform.position = new Vector3(p0.x, p0.y, skillZ);
        go.layer = wallLayer;

        go.AddComponent<LineRenderer>();
        go.AddComponent<BoxCollider2D>();
        go.AddComponent<Rigidbody2D>();
        var wall = go.AddComponent<Wall2D>();
        // Endpoints are set first because RebuildVisualAndPhysics sizes the collider from a and b.
        wall.SetEndpoints(p0, p1);
        // 自动生成可视 + 碰撞
        wall.RebuildVisualAndPhysics(width, thickness, wallSortingLayer, wallSortingOrder, wallColor);

        // 生成 Residue（当没有指定residueLyaerName时，默认为gameObject.layer）
        int resLayer = string.IsNullOrEmpty(residueLayerName) ? gameObject.layer : LayerMask.NameToLayer(residueLayerName);
        // The name uses whole seconds since start; for example, Time.time 12.7 gives
        // WallResidue_12.
        var resGo = new GameObject($"WallResidue_{(int)Time.time}");
        resGo.transform.position = new Vector3(p0.x, p0.y, skillZ);
        resGo.layer = resLayer;
    }
    #endregion

    #region Erase Logic (crop + split)
    // 裁剪（对“非当前”对象算 Stay；对“当前”对象强制 Cut，so手在对象内侧也会裁掉）
    void EraseCropAtPoint(Vector2 center, float radius)
    {
        // 把 centre 坐標指定到 z = 0（2D位置）
        Vector3 worldCenter = new Vector3(center.x, center.y, skillZ);

        // radiusPadding shrinks the search radius, and the result is clamped at zero. For example,
        // radius 1 with padding 0.2 gives effR 0.8.
        float effR = Mathf.Max(0f, radius - radiusPadding);
        float r2 = effR * effR;

        // 只找范围内、可擦除层的全部碰撞体（Wall + Residue）
        var hits = Physics2D.OverlapCircleAll(worldCenter, effR, erasableMask);

        // 記錄當前居中對象
        Wall2D centerWall = Physics2D.OverlapPoint(center, erasableMask)?.GetComponent<Wall2D>();

        // === 蓋平：保留原數量並就地縮成「非零長度」的線段 ===
        #region 兩側處理邏輯
        void FlattenWall(Wall2D w)
        {
            // The wall is reshaped by moving its endpoints, not removed. A radius of about zero
            // leaves the wall untouched.
            Vector2 mid = (w.a + w.b) * 0.5f;

            // 若半徑太小，直接保留（避免變成推牆）
            if (effR <= 1e-6f)
                return;

            // 方向判斷
            Vector2 dir = w.b - w.a;
            Vector2 toMid = mid - center;
            // This is the 2D cross product of the wall direction and the offset from the eraser to
            // the wall midpoint. For a=(0,0), b=(2,0) and center (1,-1): toMid=(0,1) and side=1,
            // so the first branch gives a=(0,-1) and b=(1.98,0) when effR is 0.5.
            float side = dir.x * toMid.y - dir.y * toMid.x;

            // 如果都是零長度的情況，則直接壓成一個點
            if (dir.sqrMagnitude <= 1e-8f)
            {
                // A zero-length wall collapses onto the eraser center.
                w.SetEndpoints(center, center);
                return;
            }

            // 修改端點位置實現變形, 用0.02f來補定碰撞交集地面的部分
            const float K = 0.02f;

            //修改兩側數值
            if (side >= 0f)
            {
                // 中點在左側
                w.SetEndpoints
                    (
                      new Vector2(w.a.x, w.a.y - 2f * effR),
                          new Vector2(w.b.x - K, w.b.y)
                    );
            }
            else
            {
                // 中点在右侧
                w.SetEndpoints
                    (
                        new Vector2(w.a.x + K, w.a.y),
                        new Vector2(w.b.x, w.b.y - 2f * effR)
                    );
            }
        }
        #endregion

        // 先把「自身中心牆」蓋平
        if (centerWall != null)
            FlattenWall(centerWall);

        // 再蓋平其他牆（保留數量）
        foreach (var h in hits)
        {
            // Colliders that have already been destroyed are skipped.
            if (!h) continue;

            // The hits can include residue objects, but only objects carrying Wall2D are reshaped.
            var other = h.GetComponent<Wall2D>();
            if (other == null) continue;   // 只处理 Wall

            // 1 自己：被指着，必须切
            // 2 包围圈中心点与任意线段有交点即为 True
            bool near = WallIntersectsCircle(other, center, effR);

            // The wall under the centre point was flattened above and is skipped here.
            if (!near || other == centerWall)
                continue;

            // 全部壓縮為非零長度
            FlattenWall(other);
        }
    }
    #endregion

    // 线段任一端点在圆内，或线段与圆有交点，即视为与圆相交
    static bool WallIntersectsCircle(Wall2D w, Vector2 center, float radius)
    {
        // A segment with an endpoint inside the circle is a hit right away. Otherwise
        // SegmentCircleIntersections catches segments that cross the circle with both ends
        // outside, and a positive result counts as a hit.
        if (Vector2.Distance(w.a, center) <= radius || Vector2.Distance(w.b, center) <= radius) return true;
        float t0, t1;
        return SegmentCircleIntersections(w.a, w.b, center, radius, out t0, out t1) > 0;
    }
}
