/*
 * Marks a UI object with one Parameter value. ParameterInfo.OpenParameterInfoPanel receives this
 * component and uses the value to pick the help text to show.
 */
using UnityEngine;

public class ParameterType : MonoBehaviour
{
    /// <summary>
    /// A new member needs a matching case and string in ParameterInfo; without them, its panel
    /// shows the default missing-type message.
    /// </summary>
    public enum Parameter
    {
        infProbability,
        infDuration,
        infDistance,
        probIncrease,
        probIncreaseTime,
        infectedStart,
        populationSize,
        minInfected,
        timeScale,
        useQuarantine,
        useSocialDistancing,
        quarantineOverlooked,
        intensiveCareUnits,
        agentLifespan,
        agentsCanDie,
        useSevereCases,
        chartUpdateFrames,
        R0Update,
        useVaccination,
        probabilityVaccinated,
        useLockdown,
        vaccinationStrategy,
        probabilityAntiVaxxer,
        dosesAreLimited,
        vaccinationUnlimited,
        availableDosesAtStart,
        dosesAvailableFrom,
        increaseDoses,
        nrOfNurses,
        nrOfTeachers,
        nrOfCashiers,
        useAutomation,
        numberOfSimRuns
    }

    public Parameter parameter;
}
