/*
 * Turns this object's text blue when the pointer enters it. The color is not restored on exit, so
 * the text stays blue.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace TMPro.Examples
{

    public class TMP_TextSelector_A : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
    {
        public void OnPointerEnter(PointerEventData eventData)
        {
            // The UI text component is tried first, and the world-space TextMeshPro is used only
            // when it is absent.
            var tmProUGUIText = GetComponent<TextMeshProUGUI>();
            if (tmProUGUIText != null)
            {
                tmProUGUIText.color = Color.blue;
                // Returning here skips the TextMeshPro lookup.
                return;
            }

            var tmProText = GetComponent<TextMeshPro>();
            tmProText.color = Color.blue;
        }

        public void OnPointerExit(PointerEventData eventData)
        {
        }
    }
}
