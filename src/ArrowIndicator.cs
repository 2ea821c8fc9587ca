/*
 * Shows or hides an agent's selection arrow by toggling only its mesh renderer, leaving the object
 * and its scripts active.
 */
using UnityEngine;

public class ArrowIndicator : MonoBehaviour
{
    public MeshRenderer arrowMeshRenderer;

    public void EnableIndicator()
    {
        arrowMeshRenderer.enabled = true;
    }

    public void DisableIndicator()
    {
        arrowMeshRenderer.enabled = false;
    }
}
