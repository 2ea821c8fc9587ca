using UnityEngine;

/**
 * Script is used to enhance the visual experience and simulate a day-night-cycle by turning the sun off during the night
 * and on during the day.
 */
public class Sun : MonoBehaviour
{
    public bool rotateSun = true;
    public float sunRotationSpeed = 15;

    public Light light; // The Directional Light Source in the scene that simulates the sun.
    public IngameCalendar ingameCalendar; // The clock that simulates the elapsed time.

    public int sunRiseHour = 5; // The hour when the sun should rise and turn on.
    public int sunDownHour = 22; // The hour when the sun should set and turn off.
    private float startIntensity = 1; // The intensity level at which the light shines on day
    /// <summary>
    /// Never assigned, so it stays 0 and night fades to full darkness.
    /// </summary>
    private float endIntensity; // The intensity level at which the light shines after the pre-determined hour.

    private float lerpTime; // The time-interval during which the light should slowly dim down / brighten up.
    private float currentLerpTime; // Needed for calculating how "far along" the light currently is in either dimming down or brighten up.
    private float currentIntensity; // Needed for calculating how "far” along the light currently is in either dimming down or brighten up.
    private bool simulationStarted = false;

    // Whether it currently is daytime (false) or nighttime (true)
    private bool nightTime = false;

    protected void Awake() {
        SimulationController.OnSimulationStarted += SimulationController_OnSimulationStarted;
        SimulationUpdateLoop.SimulationUpdateCalled += SimulationUpdateLoop_SimulationUpdateCalled;

    }

    private void SimulationController_OnSimulationStarted() {
        light.intensity = startIntensity;
        // This is captured once at start. With timeScale 2 the fade needs 0.5 scaled seconds,
        // about 0.25 real seconds. Later speed changes do not alter it.
        lerpTime = 1 / Time.timeScale;
        simulationStarted = true;
    }

    private void SimulationUpdateLoop_SimulationUpdateCalled() {
        if (!simulationStarted) { return; }

        // night time
        if(ingameCalendar.IsInTimeFrime((sunDownHour), (sunDownHour + 1), null)) {
            if (nightTime.Equals(false)) { // if it has not been nighttime before
                nightTime = true;
                currentLerpTime = 0;
                currentIntensity = 0;
            }

            currentLerpTime += Time.deltaTime;
            if (currentLerpTime > lerpTime) {
                currentLerpTime = lerpTime;
            }

            // This stays between 0 and 1 because the elapsed time is capped at lerpTime above.
            float percentage = currentLerpTime / lerpTime;
            currentIntensity = Mathf.Lerp(startIntensity, endIntensity, percentage);

            light.intensity = currentIntensity;

        }

        //day time
        if(ingameCalendar.IsInTimeFrime((sunRiseHour), (sunRiseHour+1), null)) {
            if (nightTime.Equals(true)) { // if it has been nighttime before
                nightTime = false;
                currentLerpTime = 0;
                currentIntensity = 0;
            }

            currentLerpTime += Time.deltaTime;
            if(currentLerpTime > lerpTime) {
                currentLerpTime = lerpTime;
            }

            float percentage = currentLerpTime / lerpTime;
            currentIntensity = Mathf.Lerp(endIntensity, startIntensity, percentage);

            light.intensity = currentIntensity;
        }

        if (rotateSun == true) {
            {
                // Yaw is taken from scaled Time.time, so at 15 degrees per second the sun turns
                // fully every 24 scaled seconds.
                light.gameObject.transform.eulerAngles = new Vector3(light.gameObject.transform.eulerAngles.x, (sunRotationSpeed * Time.time), light.gameObject.transform.eulerAngles.z);
            }
        }
    }

    private void OnDisable() {
        SimulationController.OnSimulationStarted -= SimulationController_OnSimulationStarted;
    }

    private void OnDestroy() {
        SimulationUpdateLoop.SimulationUpdateCalled -= SimulationUpdateLoop_SimulationUpdateCalled;
    }
}
