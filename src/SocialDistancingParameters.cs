using System;
using UnityEngine;

/*
 * Class defines all parameters for agents regarding social distancing in corona pandemic simulation
 */
public class SocialDistancingParameters : Singleton<SocialDistancingParameters>
{
    /// <summary>
    /// Static so that agents can read it without creating the singleton.
    /// </summary>
    public static bool useSocialDistancing = false;

    public static event Action<bool> OnSocialDistancingValueChanged;

    /// <summary>
    /// The event fires so that already enabled agents update their radius at once.
    /// </summary>
    public void EnableSocialDistancing()
    {
        useSocialDistancing = true;
        OnSocialDistancingValueChanged?.Invoke(useSocialDistancing);
    }

    public void DisableSocialDistancing()
    {
        useSocialDistancing = false;
        OnSocialDistancingValueChanged?.Invoke(useSocialDistancing);
    }
}
