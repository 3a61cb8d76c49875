using UnityEngine;

/// <summary>
/// A Rigidbody2D and some Collider2D must stay on the object while this is attached.
/// </summary>
[RequireComponent(typeof(Rigidbody2D), typeof(Collider2D))]
public class AiBullet : MonoBehaviour
{
    [Header("子弹参数")]
    public float speed = 12f;
    public float lifetime = 3f;
    public int damageAmount = 40;

    [Header("命中设置")]
    [Tooltip("命中哪些层算“墙体/地面”并销毁子弹")]
    public string wallLayerName = "Wall";
    public string groundLayerName = "Ground";

    [Header("归属（可选，用于忽略自碰）")]
    public Transform owner;
    public Collider2D[] ownerColliders;

    public void Init(Transform ownerTransform, Collider2D[] ownerCols = null)
    {
    }

    public void Launch(Vector2 direction)
    {
    }
}
