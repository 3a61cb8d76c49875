using System.Collections;
using UnityEngine;
using UnityEngine.Events;

public class DamageableEntity : MonoBehaviour
{
    [Header("狀態監測")]
    public bool isLastHit = false;

    [Header("受擊事件")]
    public UnityEvent OnTakeDamage;

    // 其他腳本（如 skill3.cs）呼叫此方法時，傳遞一個大數值（例如 99）
    public void ReceiveDamage(int damageAmount = 99)
    {
        // 輸出通知
        UnityEngine.Debug.Log($"{gameObject.name} 受到了刪除操作。 傷害值: {damageAmount}");

        // 只要受到傷害，直接設為 true
        isLastHit = true;

        // 觸發死亡音效（凋零）
        if (DeathSoundManager.Instance != null)
        {
            DeathSoundManager.Instance.TriggerDeathSound();
        }

        // 觸發 UnityEvent
        OnTakeDamage?.Invoke();

        // 檢查當前是否在挖掘模式，用於決定延遲時間
        bool digModeActive = TextureDigSystem.Instance != null;
        // The 0.25 s delay applies whenever a TextureDigSystem instance exists at all; otherwise
        // the object is destroyed within this call.
        float delay = digModeActive ? 0.25f : 0f;

        if (delay > 0)
        {
            StartCoroutine(DelayedDeathRoutine(delay));
        }
        else
        {
            Destroy(gameObject);
        }
    }

    private IEnumerator DelayedDeathRoutine(float delay)
    {
        yield return new WaitForSeconds(delay);

        // 對於玩家 (DigPlayer)，若所有死亡音效已播放完成，再銷毀物件
        if (this.CompareTag("Player"))
        {
            // A tagged player with a sound manager is destroyed by the manager's callback after
            // the last death sound; every other case falls through to immediate destruction.
            if (DeathSoundManager.Instance != null)
            {
                // 傳入銷毀函數，當最後一個音效播完後執行
                DeathSoundManager.Instance.WaitForAllSoundsThen(() => Destroy(gameObject));
                yield break; // 交給 Manager 處理，協程即可結束
            }
        }

        // 如果沒有 Manager 或不是玩家，則直接銷毀
        Destroy(gameObject);
    }
}
