/*
 * Places this UI element on the mouse pointer every frame and hides the system cursor, so the
 * image acts as the pointer. For a Screen Space Overlay canvas, or when no parent canvas is found,
 * it copies the mouse's screen position directly. For other canvas modes it converts through the
 * canvas camera first. SetDefault and SetSkill swap the displayed sprite, and a missing skill
 * sprite falls back to the default.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(RectTransform))]
public class CrosshairUI : MonoBehaviour
{
    [Header("准心图片")]
    public Image crosshairImage;

    public Sprite defaultCrosshair;
    public Sprite skill1Crosshair;
    public Sprite skill2Crosshair;
    public Sprite skill3Crosshair;

    private Canvas _canvas;
    private RectTransform _rect;

    void Awake()
    {
        _rect = GetComponent<RectTransform>();
        _canvas = GetComponentInParent<Canvas>();
        if (crosshairImage == null)
        {
            crosshairImage = GetComponent<Image>();
        }

        // The cursor is hidden again in OnEnable, so it stays hidden after the object is
        // re-enabled. CursorLockMode.None leaves the pointer free to move, which this element
        // needs in order to follow it.
        Cursor.visible = false;
        Cursor.lockState = CursorLockMode.None;
        SetDefault();
    }

    void OnEnable()
    {
        Cursor.visible = false;
        Cursor.lockState = CursorLockMode.None;
    }

    void Update()
    {
        Vector2 mousePos = Input.mousePosition;
        // On Overlay canvases, screen pixels and the element's world position coincide, so the
        // else branch can assign the mouse position as-is. Other modes need the canvas camera to
        // map the screen point into the canvas rectangle.
        if (_canvas != null && _canvas.renderMode != RenderMode.ScreenSpaceOverlay)
        {
            Vector2 localPoint;
            RectTransformUtility.ScreenPointToLocalPointInRectangle(
                _canvas.transform as RectTransform,
                mousePos,
                _canvas.worldCamera,
                out localPoint);
            // The point is local to the canvas rectangle's pivot. Using it as anchoredPosition
            // lines up only when the crosshair sits directly under the canvas with its anchors at
            // that pivot.
            _rect.anchoredPosition = localPoint;
        }
        else
        {
            _rect.position = mousePos;
        }
    }
    public void SetDefault()
    {
        if (crosshairImage != null)
        {
            crosshairImage.sprite = defaultCrosshair;
        }
    }
    public void SetSkill(int skillIndex)
    {
        if (crosshairImage == null)
        {
            return;
        }

        // Indices 1 to 3 choose a skill sprite. For example, SetSkill(2) with skill2Crosshair
        // unassigned shows defaultCrosshair, and any other index, such as 0 or 4, also shows the
        // default.
        switch (skillIndex)
        {
            case 1:
                crosshairImage.sprite = skill1Crosshair != null ? skill1Crosshair : defaultCrosshair;
                break;
            case 2:
                crosshairImage.sprite = skill2Crosshair != null ? skill2Crosshair : defaultCrosshair;
                break;
            case 3:
                crosshairImage.sprite = skill3Crosshair != null ? skill3Crosshair : defaultCrosshair;
                break;
            default:
                crosshairImage.sprite = defaultCrosshair;
                break;
        }
    }
}
