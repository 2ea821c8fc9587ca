/*
 * Connects a UI toggle to one on/off simulation option and shows its state as Yes or No. Start
 * sets the toggle to its default, refreshes the label and subscribes to the reset event.
 * ToggleAction, EnabledAction and DisabledAction write the chosen value into the matching
 * singleton or static field and then refresh the label. Resetting changes only isOn.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class SettingsToggle : MonoBehaviour
{
    public enum Parameter
    {
        useQuarantine,
        useSocialDistancing,
        agentsCanDie,
        useVaccination,
        useSevereCases,
        dosesAreLimited,
        useLockdowns,
        useAutomation
    };

    public bool defaultValue;
    public Parameter parameter;
    public TextMeshProUGUI value;
    private Toggle toggle;

    void Awake()
    {
        // Cached in Awake, before Start and the handlers read it.
        toggle = gameObject.GetComponent<Toggle>();
    }

    void Start()
    {
        toggle.isOn = defaultValue;
        UpdateTextComponent();
        // Unlike the other settings controls, this one subscribes in Start and does not listen for
        // the base-parameters event; its values are written only through the action methods.
        ResetParametersButton.OnResetAllParameters += ResetParametersButton_OnResetAllParameters;
    }

    private void ResetParametersButton_OnResetAllParameters()
    {
        ResetToggle();
    }

    void ResetToggle()
    {
        // Only isOn changes here; the parameter target and the label are updated by the action
        // methods.
        toggle.isOn = defaultValue;
    }

    /// <summary>
    /// Routes to EnabledAction or DisabledAction according to the toggle's current isOn.
    /// </summary>
    public void ToggleAction()
    {
        if (toggle.isOn)
        {
            EnabledAction();
        }
        else
        {
            DisabledAction();
        }
    }

    public void EnabledAction()
    {
        SetParameter(true);
        UpdateTextComponent();
    }

    public void DisabledAction()
    {
        SetParameter(false);
        UpdateTextComponent();
    }

    void SetParameter(bool value)
    {
        switch (parameter)
        {
            case Parameter.useQuarantine:
                Singleton<QuarantineParameters>.Instance().useQuarantine = value;
                break;

            case Parameter.useSocialDistancing:
                // Social distancing goes through methods that also raise
                // SocialDistancingParameters' change event, which agents use to resize their
                // NavMeshAgent radius.
                if(value)
                    Singleton<SocialDistancingParameters>.Instance().EnableSocialDistancing();
                else
                    Singleton<SocialDistancingParameters>.Instance().DisableSocialDistancing();
                break;

            case Parameter.agentsCanDie:
                Singleton<AgentParameters>.Instance().agentsCanDie = value;
                break;

            case Parameter.useVaccination:
                Singleton<VaccineParameters>.Instance().useVaccine = value;
                break;

            case Parameter.dosesAreLimited:
                Singleton<VaccineParameters>.Instance().dosesAreLimited = value;
                break;

            case Parameter.useSevereCases:
                Singleton<VirusParameters>.Instance().useSevereCases = value;
                break;
                
            case Parameter.useLockdowns:
                Singleton<Lockdowns>.Instance().useLockdowns = value;
                break;
                
            case Parameter.useAutomation:
                // A static field, so the value is stored without any AutomatedSimulations
                // instance.
                AutomatedSimulations.useAutomatedSimulations = value;
                break;
        }
    }

    void UpdateTextComponent()
    {
        if (toggle.isOn)
        {
            value.text = "Yes";
        }
        else
        {
            value.text = "No";
        }
    }

    private void OnDestroy()
    {
        ResetParametersButton.OnResetAllParameters -= ResetParametersButton_OnResetAllParameters;
    }
}
