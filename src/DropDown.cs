/*
 * Ties a TextMeshPro dropdown to the vaccination strategy. The selected index is sent to
 * VaccineParameters both when the user changes it and when base parameters are set. A reset puts
 * the dropdown back to defaultValue.
 */
using UnityEngine;
using TMPro;

[RequireComponent(typeof(TMP_Dropdown))]

public class DropDown : MonoBehaviour
{
    private TMP_Dropdown dropdown;
    public int defaultValue;

    void Awake()
    {
        dropdown = GetComponent<TMP_Dropdown>();

        // This runs before the listener is added, so the first assignment does not reach
        // VaccineParameters.
        SetDropDownValue(defaultValue);

        ResetParametersButton.OnResetAllParameters += ResetParametersButton_OnResetAllParameters;
        BaseSettingsPanel.OnBaseParametersSet += BaseSettingsPanel_OnBaseParametersSet;

        dropdown.onValueChanged.AddListener(delegate {
            DropDownValueChanged();
        });
    }

    private void ResetParametersButton_OnResetAllParameters()
    {
        // Assigning a different value fires onValueChanged, so a reset also updates the strategy
        // at once.
        SetDropDownValue(defaultValue);
    }

    private void BaseSettingsPanel_OnBaseParametersSet()
    {
        // The raw dropdown index is passed, so the order of the options must match what
        // SetVaccinationStrategy expects.
        Singleton<VaccineParameters>.Instance().SetVaccinationStrategy(dropdown.value);
    }

    public void SetDropDownValue(int value)
    {
        dropdown.value = value;
    }

    public void DropDownValueChanged()
    {
        BaseSettingsPanel_OnBaseParametersSet();
    }

    private void OnDestroy()
    {
        ResetParametersButton.OnResetAllParameters -= ResetParametersButton_OnResetAllParameters;
        BaseSettingsPanel.OnBaseParametersSet -= BaseSettingsPanel_OnBaseParametersSet;
    }
}
