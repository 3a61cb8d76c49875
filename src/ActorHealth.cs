/*
 * Keeps an integer hit-point count for one object and applies damage through ReceiveDamage, which
 * every damage source shares. Each accepted hit starts a short invincibility window, flashes a
 * sprite, raises onDamaged, and at zero or below raises onDied and optionally destroys the object.
 * Start can spawn a UI prefab and give it this component and transform to follow.
 */
using UnityEngine;
using UnityEngine.Events;

[DisallowMultipleComponent]
public class ActorHealth : MonoBehaviour
{
    [Header("生命值")]
    public int maxHP = 5;
    public bool destroyOnDeath = true;

    [Header("受傷反饋")]
    public float invincibleTime = 0.2f;
    public Color flashColor = new Color(1f,1f,1f,0.8f);
    public SpriteRenderer flashSprite; // 可選（未賦值將自動找子物件）
    
    // === UI 設定 ===
    [Header("UI 設定")]
    [Tooltip("請拖入包含 PlayerUIManager 的預製件")]
    public GameObject uiPrefab;

    [Header("事件")]
    public UnityEvent onDamaged;
    public UnityEvent onDied;

    /// <summary>
    /// Set to maxHP in Awake. Damage is subtracted without clamping, so the value can go below
    /// zero.
    /// </summary>
    public int _hp;
    float _invEnd;
    Color _origColor;

    void Awake()
    {
        _hp = maxHP;
        if (!flashSprite) flashSprite = GetComponentInChildren<SpriteRenderer>();
        // The colour at Awake is the one FlashCR restores after every flash.
        if (flashSprite) _origColor = flashSprite.color;
    }

    // === 遊戲一開始執行 ===
    void Start()
    {
        if (uiPrefab != null)
        {
            // 1. 生成 UI 物件 (不指定父物件，生成在世界根目錄，避免 Canvas 受到角色縮放影響)
            GameObject uiObj = Instantiate(uiPrefab);
            
            // 2. 取得裡面的腳本
            PlayerUIManager uiMgr = uiObj.GetComponent<PlayerUIManager>();
            if (uiMgr != null)
            {
                // 3. 互相綁定 (這步是關鍵)
                uiMgr.transformToFollow = this.transform; // UI 跟隨這個角色
                uiMgr.playerHealth = this;                // 讓 UI 連線到這個角色的血量
            }
            else
            {
                Debug.LogWarning("UI 預製件上找不到 PlayerUIManager 腳本！");
            }
        }
    }

    /// <summary>受傷（有無怪都能通用）</summary>
    public void ReceiveDamage(int amount = 1)
    {
        // A hit that arrives before _invEnd is dropped entirely. For example, with invincibleTime
        // 0.2 a second hit 0.1 s after the first does nothing.
        if (Time.time < _invEnd) return;
        // Any amount below 1 still costs 1 HP, so zero or negative damage never heals.
        _hp -= Mathf.Max(1, amount);
        _invEnd = Time.time + invincibleTime;

        // Stopping a running flash before starting a new one means back-to-back hits each get the
        // full 0.08 s of flash colour.
        if (flashSprite) { StopAllCoroutines(); StartCoroutine(FlashCR()); }

        onDamaged?.Invoke();

        // With destroyOnDeath off, every later accepted hit invokes onDied again, because _hp
        // stays at or below zero.
        if (_hp <= 0)
        {
            onDied?.Invoke();
            if (destroyOnDeath) Destroy(gameObject);
        }
    }

    System.Collections.IEnumerator FlashCR()
    {
        if (!flashSprite) yield break;
        flashSprite.color = flashColor;
        yield return new WaitForSeconds(0.08f);
        flashSprite.color = _origColor;
    }
}
