/*
 * Shows both dropdowns' selected indices in the label when OnButtonClick runs; a value of -1 on
 * the placeholder dropdown means nothing is chosen, so an error text appears instead.
 */
using TMPro;
using UnityEngine;

public class DropdownSample : MonoBehaviour
{
    [SerializeField] private TMPro.TextMeshProUGUI text;
    [SerializeField] private TMPro.TMP_Dropdown dropdownWithoutPlaceholder;
    [SerializeField] private TMPro.TMP_Dropdown dropdownWithPlaceholder;


    public void OnButtonClick()
    {
        text.text = dropdownWithPlaceholder.value > -1 ? 
            "Selected values:\n" + dropdownWithoutPlaceholder.value + " - " + dropdownWithPlaceholder.value : 
            "Error: Please make a selection";
    }
}
