/*
 * Singleton holding whether agents may die and their lifespan, split into days and hours.
 */
using UnityEngine;

public class AgentParameters : Singleton<AgentParameters>
{
    public bool agentsCanDie;
    [Range(0, 85)] public int lifespanDays;
    [Range(0, 23)] public int lifespanHours;
}
