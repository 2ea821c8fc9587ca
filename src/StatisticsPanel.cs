using UnityEngine;

/*
 * Class to show and hide the statistics panel under the city canvas for the user.
 */
public class StatisticsPanel : MonoBehaviour
{
    public Camera cameraCity;
    public Camera cameraStatistics;

    /// <summary>
    /// The city camera takes the left 70% of the screen, leaving the right 30% to the statistics
    /// camera.
    /// </summary>
    public void ShowStatisticsPanel()
    {
        cameraStatistics.enabled = true;
        cameraCity.rect = new Rect(0, 0, 0.7f, 1);
    }

    public void HideStatisticsPanel()
    {
        cameraStatistics.enabled = false;
        cameraCity.rect = new Rect(0, 0, 1, 1);
    }
}
