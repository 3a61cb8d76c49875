/*
 * Moves a top-down player from raw axis input and turns it to face the mouse. Update reads input
 * and rotates the transform with exponential smoothing. FixedUpdate turns the stored input into a
 * Rigidbody2D velocity after checking the terrain under the player through the TextureDigSystem
 * singleton. Water halves speed, lava deals one damage per accumulated second, and void deals a
 * 999-point hit on every physics step spent on it. The water flag is passed to PlayerMusic each
 * step.
 */
using UnityEngine;

[RequireComponent(typeof(Rigidbody2D))]
public class PlayerController2D : MonoBehaviour
{
    public enum FacingAxis { Up, Right }

    [Header("移動設定")]
    [Tooltip("移動速度（世界單位/秒）")]
    public float moveSpeed = 5f;
    [Tooltip("是否限制最大速度（建議啟用）")]
    public bool clampMaxSpeed = true;
    [Tooltip("最大速度（僅在 clampMaxSpeed = true 時生效）")]
    public float maxSpeed = 6.5f;

    [Header("旋轉設定")]
    [Tooltip("朝向鼠標時的旋轉平滑（0=無平滑，值越大越平滑）")]
    [Range(0f, 30f)]
    public float rotationSmooth = 12f;
    [Tooltip("朝向使用的軸向（Top-Down 推薦用 Up）")]
    public FacingAxis facingAxis = FacingAxis.Up;

    private Rigidbody2D rb;
    private Camera cam;
    private Vector2 moveInput;
    private ActorHealth myHealth;
    private float lavaDamageTimer; // 熔岩持续掉血计时
    private PlayerMusic musicController;

    private void Awake()
    {
        rb = GetComponent<Rigidbody2D>();
        cam = Camera.main;
        myHealth = GetComponent<ActorHealth>(); // 获取血量组件
        musicController = GetComponent<PlayerMusic>();
        
    }

    private void Update()
    {
        // 1) 收集輸入
        float x = Input.GetAxisRaw("Horizontal");
        float y = Input.GetAxisRaw("Vertical");
        // Normalizing keeps diagonal speed equal to straight speed: input (1,1) becomes about
        // (0.707,0.707), so speed stays moveSpeed instead of about 1.41 times it.
        moveInput = new Vector2(x, y).normalized;

        // 2) 朝向鼠標
        if (cam != null)
        {
            Vector3 mouseScreen = Input.mousePosition;
            Vector3 mouseWorld = cam.ScreenToWorldPoint(mouseScreen);
            // Assigning the Vector3 difference to a Vector2 drops z, so the camera's depth does
            // not affect the direction.
            Vector2 toMouse = mouseWorld - transform.position;
            toMouse.Normalize();

            // Normalize leaves a near-zero vector at zero, so this skips rotation when the mouse
            // sits on the player and keeps the last facing.
            if (toMouse.sqrMagnitude > 0.0001f)
            {
                float angle = Mathf.Atan2(toMouse.y, toMouse.x) * Mathf.Rad2Deg;

                // 若你的角色正面是 “Up”（箭頭朝上指向前方）
                if (facingAxis == FacingAxis.Up)
                {
                    // Atan2 measures from the +x axis, so an up-facing sprite needs 90 subtracted;
                    // example: mouse straight above gives 90, which becomes 0, meaning no
                    // rotation.
                    angle -= 90f; // 讓 Up 對齊到前方向量
                }
                // 若 facingAxis == Right，則不需要偏移

                // 平滑旋轉
                // Frame-rate independent smoothing: with rotationSmooth 12 at 60 fps each frame
                // closes about 18% of the remaining angle; 0 means the factor is 0 and the player
                // never turns.
                float targetZ = Mathf.LerpAngle(transform.eulerAngles.z, angle, 1f - Mathf.Exp(-rotationSmooth * Time.deltaTime));
                transform.rotation = Quaternion.Euler(0f, 0f, targetZ);
            }
        }
    }

    private void FixedUpdate()
    {
        // 基础速度
        float currentSpeed = moveSpeed;
        float currentMaxSpeed = maxSpeed;
        bool inWater = false;

        // Terrain effects need both the dig system and a health component; without either, speed
        // stays at the base values and no damage is dealt.
        if (TextureDigSystem.Instance != null && myHealth != null)
        {
            // 获取当前位置地形
            var terrain = TextureDigSystem.Instance.GetTerrainAtPosition(transform.position);

            switch (terrain)
            {
                case TextureDigSystem.TerrainType.Water:
                    // 速度减半
                    currentSpeed *= 0.5f;
                    currentMaxSpeed *= 0.5f;
                    inWater = true;
                    break;

                case TextureDigSystem.TerrainType.Lava:
                    // 持续伤害
                    lavaDamageTimer += Time.fixedDeltaTime;
                    // Example: with a 0.02 s fixed step, 50 steps on lava reach 1.0 and deal 1
                    // damage, then the timer restarts from zero.
                    if (lavaDamageTimer >= 1.0f) // 每秒扣1滴血
                    {
                        myHealth.ReceiveDamage(1);
                        lavaDamageTimer = 0f;
                    }
                    break;
                case TextureDigSystem.TerrainType.Void:
                    // 掉落深渊：瞬间模拟死亡
                    // 传入一个大数值（如999）确保触发死亡逻辑
                    myHealth.ReceiveDamage(999); 
                    break;
                
                default:
                    // 离开熔岩，重置计时
                    lavaDamageTimer = 0f;
                    break;
            }
        }

        // 告知音乐系统是否处于水中
        if (musicController != null)
            musicController.SetWaterState(inWater);

        Vector2 targetVelocity = moveInput * currentSpeed;
        // Velocity is set directly each step, so there is no acceleration, the player stops as
        // soon as input is released, and any other velocity on the body is overwritten.
        rb.velocity = targetVelocity;

        // 最大速度保护
        if (clampMaxSpeed)
        {
            // moveInput is unit length or zero, so this clamp only takes effect when moveSpeed
            // exceeds maxSpeed, e.g. 8 clamped to 6.5, or 4 to 3.25 in water.
            if (rb.velocity.sqrMagnitude > currentMaxSpeed * currentMaxSpeed)
            {
                rb.velocity = rb.velocity.normalized * currentMaxSpeed;
            }
        }
    }

    // 方便在 Scene 檢視調試範圍
    private void OnDrawGizmosSelected()
    {
        Gizmos.color = Color.cyan;
        // Draws the chosen facing axis 1.2 units long so the sprite's front can be checked in the
        // Scene view.
        Vector3 facing = (facingAxis == FacingAxis.Up) ? transform.up : transform.right;
        Gizmos.DrawLine(transform.position, transform.position + facing * 1.2f);
        Gizmos.DrawWireSphere(transform.position, 0.05f);
    }
}
