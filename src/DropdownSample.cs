/*
 * Writes the selected indices of two dropdowns to a text label when OnButtonClick runs, or writes
 * an error if the placeholder dropdown has no selection.
 */
using UnityEngine;
using TMPro;

public class DropdownSample : MonoBehaviour
{
    #region Unity Fields

    #pragma warning disable 0649
    [SerializeField] private TextMeshProUGUI text;

    [SerializeField] private TMP_Dropdown dropdownWithoutPlaceholder;
    [SerializeField] private TMP_Dropdown dropdownWithPlaceholder;

    #pragma warning restore 0649

    #endregion


    #region Methods

    public void OnButtonClick()
    {
        // A value of -1 on the placeholder dropdown is treated as no selection. Only that dropdown
        // is checked.
        text.text = dropdownWithPlaceholder.value > -1 
            ? "Selected values:\n" + dropdownWithoutPlaceholder.value + " - " + dropdownWithPlaceholder.value
            : "Error: Please make a selection"; 
    }

    #endregion
}
