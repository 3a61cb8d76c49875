/*
 * Moves this camera toward a target each frame with SmoothDamp, adding a fixed offset, and can
 * clamp the result so the orthographic view stays inside a world-space rectangle. Awake forces the
 * camera to orthographic, because the clamp in LateUpdate works out the view's half-size from
 * orthographicSize and aspect. OnDrawGizmosSelected draws that same rectangle in the editor.
 */
using UnityEngine;

[RequireComponent(typeof(Camera))]
public class CameraFollow2D : MonoBehaviour
{
    [Header("跟随目标")]
    public Transform target;

    [Header("偏移设置")]
    [Tooltip("相机相对目标的偏移。2D 俯视通常只需要 Z 偏移（例如 -10）")]
    public Vector3 offset = new Vector3(0f, 0f, -10f);

    [Header("平滑设置")]
    [Tooltip("位置平滑时间（越小越跟得紧，越大越柔和）")]
    [Range(0f, 0.5f)]
    public float smoothTime = 0.12f;

    [Tooltip("启用限制相机在关卡边界内移动（可选）")]
    public bool useBounds = false;
    [Tooltip("世界坐标的边界：min(x,y) 和 max(x,y)")]
    public Vector2 minBounds = new Vector2(-100f, -100f);
    public Vector2 maxBounds = new Vector2(100f, 100f);

    /// <summary>
    /// SmoothDamp reads and writes this velocity on every call, so it must persist between frames
    /// or the easing restarts each frame.
    /// </summary>
    private Vector3 _velocity = Vector3.zero;
    private Camera _cam;

    private void Awake()
    {
        _cam = GetComponent<Camera>();
        // 确保为正交（2D 俯视）
        if (!_cam.orthographic)
        {
            // The bounds clamp treats orthographicSize and aspect as the view's half-extents,
            // which only holds for an orthographic camera.
            _cam.orthographic = true;
        }
    }

    /// <summary>
    /// Running in LateUpdate means the target has already moved in Update this frame, so the camera
    /// trails the current position rather than last frame's.
    /// </summary>
    private void LateUpdate()
    {
        if (target == null) return;

        // 计算目标位置并加上偏移
        Vector3 desired = target.position + offset;

        // 平滑移动
        Vector3 smoothed = Vector3.SmoothDamp(transform.position, desired, ref _velocity, smoothTime);

        if (useBounds)
        {
            // 计算可视区域半宽/半高
            float vertExtent = _cam.orthographicSize;
            // With orthographicSize 5 and aspect 16/9, horzExtent is about 8.89, so the default
            // ±100 bounds clamp x to about ±91.11 and y to ±95, which keeps the view edges inside
            // the rectangle.
            float horzExtent = vertExtent * _cam.aspect;

            float minX = minBounds.x + horzExtent;
            float maxX = maxBounds.x - horzExtent;
            float minY = minBounds.y + vertExtent;
            float maxY = maxBounds.y - vertExtent;

            smoothed.x = Mathf.Clamp(smoothed.x, minX, maxX);
            smoothed.y = Mathf.Clamp(smoothed.y, minY, maxY);
        }

        // Only x and y are clamped, so z comes straight from the smoothed offset (for example
        // -10).
        transform.position = smoothed;
    }

    private void OnDrawGizmosSelected()
    {
        if (!useBounds) return;
        Gizmos.color = Color.yellow;
        Vector3 center = new Vector3((minBounds.x + maxBounds.x) * 0.5f, (minBounds.y + maxBounds.y) * 0.5f, 0f);
        // Abs keeps the drawn size positive even if min and max were entered the wrong way round.
        Vector3 size = new Vector3(Mathf.Abs(maxBounds.x - minBounds.x), Mathf.Abs(maxBounds.y - minBounds.y), 0f);
        Gizmos.DrawWireCube(center, size);
    }
}
