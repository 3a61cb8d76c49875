/*
 * Fires bullets toward the mouse while PlayerActionState allows shooting. Semi-auto fires once per
 * left click. Auto fires at once on press, then accumulates held time and emits one shot per
 * fireInterval, which is fireCooldown if positive or else one over shotsPerSecond. Each shot
 * spawns a Bullet2D just ahead of the fire point, launches it along the aim direction and plays a
 * shoot sound.
 */
using UnityEngine;

public class PlayerShooting2D : MonoBehaviour
{
    public enum FireMode { SemiAuto, Auto }

    [Header("射擊參數")]
    [Min(1f)] public float shotsPerSecond = 8f;
    public float bulletSpeed = 14f;
    public float spawnOffset = 0.2f;

    [Header("Prefab 與位置")]
    public Bullet2D bulletPrefab;
    public Transform firePoint;

    [Header("模式與輸入")]
    public FireMode fireMode = FireMode.Auto;
    [Min(0f)] public float fireCooldown = 0f;

    [Header("玩家渲染/碰撞")]
    public SpriteRenderer playerSR;
    public Collider2D[] playerColliders;

    private PlayerMusic musicController;
    private Camera cam;
    private float fireInterval;
    private float acc;
    private bool wantFire;

    void Awake()
    {
        cam = Camera.main;
        if (!playerSR) playerSR = GetComponentInChildren<SpriteRenderer>();
        if (playerColliders == null || playerColliders.Length == 0)
            playerColliders = GetComponentsInChildren<Collider2D>();

        musicController = GetComponent<PlayerMusic>();
        if (musicController == null)
            musicController = GetComponentInParent<PlayerMusic>();

        RecalcInterval();
    }

    void OnValidate()
    {
        RecalcInterval();
    }

    void RecalcInterval()
    {
        // Example: fireCooldown 0 with shotsPerSecond 8 gives 0.125 s, while fireCooldown 0.3
        // overrides the rate; the Max caps the interval at 1 s and never divides by zero.
        fireInterval = fireCooldown > 0f ? fireCooldown : (1f / Mathf.Max(1f, shotsPerSecond));
    }

    void Update()
    {
        // 如果技能模式開啟，這裡就不讓射擊
        if (PlayerActionState.Instance != null && !PlayerActionState.Instance.CanShoot)
            return; // 不開火、不記累積

        if (fireMode == FireMode.SemiAuto)
        {
            wantFire = Input.GetMouseButtonDown(0);
            if (wantFire) FireOnceTowardMouse();
        }
        else
        {
            if (Input.GetMouseButtonDown(0))
            {
                FireOnceTowardMouse();
                // Reset after the click shot so the first repeat comes a full interval later
                // instead of doubling up.
                acc = 0f;
            }
            if (Input.GetMouseButton(0)) acc += Time.deltaTime;
            else acc = 0f;

            // A loop rather than an if keeps the rate at low frame rates: a 0.3 s frame at a 0.125
            // s interval fires two shots and carries 0.05 s over.
            while (acc >= fireInterval)
            {
                FireOnceTowardMouse();
                acc -= fireInterval;
            }
        }
    }

    void FireOnceTowardMouse()
    {
        if (cam == null || bulletPrefab == null) return;

        Vector3 origin = firePoint ? firePoint.position : transform.position;

        Vector3 mouseScreen = Input.mousePosition;
        Vector2 dir = cam.ScreenToWorldPoint(new Vector3(
            mouseScreen.x, mouseScreen.y, 0f)) - origin;
        // When the mouse is on the origin, the transform's up vector is used so the bullet still
        // gets a direction.
        if (dir.sqrMagnitude < 0.0001f) dir = transform.up;
        else dir.Normalize();

        Vector3 spawnPos = origin + (Vector3)(dir * spawnOffset);
        var b = Instantiate(bulletPrefab, spawnPos, Quaternion.identity);
        b.Launch(dir, bulletSpeed, this);
        if (musicController != null)
            {
                musicController.PlayShoot();
            }
    }
}
