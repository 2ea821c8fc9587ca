/*
 * Shows one group of UI objects when the toggle is on and a second, inverted group when it is off.
 * It refreshes on each toggle change and on enable; disabling the component hides both groups.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class ExpandableContentToggle : MonoBehaviour
{
    public Toggle toggle;
    public List<GameObject> contentGameObjects;
    public List<GameObject> invertedContentGameObjects;

    // Start is called before the first frame update
    void Start()
    {
        // The new toggle value is ignored, because UpdateContent reads toggle.isOn itself.
        toggle.onValueChanged.AddListener((a) =>
        {
            UpdateContent();
        });
    }

    void OnEnable()
    {
        UpdateContent();
    }

    void OnDisable()
    {
        DisableAllExpandableContent();
    }

    private void UpdateContent()
    {
        if (toggle.isOn)
        {
            foreach (GameObject g in contentGameObjects)
                g.SetActive(true);
            foreach (GameObject g in invertedContentGameObjects)
                g.SetActive(false);
        }
        else
        {
            foreach (GameObject g in contentGameObjects)
                g.SetActive(false);
            foreach (GameObject g in invertedContentGameObjects)
                g.SetActive(true);
        }
    }

        private void DisableAllExpandableContent()
    {
        foreach (GameObject g in contentGameObjects)
            g.SetActive(false);

        foreach (GameObject g in invertedContentGameObjects)
            g.SetActive(false);
    }
}
