using UnityEngine;
using UnityEngine.UI;

public class DropdownSample : MonoBehaviour
{
    public void OnButtonClick()
    {
        Text t;
        t = GetComponentInChildren<Text>();
        // The first child Text runs past its width instead of wrapping.
        t.horizontalOverflow = HorizontalWrapMode.Overflow;
    }
}
