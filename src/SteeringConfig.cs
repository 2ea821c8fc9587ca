using UnityEngine;

//Storing Steering values that may change over the runtime
public class SteeringConfig : Singleton<SteeringConfig>
{
    /// <summary>
    /// Boids read these fields every fixed step, so runtime edits take effect at once.
    /// </summary>
    public float maxAcceleration;
    public float maxVelocity;
    public float wanderJitter;
    public float wanderPriority;
    public float wanderDistance;
    public float wanderRadius;
    public float separationRadius;
    public float separationPriority;
    public float maxFOV = 180.0f;
}
