/*
 * Fills an info panel with help text for one simulation parameter and shows it.
 * OpenParameterInfoPanel reads the enum value on a ParameterType component and writes the matching
 * fixed string below into contentText. Only after that does it activate the panel GameObject;
 * CloseInfoPanel just deactivates it again. The strings use TextMeshPro rich-text tags and \n
 * breaks, so each parameter name appears bold on its own line. Notes and warnings appear in
 * italics after the description.
 */
using TMPro;
using UnityEngine;

public class ParameterInfo : MonoBehaviour
{
    /// <summary>
    /// Root object of the panel, switched on by OpenParameterInfoPanel and off by CloseInfoPanel.
    /// Nothing else about it is changed here.
    /// </summary>
    public GameObject infoPanelGO;

    /// <summary>
    /// Receives one of the strings below. Rich text must be enabled on it for the &lt;b&gt; and
    /// &lt;i&gt; tags to render rather than show as literal text.
    /// </summary>
    public TextMeshProUGUI contentText;

    /// <summary>
    /// Each string has the same shape: a bolded name, a line break, then the explanation, and in
    /// some strings an italic note. The fields are per-instance but are never changed here, so
    /// every panel shows the same texts.
    /// </summary>
    string info_InfProbabiltiy = "<b>Infection Probability:</b>  \nThis is the base infection probability for the virus in percent. This value determines the chance of infection upon entering another agents infection distance.";
    string info_InfDuration = "<b>Infection Duration:</b>  \nThis defines how long an agent is infected.";
    /// <summary>
    /// The radius is described relative to the agent's body, with a body diameter of 0.5 given as
    /// the scale for choosing a value.
    /// </summary>
    string info_InfDistance = "<b>Infection Radius:</b>  \nThis value describes the radius of the infectious space around an infected agent. If another agent enters this space it has a chance to become infected.\n<i>Note: This value is relative to the agents body. The agent has a diameter of 0.5.</i>";
    /// <summary>
    /// Per this text, the increase is added to the base probability at each time delta while agents
    /// stay in range. With a base of 10 and an increase of 5, the chance would read 15 after one
    /// delta and 20 after two.
    /// </summary>
    string info_ProbIncrease = "<b>Probability Increase:</b>  \nThis value defines the increase of the infection probability. It is added to the base infection probability every delta time while an agent is within the infection space of another infected agent.";
    /// <summary>
    /// Works together with the increase above; this text gives the delta between infection attempts
    /// in hours.
    /// </summary>
    string info_ProbIncreaseTime = "<b>Time Delta infecting:</b>  \nThis value defines the time delta in hours until a new attempt for infection ist executed.";
    string info_InfectedStart = "<b>Percentage of agents infected at start:</b>  \nThis is the percentage of agents that are infected at simulation start relative to the total population number.";
    /// <summary>
    /// Carries a warning because the population size sets how many agents are created at start.
    /// </summary>
    string info_PopulationSize = "<b>Population size:</b>\nThis sets the total number of agents to be created when the simulation is started.\n<i>Warning: High numbers of agents can cause framerate drops.</i>";
    /// <summary>
    /// Offered as the fixed-count alternative to the start percentage described just above.
    /// </summary>
    string info_MinInfected = "<b>Min. number of infected agents:</b>\nThis defines the minimum number of agents that will get infected at start.\n<i>Note: Use this value instead of the percentage of infected agents to set a fixed value.</i>";
    /// <summary>
    /// Explains the time scale as the real-time length of one in-game hour, with a performance
    /// warning.
    /// </summary>
    string info_TimeScale = "<b>Time scale:</b>\nThis defines how long one ingame hour lasts in realtime.\n<i>Warning: A high timeScale value on low performant hardware can lead to framerate drops and loss of infections.</i>";
    string info_UseQuarantine = "<b>Use Quarantine:</b>  \nThis determines wether an agent is sent into quarantine after infection.";
    string info_QuarantineOverlooked = "<b>Quarantine Overlooked:</b>  \nThe probability of an agent not being sent to quarantine after infection.";
    string info_UseSocialDistancing = "<b>Use Social Distancing:</b>  \nIf enabled, agents try to separate from each other to avoid infections.";
    string info_IntensiveCareUnits = "<b>Intensive Care Units:</b>  \nThe maximum number of intensive care units available in the hospital.";
    /// <summary>
    /// Explains that lifespans are fixed at spawn and deaths happen at a random point up to the
    /// maximum.
    /// </summary>
    string info_AgentLifespan = "<b>Max. Agent Lifespan:</b>  \nThe maximum lifespan of an agent. The lifespan of an agent is determined at spawn. Agents die at a random timepoint between their birth time and maximum lifespan.";
    string info_AgentsCanDie = "<b>Agents can die:</b>  \nIf enabled, agents die after reaching the end of their lifespan.\n<i>Note: When an agent dies a new agent is spawned.</i>";
    string info_UseSevereCases = "<b>Use severe cases:</b>  \nIf enabled, agents have a chance of getting a severe case of infection.\n<i>Note: The default values are based on real demographic risk analyses for SARS-CoV-2.</i>";
    string info_ChartUpdateFrames = "<b>Chart Update Frames:</b>  \nThe number of frames until the infection monitoring linechart is updated. A slower update rate is more performant.";
    string info_R0Update = "<b>R Update:</b>  \n.";
    string info_UseVaccination = "<b>Use Vaccination:</b>  \nEnable this for vaccinations of agents.";
    string info_ProbabilityVaccinated = "<b>Probability Vaccinated:</b>  \nThe chance a newly spawned agent is vaccinated.";
    /// <summary>
    /// Describes three lockdown stages, each triggered when its own prevalence threshold is
    /// exceeded.
    /// </summary>
    string info_UseLockdown = "<b>Use Lockdown:</b>  \nEnable this for simulated lockdowns. There are three lockdown levels that cause certain buildings to be forcibly closed. The different lockdown-stages come into effect when the prevelence value set for each stage is exceeded.";
    string info_VaccinationStrategy = "<b>Vaccination Strategy:</b>  \nThe vaccination strategy defines which groups of the population are selected first for vaccinations.";
    string info_ProbabilityAntiVaxxer = "<b>Probability Anti-Vaxxer:</b>  \nThis determines the likelihood that an agent will be unwilling to be vaccinated.";
    string info_DosesAreLimited = "<b>Doses are limited:</b>  \nThis determines wether there are unlimited or limited vaccine doses.";
    string info_VaccinationUnlimited = "<b>Vaccination (unlimited):</b>  \nSpecify here how many agents are vaccinated at each elapsed time span.";
    string info_AvailableDosesAtStart = "<b>Available Doses at Start:</b>  \nSets the start amount of available vaccine doses.";
    string info_DosesAvailableFrom = "<b>Doses available from day/hour:</b>  \nDefines when the start doses are available for vaccination.";
    string info_IncreaseDoses = "<b>Increase Doses:</b>  \nThis sets the time frame for arrival of new vaccine doses.";
    string info_NrOfTeachers = "<b>Number of Teachers:</b>  \nDetermines the number of agents that are teachers.";
    string info_NrOfCashiers = "<b>Number of Cashiers:</b>  \nDetermines the number of agents that are cashiers.";
    /// <summary>
    /// The italic note ties limited vaccine doses to nurses being available in the hospital.
    /// </summary>
    string info_NrOfNurses = "<b>Number of Nurses:</b>  \nDetermines the number of agents that are nurses.\n<i>Note: When the setting 'limited vaccine doses' is enabled, vaccinations are only possible when there are nurses in the hospital available.</i> ";
    /// <summary>
    /// Explains that automation performs several runs and exports per-run and averaged data after
    /// the last one.
    /// </summary>
    string info_UseAutomation = "<b>Use Automation:</b>  \nTurn this on to perform multiple simulation runs automatically. After the last simulation run is finished, the data is exported individually, as well as an average data series.</i> ";
    string info_NumberOfSimRuns = "<b>Number of Simulation Runs:</b>  \nThe number of simulation runs to be performed automatically.</i> ";


    /// <summary>
    /// There is one case per Parameter member, all 33 of them. Some cases are listed in a different
    /// order than the enum (quarantineOverlooked before useQuarantine, nrOfNurses before
    /// nrOfTeachers). Because every case sets its own text and breaks, that order has no effect.
    /// </summary>
    public void OpenParameterInfoPanel(ParameterType parameterType)
    {
        // parameterType is read without a null check, so callers must pass a component; a null
        // argument throws before the panel opens.
        switch (parameterType.parameter)
        {
            // Virus spread settings: probability, duration, radius and the probability increase
            // with its time delta.
            case ParameterType.Parameter.infProbability:
                contentText.text = info_InfProbabiltiy;
                break;
            case ParameterType.Parameter.infDuration:
                contentText.text = info_InfDuration;
                break;
            case ParameterType.Parameter.infDistance:
                contentText.text = info_InfDistance;
                break;
            case ParameterType.Parameter.probIncrease:
                contentText.text = info_ProbIncrease;
                break;
            case ParameterType.Parameter.probIncreaseTime:
                contentText.text = info_ProbIncreaseTime;
                break;
            // Population setup: the share and minimum count infected at start, plus the total
            // number of agents.
            case ParameterType.Parameter.infectedStart:
                contentText.text = info_InfectedStart;
                break;
            case ParameterType.Parameter.populationSize:
                contentText.text = info_PopulationSize;
                break;
            case ParameterType.Parameter.minInfected:
                contentText.text = info_MinInfected;
                break;
            // Time scale has its own text, separate from the virus and population groups.
            case ParameterType.Parameter.timeScale:
                contentText.text = info_TimeScale;
                break;
            // Quarantine and social distancing settings.
            case ParameterType.Parameter.quarantineOverlooked:
                contentText.text = info_QuarantineOverlooked;
                break;
            case ParameterType.Parameter.useQuarantine:
                contentText.text = info_UseQuarantine;
                break;
            case ParameterType.Parameter.useSocialDistancing:
                contentText.text = info_UseSocialDistancing;
                break;
            // Hospital capacity, agent lifespan, death and severe-case settings.
            case ParameterType.Parameter.intensiveCareUnits:
                contentText.text = info_IntensiveCareUnits;
                break;
            case ParameterType.Parameter.agentLifespan:
                contentText.text = info_AgentLifespan;
                break;
            case ParameterType.Parameter.agentsCanDie:
                contentText.text = info_AgentsCanDie;
                break;
            case ParameterType.Parameter.useSevereCases:
                contentText.text = info_UseSevereCases;
                break;
            // Chart refresh rate and the reproduction-number update entry.
            case ParameterType.Parameter.chartUpdateFrames:
                contentText.text = info_ChartUpdateFrames;
                break;
            case ParameterType.Parameter.R0Update:
                contentText.text = info_R0Update;
                break;
            // Vaccination settings, from enabling vaccination through the strategy, anti-vaxxer
            // share and dose supply.
            case ParameterType.Parameter.useVaccination:
                contentText.text = info_UseVaccination;
                break;
            case ParameterType.Parameter.probabilityVaccinated:
                contentText.text = info_ProbabilityVaccinated;
                break;
            // The single lockdown switch.
            case ParameterType.Parameter.useLockdown:
                contentText.text = info_UseLockdown;
                break;
            case ParameterType.Parameter.vaccinationStrategy:
                contentText.text = info_VaccinationStrategy;
                break;
            case ParameterType.Parameter.probabilityAntiVaxxer:
                contentText.text = info_ProbabilityAntiVaxxer;
                break;
            case ParameterType.Parameter.dosesAreLimited:
                contentText.text = info_DosesAreLimited;
                break;
            case ParameterType.Parameter.vaccinationUnlimited:
                contentText.text = info_VaccinationUnlimited;
                break;
            case ParameterType.Parameter.availableDosesAtStart:
                contentText.text = info_AvailableDosesAtStart;
                break;
            case ParameterType.Parameter.dosesAvailableFrom:
                contentText.text = info_DosesAvailableFrom;
                break;
            case ParameterType.Parameter.increaseDoses:
                contentText.text = info_IncreaseDoses;
                break;
            // Role counts for nurses, teachers and cashiers.
            case ParameterType.Parameter.nrOfNurses:
                contentText.text = info_NrOfNurses;
                break;
            case ParameterType.Parameter.nrOfTeachers:
                contentText.text = info_NrOfTeachers;
                break;
            case ParameterType.Parameter.nrOfCashiers:
                contentText.text = info_NrOfCashiers;
                break;
            // Automation switch and the number of automated runs.
            case ParameterType.Parameter.useAutomation:
                contentText.text = info_UseAutomation;
                break;
            case ParameterType.Parameter.numberOfSimRuns:
                contentText.text = info_NumberOfSimRuns;
                break;
            // Reached only for a value outside the declared members, such as an integer cast to
            // Parameter. The panel still opens and shows this message.
            default:
                contentText.text = "ParemeterType missing!";
                break;
        }


        // The panel is activated after the switch has set the text, so it opens with the text for
        // this parameter rather than the previous one.
        infoPanelGO.SetActive(true);
    }


    public void CloseInfoPanel()
    {
        // Only hides the panel. contentText keeps its last string until the next
        // OpenParameterInfoPanel call replaces it.
        infoPanelGO.SetActive(false);
    }

}
