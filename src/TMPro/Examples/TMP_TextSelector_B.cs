/*
 * Implements the pointer enter, exit, click and up handlers for the EventSystem. Each handler body
 * is empty, so events reaching this component change nothing. It also holds a RectTransform prefab
 * reference.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace TMPro.Examples
{

    public class TMP_TextSelector_B : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerClickHandler, IPointerUpHandler
    {
        public RectTransform TextPopup_Prefab_01;

        public void OnPointerEnter(PointerEventData eventData)
        {
        }

        public void OnPointerExit(PointerEventData eventData)
        {
        }

        public void OnPointerClick(PointerEventData eventData)
        {
        }

        public void OnPointerUp(PointerEventData eventData)
        {
        }
    }
}
