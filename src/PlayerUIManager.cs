/*
 * Each LateUpdate, copies the player's current and maximum health into a slider and a text label,
 * then moves this object to a followed transform plus an offset. If either the health component or
 * the followed transform is gone, it destroys itself instead.
 */
using UnityEngine;
using UnityEngine.UI;

public class PlayerUIManager : MonoBehaviour
{
    [Header("UI References")]
    public Slider healthSlider;
    public Text healthText;

    [Header("Follow Settings")]
    public Transform transformToFollow;
    public Vector3 offset = new Vector3(0, 3f, 0f);

    [Header("Player Reference")]
    public ActorHealth playerHealth;

    void LateUpdate()
    {
        // 防呆：如果 ActorHealth 或 目標被場景裡刪除了（例如玩家死亡直接 Destroy），就把自己也刪掉
        if (playerHealth == null || transformToFollow == null)
        {
            // Unity's null check is also true for destroyed objects, so removing the player's
            // object removes this UI too.
            Destroy(gameObject);
            return;
        }

        // 1. 呼叫 Handler 直接更新血條：因為你已經把 _hp 改成 public 了，直接讀取變數會更快
        UpdateHealthUI(playerHealth._hp, playerHealth.maxHP);

        // 2. 位置更新
        transform.position = transformToFollow.position + offset;
    }

    private void UpdateHealthUI(int current, int max)
    {
        if (healthSlider != null)
        {
            // maxValue is set before value, so a raised maximum does not clamp the new value to
            // the old limit. For 45 of 100, the text reads "45 / 100".
            healthSlider.maxValue = max;
            healthSlider.value = current;
        }
        if (healthText != null)
        {
            healthText.text = $"{current} / {max}";
        }
    }
}
