/*
 * Broadcasts a static reset event that subscribed settings controls answer by restoring their
 * defaults.
 */
using UnityEngine;

public class ResetParametersButton : MonoBehaviour
{
    public static event System.Action OnResetAllParameters;

    public void ResetAllParameters()
    {
        OnResetAllParameters?.Invoke();
    }
}
