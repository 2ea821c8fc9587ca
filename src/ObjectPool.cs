/*
 * Keeps inactive instances of one prefab in a queue. Start creates defaultPoolSize of them as
 * children of this object. Get hands one out and creates one extra instance when the queue is
 * empty. ReturnToPool deactivates an object and queues it again. Objects come out inactive, so the
 * caller must activate them.
 */
using System.Collections.Generic;
using UnityEngine;

public class ObjectPool : Singleton<ObjectPool>
{
    [SerializeField]
    private GameObject agentPrefab;
    public int defaultPoolSize = 200;

    private Queue<GameObject> agentsQueue = new Queue<GameObject>();


    
    private void Start()
    {
        AddAgentPrefabs(defaultPoolSize);
    }

    public GameObject Get()
    {
        //If no available objects exist, increase the pool size.
        if (agentsQueue.Count == 0)
        {
            AddAgentPrefabs(1);
        }
        return agentsQueue.Dequeue();
    }

    private void AddAgentPrefabs(int count)
    {
        for (int i = 0; i < count; i++)
        {
            var agentGO = Instantiate(agentPrefab, transform.position, transform.rotation, transform);   
            agentGO.SetActive(false);
            agentsQueue.Enqueue(agentGO); 
        }
    }

    public void ReturnToPool(GameObject agentGO)
    {
        agentGO.SetActive(false);
        agentsQueue.Enqueue(agentGO);
    }

}
