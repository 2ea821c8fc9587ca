using UnityEngine;

/// <summary>
/// Script to turn off objects that are no longer needed in order to free up some ressources
/// </summary>
public class Testing : MonoBehaviour
{
    private void Awake() {
        // Deactivates its own GameObject as soon as it is loaded.
        gameObject.SetActive(false);
    }
}
