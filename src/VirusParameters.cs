/*
 * Holds the disease settings that Infection reads through the singleton.
 */
using UnityEngine;

/**
 * Script for the infectious disease itself.
 * The attributes of this script affect how the disease spreads from agent to agent.
 */
 public class VirusParameters : Singleton<VirusParameters>
{
    [Tooltip("Können schwere Krankheitsfälle entstehen oder nicht.")]
    public bool useSevereCases;

    [Tooltip("Infektionsradius")]
    public float infectionRadius = 1.0f;  

    [Tooltip("Wie lange die Infektion dauert")]
    public float infectionDurationHours = 500.0f;

    [Tooltip("Prozent-Anteil der infizierten Agenten zu Beginn der Pandemie")]
    public float percentageOfInfectedAgentsAtStart = 0.5f;

    [Tooltip("Minimum Anzahl an Infizierten zu Beginn: Garantiert Infektion bei niedrigen Prozen-Anteilen")]
    public int minNumberOfInfectedAgentsAtStart = 1;

    /// <summary>
    /// A percent: Infection compares a draw from 0 to 100 against it, so 0.5 gives a 0.5 percent
    /// chance per sampled contact.
    /// </summary>
    [Tooltip("Basis-Infektionswarscheinlichkeit in Prozent")]
    public float infectionProbability = 0.5f;

    /// <summary>
    /// Seconds of scaled time between contact samplings in Infection's contact loop.
    /// </summary>
    [Tooltip("Die Zeit bis sich die Infektionswarscheinlichkeit bei zu langem zusammensein vergrößert.")]
    public float timeDeltaInfecting = 0.5f;

    [Tooltip("Die Zeit bis die Reproduktionszahl aktualisiert wird.")]
    public float reproductionNumberTimeFrameHours = 24f; 

}
