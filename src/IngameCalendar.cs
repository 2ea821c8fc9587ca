using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

/// <summary>
/// Drives the in-game clock. Each AddHour tick advances one hour, raises the hour event, and raises
/// the day event every 24 ticks. The clock state is static, so every instance shares and advances
/// the same clock.
/// </summary>
public class IngameCalendar : MonoBehaviour
{
    #region "Getter"
    public DayOfWeek currentDayOfWeek
    {
        get { return myDT.DayOfWeek; }
    }

    public int currentHour
    {
        get { return myDT.Hour; }
    }

    #endregion


    /// <summary>
    /// Copied into Time.timeScale on init and on resume. Larger values make the clock tick faster.
    /// </summary>
    public static float durationOfOneIngameHour;    // tied to timeScale
    public bool logDateTime = true;

    [Space(10)]     // for Inspector
    [SerializeField] public TextMeshProUGUI dateTimeText;

    [Space(10)]     // for Inspector
    public int startHour = 12;
    public int startDay = 1;
    public int startMonth = 1;
    public int startYear = 2021;

    public System.Globalization.Calendar myCal;
    /// <summary>
    /// Only ever advanced in whole hours, so its minutes and seconds stay zero.
    /// </summary>
    public static DateTime myDT;        // current ingame date and time
    public static DateTime startDT;     // start of the calendar
    public static TimeSpan timePassedSinceStart;
    public static int hoursPassedSinceStart;

    public static event Action OnOneHourPassed;
    public static event Action OnOneDayPassed;

    private bool initComplete = false;


    void Awake()
    {
        // These events are static, so OnDisable must remove the same handlers again.
        SimulationController.OnSimulationAwake += SimulationController_OnSimulationAwake;
        SimulationController.OnSimulationStarted += SimulationController_OnSimulationStarted;
        SimulationController.OnSimulationPaused += SimulationController_OnSimulationPaused;
        SimulationController.OnSimulationResume += SimulationController_OnSimulationResume;
    }
    private void SimulationController_OnSimulationAwake()
    {
        InitCalender();
        Time.timeScale = durationOfOneIngameHour;
    }
    private void SimulationController_OnSimulationStarted()
    {
        InitCalender();
        // Cancelling first stops a restart from stacking a second repeating AddHour, which would
        // double the tick rate.
        CancelInvoke("AddHour");
        // The first tick fires at once and moves the clock onto startHour. The interval is
        // 1/timeScale in scaled time. For example, timeScale 2 gives 0.5 scaled s, about 0.25 real
        // s per in-game hour.
        InvokeRepeating("AddHour", 0f, 1f / Time.timeScale);
    }
    private void SimulationController_OnSimulationPaused()
    {
        // A timeScale of zero halts InvokeRepeating, so no hours pass while paused.
        Time.timeScale = 0f;
    }
    private void SimulationController_OnSimulationResume()
    {
        Time.timeScale = durationOfOneIngameHour;
    }


	/// <summary>
	/// Called by name through InvokeRepeating, so a rename must also change the strings in
	/// CancelInvoke and InvokeRepeating.
	/// </summary>
	void AddHour()
    {
        // ingame time
        myDT = myCal.AddHours(myDT, 1);
        
        // time passed since start
        timePassedSinceStart = myDT - startDT;

        // Counts whole hours since start; for example, 1 day 5 h gives 29. The first tick gives 0,
        // so OnOneDayPassed also fires at simulation start and then every 24 ticks.
        hoursPassedSinceStart = (timePassedSinceStart.Days * 24) + timePassedSinceStart.Hours;
        
        // events
        if (hoursPassedSinceStart % 24 == 0)
            OnOneDayPassed?.Invoke();
        // Raised after the day event of the same tick, with both counters already updated.
        OnOneHourPassed?.Invoke();
        
        DisplayDateTime();
    }


    /// <summary>
    /// Sets myDT one hour before the start so the first tick lands on startDT. For example,
    /// startHour 12 gives 11:00, then 12:00 on the first tick. With startHour 0 it starts at 23:00
    /// of the previous day.
    /// </summary>
    private void InitCalender()
	{
        // set calender
        myDT = new DateTime(startYear, startMonth, startDay, new System.Globalization.GregorianCalendar());
        
        // The invariant culture's calendar is Gregorian, matching the constructor above.
        myCal = System.Globalization.CultureInfo.InvariantCulture.Calendar;

        // set hour
        myDT = myCal.AddHours(myDT, (startHour - 1));   // -1 because the first tick will add 1

        // Must equal myDT after the first tick, or both counters start off zero.
        startDT = new DateTime(startYear, startMonth, startDay, startHour, 0, 0, new System.Globalization.GregorianCalendar());

        // reset timeScale & counters
        Time.timeScale = durationOfOneIngameHour;
        timePassedSinceStart = new TimeSpan(0, 0, 0, 0, 0);
        hoursPassedSinceStart = 0;
        
        // Gates IsInTimeFrime and TimePassedSinceStart until the first init.
        initComplete = true;
    }


    /// <summary>
    /// Builds a string like "9:00, Monday | 3.1.2021". The hour is not zero-padded and the date
    /// reads day.month.year.
    /// </summary>
    public void DisplayDateTime()
    {
        // display date and time
        System.Text.StringBuilder dateTimeString = new System.Text.StringBuilder();
        dateTimeString.Append(myCal.GetHour(myDT));
        dateTimeString.Append(":00, ");
        dateTimeString.Append(myCal.GetDayOfWeek(myDT));
        dateTimeString.Append(" | ");
        dateTimeString.Append(myCal.GetDayOfMonth(myDT));
        dateTimeString.Append(".");
        dateTimeString.Append(myCal.GetMonth(myDT));
        dateTimeString.Append(".");
        dateTimeString.Append(myCal.GetYear(myDT));
        
        // The text field is optional. Without it the string is only logged, and only if logging is
        // on.
        if (dateTimeText)
            dateTimeText.text = dateTimeString.ToString();

        if (logDateTime) Debug.Log(dateTimeString.ToString()); 
    }


    /// <summary>
    /// Calculating the difference in hours between two hours on the same day.
    /// </summary>
    /// <param name="fromHour">The starting hour.</param>
    /// <param name="untilHour">The ending hour.</param>
    /// <returns></returns>
    public int TimeDifferenceInHours(int fromHour, int untilHour)
    {
        // Wraps past midnight, so 22 to 6 gives 8. Equal hours give 0, not 24. Inputs are assumed
        // to be 0 to 23.
        if (fromHour == untilHour)
            return 0;
        else if (fromHour < untilHour)
            return untilHour - fromHour;
        else
            return (24 - fromHour) + untilHour;
    }


    /// <summary>
    /// Uses the current ingame date and time and checks if it is within a time frame.
    /// </summary>
    /// <param name="fromHour">Time frame starts at this hour.</param>
    /// <param name="untilHour">Ends at this hour.</param>
    /// <param name="daysOfWeek">Optional parameter for weekdays.</param>
    /// <returns></returns>
    public bool IsInTimeFrime(int fromHour, int untilHour, List<DayOfWeek> daysOfWeek = null)
    {
        // Before init, every moment counts as outside any frame.
        if (!initComplete)
            return false;

        bool isDayOfWeek = false;        // if weekdays are given in the parameter -> check if today day

        ///
        /// Check if DayOfWeek in daysOfWeek
        ///
        if (daysOfWeek != null)
        {
            // An empty but non-null list matches no day, so the method then always returns false.
            foreach (DayOfWeek weekDay in daysOfWeek)
            {
                if (myDT.DayOfWeek == weekDay)
                    isDayOfWeek = true;
            }
        }

        // Both ends are inclusive. Because the time is always a whole hour, untilHour itself
        // counts; 8 to 16 includes 16:00.
        TimeSpan start = new TimeSpan(fromHour, 0, 0);
        TimeSpan end = new TimeSpan(untilHour, 0, 0);

        TimeSpan now = myDT.TimeOfDay;


        // A start later than the end crosses midnight, so 22 to 6 covers 22:00–23:00 and
        // 0:00–6:00. Equal hours match only that one hour.
        if (start <= end)
        {
            // start and stop times are in the same day
            if (now >= start && now <= end)
            {
                // weekDays are given and check is true
                if (daysOfWeek != null)  { if (isDayOfWeek) return true; else return false; }

                return true;
            }
            else
            {
                // current time is outside of the timeframe
                return false;
            }
        }
        else
        {
            // start and stop times are not in the same day
            if (now >= start || now <= end)
            {
                // weekDays are given and check is true
                if (daysOfWeek != null)  { if (isDayOfWeek) return true; else return false; }

                // Reached only without a weekday list. With a list, today's weekday decides,
                // including for the part after midnight.
                return true;
            }
            else
            {
                // current time is outside of the timeframe
                return false;
            }
        }

    }


    /// <summary>
    /// The parameter hides the static startDT field. The result is negative if endDT is earlier.
    /// </summary>
    public TimeSpan TimeSpanBetweenDateTimes(DateTime startDT, DateTime endDT)
    {
        return endDT - startDT;
    }


    public TimeSpan TimePassedSinceStart()
    {
        // Returns zero before init rather than a difference against an unset start.
        if (!initComplete)
            return new TimeSpan(0, 0, 0, 0, 0);
        else
            return myDT - startDT;
    }


    void OnDisable()
    {
        // Awake subscribes only once, so enabling this component again does not re-subscribe.
        SimulationController.OnSimulationAwake -= SimulationController_OnSimulationAwake;
        SimulationController.OnSimulationStarted -= SimulationController_OnSimulationStarted;
        SimulationController.OnSimulationPaused -= SimulationController_OnSimulationPaused;
        SimulationController.OnSimulationResume -= SimulationController_OnSimulationResume;
    }
}
