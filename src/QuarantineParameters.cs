using UnityEngine;

public class QuarantineParameters : Singleton<QuarantineParameters>
{
    /// <summary>
    /// Parameter class for setting up quarantine rules.
    /// </summary>

    public bool useQuarantine = true;
    public float probabilityOverlooked = 5;     // probability that someone will not be sent to quarantine
    public float timeUntilQuarantined = 3;      // hours until an agent is sent into quarantine


    /// <summary>
    /// Random.Range(0, 100) excludes 100, so probabilityOverlooked is a percentage. A value of 5
    /// overlooks 5 of the 100 outcomes, 100 or more overlooks everyone, and 0 overlooks no one.
    /// </summary>
    public bool TrySendingToQuarantine()
    {
        // quarantine disabled
        if (!useQuarantine)
            return false;

        // agent is overlooked and not sent to quarantine
        if (Random.Range(0, 100) < probabilityOverlooked)
            return false;

        // else
        return true;
    }

}
