/*
 * Shows a summary window when DataMonitoring reports the pandemic's end: duration, total
 * infections and peak simultaneous infections. Each of the three buttons hides the window, then
 * acts through another UI control: restart, base settings, or continue via the play/pause toggle.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class EndWindow : MonoBehaviour
{
    public GameObject endWindowGO;
    public Button restartButton;
    public ToggleButton playPauseToggleButton;
    public Button baseSettingsButton;
    public TextMeshProUGUI contenText;

    private void Awake()
    {
        DataMonitoring.OnPandemicEnded += DataMonitoring_OnPandemicEnded;
    }

    private void DataMonitoring_OnPandemicEnded()
    {
        EnableEndWindow();
    }

    public void EnableEndWindow()
    {
        endWindowGO.SetActive(true);
        UpdateEndWindowConten();
    }

    public void DisableEndWindow()
    {
        endWindowGO.SetActive(false);
    }

    private void UpdateEndWindowConten()
    {
        // The empty line puts the three values on the first, second and fourth lines of the text.
        contenText.text = DataMonitoring.end_TotalDurationOfPandemicString + "\n" + DataMonitoring.end_TotalNrOfInfections.ToString() + "\n\n" + DataMonitoring.end_MaxNrOfSimultaneoslyInfected.ToString();
    }

    /// <summary>
    /// AutomatedSimulations calls this as well as the button. Invoking the restart button's onClick
    /// runs that button's own handlers, so both paths restart the same way.
    /// </summary>
    public void RestartEndWindowButton()
    {
        DisableEndWindow();
        restartButton.onClick.Invoke();
    }

    public void SettingsEndWindowButton()
    {
        DisableEndWindow();
        baseSettingsButton.onClick.Invoke();
    }

    public void ContinueEndWindowButton()
    {
        DisableEndWindow();
        // Continuing goes through the toggle's PressButton, not a direct call, so the toggle takes
        // part in the change.
        playPauseToggleButton.PressButton();
    }

    private void OnDestroy()
    {
        DataMonitoring.OnPandemicEnded -= DataMonitoring_OnPandemicEnded;
    }
}
