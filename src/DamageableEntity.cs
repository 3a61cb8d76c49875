/*
 * Receives a hit, raises isLastHit for one frame, fires the OnTakeDamage event, and then passes
 * the damage amount to the ActorHealth on the same object. ActorHealth is looked up once in Awake.
 * A coroutine clears the flag one frame after the hit.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Events;

public class DamageableEntity : MonoBehaviour
{
    [Header("狀態監測")]
    public bool isLastHit = false;

    [Header("受擊事件")]
    public UnityEvent OnTakeDamage;

    private ActorHealth _actorHealth;

    private void Awake()
    {
        // 在開始時就找到身上的血量腳本，並存起來，不用每次挨打都找一次
        _actorHealth = GetComponent<ActorHealth>();
    }

    /// <summary>
    /// The event fires before health is reduced, so listeners run even on the hit that empties
    /// health. The warning is logged on every hit when no ActorHealth is present.
    /// </summary>
    public void ReceiveDamage(int damageAmount = 99)
    {
        // 敵人說我被打到了
        isLastHit = true;
        Debug.Log(gameObject.name + " 被擊中了！ 受到傷害: " + damageAmount);

        // 觸發任何掛載在這個事件上的效果（例如：播放髒臉動畫、出抓狂的汗滴、螢幕震動等）
        if (OnTakeDamage != null)
        {
            OnTakeDamage.Invoke();
        }

        // 最核心的扣血邏輯：如果有找到血量腳本，就讓它承受傷害
        if (_actorHealth != null)
        {
            _actorHealth.ReceiveDamage(damageAmount);
        }
        else
        {
            Debug.LogWarning($"警告: {gameObject.name} 身上沒有 ActorHealth 組件，無法扣血！");
        }

        // 這是一個一次性的結算訊號，等待一幀後重置為 false
        StartCoroutine(ResetStatus());
    }

    private IEnumerator ResetStatus()
    {
        // 等待一個渲染幀，確保 ActorHealth 的死亡檢查邏輯能讀到 isLastHit = true
        yield return null;

        // 把可能在死亡過程中需要判定劇情表現的 true 去除掉
        isLastHit = false;
    }
}
