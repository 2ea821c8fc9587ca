/*
 * Shows a text panel about the agent the user picked. EnableAgentInfoPanel stores the agent, shows
 * the panel and fills the text once, so the text is a snapshot that is not refreshed while the
 * panel stays open. Starting a simulation hides the panel and turns off the selected agent's
 * arrow.
 */
using System.Text;
using TMPro;
using UnityEngine;

public class AgentInfoPanel : MonoBehaviour
{
    public GameObject agentInfoPanelGO;
    public TextMeshProUGUI text;

    /// <summary>
    /// Kept so DisableAgentInfoPanel can switch off this agent's arrow; it is not cleared when the
    /// panel hides.
    /// </summary>
    private Agent selectedAgent;

    void Start()
    {
        SimulationController.OnSimulationStarted += SimulationController_OnSimulationStarted;
    }

    private void SimulationController_OnSimulationStarted()
    {
        DisableAgentInfoPanel();
    }

    public void EnableAgentInfoPanel(Agent activeAgent)
    {
        selectedAgent = activeAgent;
        agentInfoPanelGO.SetActive(true);
        UpdateInfoPanelContent(selectedAgent);
    }

    public void DisableAgentInfoPanel()
    {
        // Unity's bool conversion on the Agent is false both when no agent was ever picked and
        // when the picked agent's object was destroyed, so the arrow call is skipped in both
        // cases.
        if (selectedAgent)
        {
            selectedAgent.arrowIndicator.DisableIndicator();
        }
        agentInfoPanelGO.SetActive(false);
    }

    private void UpdateInfoPanelContent(Agent activeAgent)
    {
        text.text = BuildContentString(activeAgent);
    }

    private string BuildContentString(Agent activeAgent)
    {
        // The lines are built in a fixed order: age range, risk followed by "%", the yes/no flag,
        // infection place, then profession. The risk number is printed as stored with "%"
        // appended, so a stored 12.5 shows as "12.5%".
        StringBuilder stringBuilder = new StringBuilder();

        //AGE:
        stringBuilder.Append(activeAgent.ageGroup.ageRangeName);
        stringBuilder.Append("\n");
        stringBuilder.Append(activeAgent.ageGroup.severeCaseRiskProbability.ToString());
        stringBuilder.Append("%");
        stringBuilder.Append("\n");

        //IMMUNITY:
        if (activeAgent.isAntiVaxxer)
        {
            // The line under the immunity heading reads "Yes" when isAntiVaxxer is true.
            stringBuilder.Append("Yes");
        }
        else
        {
            stringBuilder.Append("No");
        }
        stringBuilder.Append("\n");

        //INFECTION LOCATION:
        if (activeAgent.infection.infectionState == Infection.InfectionState.susceptible)
        {
            // A susceptible agent has no infection location to show, so a dash is printed.
            stringBuilder.Append("-");
        }
        else
        {
            stringBuilder.Append(GetAbbreviatedInfLocationString(activeAgent));
        }
        stringBuilder.Append("\n");

        //PROFESSION:
        stringBuilder.Append(activeAgent.profession.ToString());

        string content = stringBuilder.ToString();
        return content;
    }
    private string GetAbbreviatedInfLocationString(Agent activeAgent)
    {
        // The label comes from the exact runtime type of the location. GetType equality does not
        // match subclasses, so a type derived from, say, House_Home falls through to "-".
        House_Base infLocation = activeAgent.infection.infectionLocation;

        // A missing location, whether null or destroyed, is reported as an infection outside any
        // building.
        if (!infLocation)
        {
            return "Outside";
        }

        if (infLocation.GetType() == typeof(House_Home))
        {
            return "Home";
        }
        else if (infLocation.GetType() == typeof(House_Hospital))
        {
            return "Hospit.";
        }
        else if (infLocation.GetType() == typeof(House_Supermarket))
        {
            return "Superm.";
        }
        else if (infLocation.GetType() == typeof(House_Store))
        {
            return "Store";
        }
        else if (infLocation.GetType() == typeof(House_Club))
        {
            return "Club";
        }
        else if (infLocation.GetType() == typeof(House_Restaurant))
        {
            return "Restaur.";
        }
        else if (infLocation.GetType() == typeof(House_School))
        {
            return "School";
        }
        else
        {
            return "-";
        }
    }

    private void OnDestroy()
    {
        // Removing the handler from the static event stops it from calling into a destroyed panel.
        SimulationController.OnSimulationStarted -= SimulationController_OnSimulationStarted;
    }
}
