/*
 * Binds a text input to the severe-case risk probability of one of twelve age groups. Awake fills
 * the field and its placeholder with the default, caches the AgeGroups singleton and subscribes to
 * the reset and base-parameters events. On reset the default text returns. When base parameters
 * are set, the text is parsed as a float and passed with the group index to AgeGroups. The
 * optional second field takes part in defaulting and reset only.
 */
using TMPro;
using UnityEngine;


[RequireComponent(typeof(TMP_InputField))]
public class SettingsInputFiled_AgeGroup : MonoBehaviour
{
    /// <summary>
    /// Enum value one maps to index 0 and twelve to index 11; the switch below hardcodes this
    /// offset of one.
    /// </summary>
    public enum Parameter
    {
        one,
        two,
        three,
        four,
        five,
        six,
        seven,
        eight,
        nine,
        ten,
        eleven,
        twelve
    };

    public float defaultValue;
    public float defaultValueSecond;
    public Parameter parameter;

    private TMP_InputField inputField;
    /// <summary>
    /// Cached once in Awake; Singleton.Instance creates the AgeGroups object if none exists yet.
    /// </summary>
    private AgeGroups ageGroups;
    
    public TMP_InputField inputFieldSecond;

    void Awake()
    {
        ResetParametersButton.OnResetAllParameters += ResetParametersButton_OnResetAllParameters;
        BaseSettingsPanel.OnBaseParametersSet += BaseSettingsPanel_OnBaseParametersSet;

        inputField = gameObject.GetComponent<TMP_InputField>();
        ageGroups = Singleton<AgeGroups>.Instance();

        inputField.text = defaultValue.ToString();
        inputField.placeholder.gameObject.GetComponent<TextMeshProUGUI>().text = defaultValue.ToString();

        if (inputFieldSecond)
        {
            inputFieldSecond.text = defaultValueSecond.ToString();
            inputFieldSecond.placeholder.gameObject.GetComponent<TextMeshProUGUI>().text = defaultValueSecond.ToString();
        }
    }

    private void ResetParametersButton_OnResetAllParameters()
    {
        ResetValue();
    }

    private void BaseSettingsPanel_OnBaseParametersSet()
    {
        // float.Parse throws on empty or non-numeric text. RestoreDefaultValueIfEmpty covers only
        // the empty case.
        switch (parameter)
        {
            case Parameter.one:
                ageGroups.SetAgeGroupSevereCaseRiskProbability(0, float.Parse(inputField.text));
                break;
            case Parameter.two:
                ageGroups.SetAgeGroupSevereCaseRiskProbability(1, float.Parse(inputField.text));
                break;
            case Parameter.three:
                ageGroups.SetAgeGroupSevereCaseRiskProbability(2, float.Parse(inputField.text));
                break;
            case Parameter.four:
                ageGroups.SetAgeGroupSevereCaseRiskProbability(3, float.Parse(inputField.text));
                break;
            case Parameter.five:
                ageGroups.SetAgeGroupSevereCaseRiskProbability(4, float.Parse(inputField.text));
                break;
            case Parameter.six:
                ageGroups.SetAgeGroupSevereCaseRiskProbability(5, float.Parse(inputField.text));
                break;
            case Parameter.seven:
                ageGroups.SetAgeGroupSevereCaseRiskProbability(6, float.Parse(inputField.text));
                break;
            case Parameter.eight:
                ageGroups.SetAgeGroupSevereCaseRiskProbability(7, float.Parse(inputField.text));
                break;
            case Parameter.nine:
                ageGroups.SetAgeGroupSevereCaseRiskProbability(8, float.Parse(inputField.text));
                break;
            case Parameter.ten:
                ageGroups.SetAgeGroupSevereCaseRiskProbability(9, float.Parse(inputField.text));
                break;
            case Parameter.eleven:
                ageGroups.SetAgeGroupSevereCaseRiskProbability(10, float.Parse(inputField.text));
                break;
            case Parameter.twelve:
                ageGroups.SetAgeGroupSevereCaseRiskProbability(11, float.Parse(inputField.text));
                break;
        }
    }

    public void ResetValue()
    {
        inputField.text = defaultValue.ToString();
        if (inputFieldSecond)
        {
            inputFieldSecond.text = defaultValueSecond.ToString();
        }
    }

    /// <summary>
    /// Empty text is replaced by the default; any other text is kept unchanged.
    /// </summary>
    public void RestoreDefaultValueIfEmpty()
    {
        if (inputField.text == "")
        {
            inputField.text = defaultValue.ToString();
        }

        if (inputFieldSecond && inputFieldSecond.text == "")
        {
            inputFieldSecond.text = defaultValueSecond.ToString();
        }
    }

    /// <summary>
    /// Unsubscribing from the static events keeps them from invoking handlers on this destroyed
    /// component.
    /// </summary>
    private void OnDestroy()
    {
        ResetParametersButton.OnResetAllParameters -= ResetParametersButton_OnResetAllParameters;
        BaseSettingsPanel.OnBaseParametersSet -= BaseSettingsPanel_OnBaseParametersSet;
    }
}
