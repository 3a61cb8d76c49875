/*
 * Represents a straight wall from a to b, drawn by a LineRenderer and blocking through a
 * BoxCollider2D. SetEndpoints stores the endpoints, places the transform at a and turns its local
 * x axis along a→b, so the line runs locally from 0 to the length. The collider's offset and size
 * are set only in RebuildVisualAndPhysics, which also styles the line. Both methods fetch the
 * components lazily if the fields are empty.
 */
using UnityEngine;

[RequireComponent(typeof(LineRenderer), typeof(BoxCollider2D), typeof(Rigidbody2D))]
public class Wall2D : MonoBehaviour
{
    //public cs可以呼叫這兩條向量線
    public Vector2 a;
    public Vector2 b;

    [HideInInspector] public LineRenderer lr;
    [HideInInspector] public BoxCollider2D box;
    [HideInInspector] public Rigidbody2D rb;

    public void SetEndpoints(Vector2 p0, Vector2 p1)
    {
        a = p0;
        b = p1;

        // 方向
        Vector2 dir = (b - a).normalized;

        // 把起点放到 a，并让局部 x 轴沿 a→b（局部端点为 [0..len]）
        transform.position = new Vector3(a.x, a.y, transform.position.z);
        // For example, a=(0,0) and b=(0,2) give dir (0,1) and a 90° rotation. With equal
        // endpoints, dir is zero, Atan2(0,0) is 0 and the rotation resets.
        transform.rotation = Quaternion.Euler(0f, 0f, Mathf.Atan2(dir.y, dir.x) * Mathf.Rad2Deg);

        // 让 LineRenderer 保持“局部坐标”为正
        if (!lr) lr = GetComponent<LineRenderer>();
        float len = (b - a).magnitude;

        // 本地端点：[0..len]，不要中心化
        lr.useWorldSpace = false;
        lr.SetPosition(0, new Vector3(0f, 0f, 0f));
        lr.SetPosition(1, new Vector3(len, 0f, 0f));

        // 让 Collider 也用“宽=len，高=厚度”，与 LineRenderer 的宽一致
        if (!box) box = GetComponent<BoxCollider2D>();
    }

    public void RebuildVisualAndPhysics(
        float lineWidth = 0.35f,
        float thickness = 0.35f,
        string sortingLayer = "Default",
        int sortingOrder = 0,
        Color? color = null
    )
    {
        // ---- 视觉（LineRenderer）----
        if (!lr) lr = GetComponent<LineRenderer>();
        // Local space keeps the line attached to the transform's position and rotation.
        lr.useWorldSpace = false;              // 相对后期，高便于旋转          
        lr.alignment = LineAlignment.View;     // 2D 看起来更正
        lr.numCapVertices = 4;                 // 端头圆润
        lr.numCornerVertices = 2;              // 折角圆润
        lr.startWidth = lr.endWidth = lineWidth;
        lr.sortingLayerName = sortingLayer;
        lr.sortingOrder = sortingOrder;

        // A null color falls back to yellow.
        var col = color ?? Color.yellow;
        // A new Sprites/Default material is made only when none is assigned.
        if (lr.material == null)               // 保底材质
        {
            Shader s = Shader.Find("Sprites/Default");
            if (s != null) lr.material = new Material(s);
        }
        lr.startColor = lr.endColor = col;

        // ---- 物理（BoxCollider2D + Rigidbody2D）----
        if (!box) box = GetComponent<BoxCollider2D>();
        box.isTrigger = false;
        box.usedByEffector = false;

        Vector2 d = (b - a);

        // 关键：equite长度要与 LineRenderer 一致，cube与 local 局部坐标对齐
        // LineRenderer 局部端点为 [0..len] o [0..lineWidth]
        // BoxCollider2D 我们把 cube的相对坐标 设置在中心点 
        box.offset = new Vector2(d.magnitude * 0.5f, 0f);
        // The box is centered at len/2 along local x to match the 0..len line; for example, len 4
        // gives offset (2,0) and size (4, thickness). The 0.0001 floor keeps a zero-length wall
        // from getting a zero-size box.
        box.size = new Vector2(Mathf.Max(0.0001f, d.magnitude), Mathf.Max(0.0001f, thickness));

        // ---- 仅保留刚体优化参数----
        rb = GetComponent<Rigidbody2D>();
        // Zero gravity keeps the wall from falling under gravity.
        rb.gravityScale = 0f;
        rb.simulated = true;
    }
}
