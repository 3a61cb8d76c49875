using UnityEngine;
using UnityEngine.Events;

[DisallowMultipleComponent]
public class ActorHealth : MonoBehaviour
{
    [Header("UI 設定")]
    [Tooltip("請拖入包含 PlayerUIManager 的預製件")]
    public GameObject uiPrefab;

    [Header("生命值")]
    public int maxHP = 40;
    public bool destroyOnDeath = true;

    [Header("受傷反饋")]
    public float invincibleTime = 0f;
    public SpriteRenderer flashSprite;
    public Color flashColor = Color.red;

    [Header("事件")]
    public UnityEvent onDamaged;
    public UnityEvent onDied;

    /// <summary>
    /// _hp is public and serialized, so it starts at its inspector value, 0 by default, not at
    /// maxHP.
    /// </summary>
    public int _hp;
}
