/*
 * On each simulation update, picks a lockdown stage by comparing DataMonitoring.currentPrevalence
 * with three thresholds, and keeps a display string in step with the stage. With useLockdowns off,
 * the stage is forced to noLockdown on every update.
 */
using UnityEngine;

public class Lockdowns : Singleton<Lockdowns>
{
    public bool useLockdowns;

    public enum LockdownType
    {
        noLockdown,
        Stage1,
        Stage2,
        Stage3
    };

    public LockdownType activeLockdownType;
    /// <summary>
    /// Written both in GetActiveLockdownType and in SetLockdownString. The switch runs last during
    /// an update, so afterwards the string and the stage agree.
    /// </summary>
    public string activeLockdownTypeString;

    public float incidenceThresholdStage1;
    public float incidenceThresholdStage2;
    public float incidenceThresholdStage3;

    private void Start()
    {
        SimulationUpdateLoop.SimulationUpdateCalled += SimulationUpdateLoop_SimulationUpdateCalled;
    }

    private void SimulationUpdateLoop_SimulationUpdateCalled()
    {
        if (!useLockdowns)
        {
            activeLockdownType = LockdownType.noLockdown;
            SetLockdownString(activeLockdownType);
            return;
        }

        UpdateActiveLockdownType();
    }

    private void UpdateActiveLockdownType()
    {
        activeLockdownType = GetActiveLockdownType();

        SetLockdownString(activeLockdownType);
    }

    private void SetLockdownString(LockdownType activeLockdownType)
    {
        switch (activeLockdownType)
        {
            case LockdownType.noLockdown:
                activeLockdownTypeString = "No Lockdown";
                break;
            case LockdownType.Stage1:
                activeLockdownTypeString = "Stage 1";
                break;
            case LockdownType.Stage2:
                activeLockdownTypeString = "Stage 2";
                break;
            case LockdownType.Stage3:
                activeLockdownTypeString = "Stage 3";
                break;
        }
    }

    /// <summary>
    /// Tests the stages from lowest to highest, and each later match overwrites the last, so the
    /// highest stage whose threshold is at or below the value wins. With thresholds 10, 50 and 100,
    /// a value of 60 gives Stage2 and exactly 100 gives Stage3. The thresholds are not checked to
    /// rise.
    /// </summary>
    public LockdownType GetActiveLockdownType()
    {
        float relevantValue = DataMonitoring.currentPrevalence;
        // Below every threshold the result stays noLockdown, and this method leaves the string
        // untouched; SetLockdownString sets it afterwards during updates.
        LockdownType lockdownType = LockdownType.noLockdown;

        if (incidenceThresholdStage1 <= relevantValue)
        {
            lockdownType = LockdownType.Stage1;
            activeLockdownTypeString = "Stage 1";
        }

        if (incidenceThresholdStage2 <= relevantValue)
        {
            lockdownType = LockdownType.Stage2;
            activeLockdownTypeString = "Stage 2";
        }

        if (incidenceThresholdStage3 <= relevantValue)
        {
            lockdownType = LockdownType.Stage3;
            activeLockdownTypeString = "Stage 3";
        }

        return lockdownType;
    }
}
