/*
 * Shows or hides the statistics panel from a UI Toggle. It swaps which of two icons is visible and
 * makes the visible one the toggle's graphic, so the button always matches the panel state.
 */
using UnityEngine;
using UnityEngine.UI;

public class MonitoringPanelToggle : MonoBehaviour
{
    /// <summary>
    /// This class is used for showing or hiding the monitoring panel at the bottom of the screen.
    /// </summary>

    public Image defaultIcon;
    public Image toggledIcon;

    public StatisticsPanel statisticsPanel;

    private Toggle toggle;

    
    void Start()
    {
        // The Toggle must sit on the same GameObject, because GetComponent only searches this one.
        toggle = GetComponent<Toggle>();
        toggle.onValueChanged.AddListener((bool isOn) => { ToggleValueChanged(); });
        // Run once directly so the icons and the panel match the toggle's starting isOn value
        // before the first click.
        ToggleValueChanged();
    }


    void ToggleValueChanged()
    {
        if (toggle.isOn)
        {
            defaultIcon.gameObject.SetActive(true);
            toggledIcon.gameObject.SetActive(false);
            toggle.graphic = defaultIcon;
            statisticsPanel.ShowStatisticsPanel();
        }
        else
        {
            toggledIcon.gameObject.SetActive(true);
            defaultIcon.gameObject.SetActive(false);
            toggle.graphic = toggledIcon;
            statisticsPanel.HideStatisticsPanel();
        }
    }


}
