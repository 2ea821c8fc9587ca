/*
 * Editor asset holding one building type's name, opening hours and days, the lockdown types that
 * close it, and its infection probability increase.
 */
using System.Collections.Generic;
using System;
using UnityEngine;

[CreateAssetMenu(fileName = "New HouseType", menuName = "HouseTypes")]
public class HouseTypeScriptableObject : ScriptableObject
{
    [Serializable]
    public struct HouseTypeStruct
    {
        public string houseName;

        public int openFromHour;
        public int openUntilHour;

        public List<DayOfWeek> openedDays;
        
        public List<Lockdowns.LockdownType> closedForLockdownTypes;

        public float infProbabilityIncrease;
    }
    public HouseTypeStruct houseType;
}
