/*
 * Moves an agent inside the house it currently occupies using steering forces, driven by the
 * SimulationUpdateLoop events it subscribes to in OnEnable and leaves in OnDisable. Each fixed
 * step builds an acceleration from a random wander vector, blended with a push away from nearby
 * agents when social distancing is on. It then clamps that acceleration, integrates velocity and
 * position, and turns the wander vector back inward near the walls. The late step then clamps the
 * position into the house renderer's bounds, shrunk by the body radius. Both handlers rely on the
 * Agent, config and radius cached in Start.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Boid : MonoBehaviour {

    public Vector3 position;
    public Vector3 velocity;
    public Vector3 acceleration;
    private SteeringConfig conf;

    private Vector3 wanderTarget;

    private Agent agent;

    private float agentBodyRadius;

    private void Start() {
        agent = GetComponent<Agent>();
        // Half the diagonal of the renderer's world bounding box serves as the body radius; for
        // extents of (0.5, 0.5, 0.5) it is about 0.87.
        agentBodyRadius = GetComponent<Renderer>().bounds.extents.magnitude;
        conf = FindObjectOfType<SteeringConfig>();
        position = transform.position;
        // The int overload of Random.Range excludes its maximum, so each horizontal component
        // starts as a whole number from -3 to 2.
        velocity = new Vector3(UnityEngine.Random.Range(-3, 3), 0, UnityEngine.Random.Range(-3, 3));
        
    }

    private void OnEnable() {
        SimulationUpdateLoop.SimulationFixedUpdateCalled += SimulationUpdateLoop_SimulationFixedUpdateCalled;
        SimulationUpdateLoop.SimulationLateUpdateCalled += SimulationUpdateLoop_SimulationLateUpdateCalled;
    }

    //Manually updating velocitiy, position and updating transform.position
    //Using FixedUpdate so velocity and acceleration calculations stay consistent across all framerates
    private void SimulationUpdateLoop_SimulationFixedUpdateCalled() {

        // Steering runs only while the agent is inside a house; outside, velocity and position are
        // left untouched.
        if (!agent.isInsideHouse) { return; }

        if (!SocialDistancingParameters.useSocialDistancing) {
            acceleration = Wander();
        } else {
            acceleration = Combine();
        }

        // Acceleration is capped first, then velocity is updated and capped, and position uses the
        // new velocity; with maxAcceleration 2 an acceleration of length 5 is scaled to length 2.
        acceleration = Vector3.ClampMagnitude(acceleration, conf.maxAcceleration);

        velocity += acceleration * Time.fixedDeltaTime;
        velocity = Vector3.ClampMagnitude(velocity, conf.maxVelocity);

        position += velocity * Time.fixedDeltaTime;
        // Only wanderTarget components that point into a nearby wall are flipped here; the hard
        // containment is the clamp in the late handler.
        InvertDirectionBounds(position, ref velocity, agent.active_HouseState.meshRenderer);

        // Vertical motion is discarded each step by resetting the height to the body radius.
        position.y = agentBodyRadius;

        transform.position = position;
    }

    private void SimulationUpdateLoop_SimulationLateUpdateCalled() {

        if (!agent || !agent.isInsideHouse) { return; }

        // Bounds are shrunk by the body radius on every axis; with bounds x from 0 to 10 and
        // radius 0.5, x is kept between 0.5 and 9.5.
        position.x = Mathf.Clamp(position.x, agent.active_HouseState.meshRenderer.bounds.min.x + agentBodyRadius, agent.active_HouseState.meshRenderer.bounds.max.x - agentBodyRadius);
        position.y = Mathf.Clamp(position.y, agent.active_HouseState.meshRenderer.bounds.min.y + agentBodyRadius, agent.active_HouseState.meshRenderer.bounds.max.y - agentBodyRadius);
        position.z = Mathf.Clamp(position.z, agent.active_HouseState.meshRenderer.bounds.min.z + agentBodyRadius, agent.active_HouseState.meshRenderer.bounds.max.z - agentBodyRadius);

        transform.position = position;
    }

    private Vector3 Combine() {

        // The sum is not normalised: wander has length wanderRadius and separation length 1 or 0,
        // each scaled by its priority, and the caller clamps the result to maxAcceleration.
        return  conf.wanderPriority     * Wander() + 
                conf.separationPriority * Separation();
    }

    #region Behaviors
    protected Vector3 Wander() {
        // Jitter scales with the fixed step: wanderJitter 10 and fixedDeltaTime 0.02 give 0.2, so
        // each horizontal component shifts by less than 0.2 before rescaling.
        float jitter = conf.wanderJitter * Time.fixedDeltaTime;
        wanderTarget += new Vector3(RandomBinomial() * jitter, 0, RandomBinomial() * jitter);
        // Renormalising keeps the returned vector at length wanderRadius, so wander only changes
        // direction, drifting a little each step.
        wanderTarget = wanderTarget.normalized;
        wanderTarget *= conf.wanderRadius;

        return wanderTarget;
    }

    private Vector3 GetNewWanderTarget() {
        float x = UnityEngine.Random.Range(agent.active_HouseState.meshRenderer.bounds.min.x, agent.active_HouseState.meshRenderer.bounds.max.x);
        float z = UnityEngine.Random.Range(agent.active_HouseState.meshRenderer.bounds.min.z, agent.active_HouseState.meshRenderer.bounds.max.z);
        return new Vector3(x, agentBodyRadius, z);
    }

    protected Vector3 Separation() {
        Vector3 force = Vector3.zero;

        List<Boid> neighbours = GetNeighbours(this, conf.separationRadius);
        if(neighbours.Count == 0) { return force; }

        foreach(Boid neighbour in neighbours) {
            // Each neighbour adds a unit vector pointing away from it, divided by the distance, so
            // closer agents push harder: weight 2 at distance 0.5, 0.5 at distance 2. Coincident
            // agents are skipped to avoid dividing by zero.
            Vector3 distance = position - neighbour.position;
            if(distance.magnitude > 0) { 
                force += distance.normalized / distance.magnitude;
            }
        }

        // Only the direction of the total push is kept, so its strength comes from
        // separationPriority alone.
        return force.normalized;
    }
    #endregion

    #region Helpers
    private void WrapAround(ref Vector3 vector, float min, float max) {
        vector.x = WrapAroundFloat(vector.x, min, max);
        vector.z = WrapAroundFloat(vector.z, min, max);
    }

    //Wrap around logic
    private float WrapAroundFloat(float value, float min, float max) {
        if(value > max) {
            value = min;
        } else if(value < min){
            value = max;
        }
        return value;
    }

    private void InvertDirection(Vector3 vectorPos, ref Vector3 vectorVel, float min, float max) {
        vectorVel.x = InvertDirectionFloat(vectorPos.x, vectorVel.x, min, max);
        vectorVel.z = InvertDirectionFloat(vectorPos.z, vectorVel.z, min, max);
    }

    //Inverts the velocity if the position is outside the borders
    private float InvertDirectionFloat(float positionValue, float velocityValue, float min, float max) {
        if (positionValue > max || positionValue < min) {
            velocityValue *= -1;
        }

        return velocityValue;
    }

    private void InvertDirectionBounds(Vector3 vectorPos, ref Vector3 vectorVel, MeshRenderer meshRenderer) {

        // A component is flipped only while it still points outward, so lingering at a wall for
        // several steps does not flip it back and forth.
        if (vectorPos.z >= agent.active_HouseState.meshRenderer.bounds.max.z - agentBodyRadius) {
            if(wanderTarget.z > 0) { 
                wanderTarget.z *= -1;
            }
        }

        if (vectorPos.z <= agent.active_HouseState.meshRenderer.bounds.min.z + agentBodyRadius) {
            if (wanderTarget.z < 0) {
                wanderTarget.z *= -1;
            }
        }

        if (vectorPos.x >= agent.active_HouseState.meshRenderer.bounds.max.x - agentBodyRadius) {
            if (wanderTarget.x > 0) {
                wanderTarget.x *= -1;
            }
        }
        
        if (vectorPos.x <= agent.active_HouseState.meshRenderer.bounds.min.x + agentBodyRadius) {
            if (wanderTarget.x < 0) {
                wanderTarget.x *= -1;
            }
        }
    }

    public List<Boid> GetNeighbours(Boid member, float radius) {
        List<Boid> neighbours = new List<Boid>();

        // Every spawned agent is checked by transform position, whatever house it is in; the
        // radius test is inclusive.
        foreach(Agent boidAgent in AgentSpawner.spawnedAgents) {
            if(boidAgent.boid == member) { continue; }
            if(Vector3.Distance(member.transform.position, boidAgent.transform.position) <= radius) {
                neighbours.Add(boidAgent.boid);
            }
        }

        return neighbours;
    }

    private bool IsWithinMeshRendererBounds(MeshRenderer meshRenderer, Vector3 point) {
        if (meshRenderer.bounds.Contains(point)) { return true; }

        return false;
    }

    private float RandomBinomial() {
        // The difference of two uniform draws lies between -1 and 1 and is most likely near 0.
        return UnityEngine.Random.Range(0f, 1f) - UnityEngine.Random.Range(0f, 1f);
    }
    #endregion

    private void OnDisable() {
        SimulationUpdateLoop.SimulationFixedUpdateCalled -= SimulationUpdateLoop_SimulationFixedUpdateCalled;
        SimulationUpdateLoop.SimulationLateUpdateCalled -= SimulationUpdateLoop_SimulationLateUpdateCalled;
    }
}
