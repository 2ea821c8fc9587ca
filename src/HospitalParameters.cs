/*
 * Singleton holding the number of intensive care units, five unless set otherwise in the
 * inspector.
 */
using UnityEngine;

public class HospitalParameters : Singleton<HospitalParameters>
{
    public int nrOfIntensiveCareUnits = 5;
}
