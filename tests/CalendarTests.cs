/*
 * Checks IngameCalendar's time-frame tests, the opening hours of houses, the on-screen date text,
 * the hour counter and the at-once end of an epidemic with nobody infected. Each test reloads the
 * simulation with Sim.Load and, where agents are needed, starts it with key=value settings. The
 * static IngameCalendar.myDT is set directly to choose the moment a check runs against.
 */
using TMPro;
using Xunit;

public class CalendarTests
{
    private static IngameCalendar Calendar()
    {
        Sim.Load();
        return Sim.Find<IngameCalendar>("IngameCalendar");
    }

    /// <summary>
    /// 1 January 2021 is a Friday, so day 2 is a Saturday, day 3 a Sunday, day 4 a Monday and day 7
    /// a Thursday; the expectations below rest on these weekdays.
    /// </summary>
    private static DateTime At(int day, int hour) => new DateTime(2021, 1, day, hour, 0, 0);

    [Fact]
    public void TimeFramesIncludeBothEndsAndCrossMidnight()
    {
        IngameCalendar calendar = Calendar();
        bool In(int hour, int from, int until)
        {
            IngameCalendar.myDT = At(4, hour);
            return calendar.IsInTimeFrime(from, until);
        }

        Assert.True(In(8, 8, 16));
        Assert.True(In(16, 8, 16));
        Assert.False(In(17, 8, 16));
        Assert.False(In(7, 8, 16));
        // A frame whose start hour is after its end wraps past midnight: 22 to 6 takes in 23 and 5
        // but not 7.
        Assert.True(In(23, 22, 6));
        Assert.True(In(5, 22, 6));
        Assert.False(In(7, 22, 6));
        // Equal ends give a frame of that one hour, not a whole day.
        Assert.True(In(9, 9, 9));
        Assert.False(In(10, 9, 9));
    }

    [Fact]
    public void WeekdaysDecideEvenAfterMidnight()
    {
        IngameCalendar calendar = Calendar();
        List<DayOfWeek> weekend = new List<DayOfWeek> { DayOfWeek.Saturday };
        // Day 2 is a Saturday, so 23:00 falls in the 20-to-3 frame; at 2:00 on Sunday the test
        // expects rejection, so the weekday of the current moment decides, not that of the evening
        // the frame began.
        IngameCalendar.myDT = At(2, 23);
        Assert.True(calendar.IsInTimeFrime(20, 3, weekend));
        IngameCalendar.myDT = At(3, 2);
        Assert.False(calendar.IsInTimeFrime(20, 3, weekend));
        // An empty weekday list matches no day, even for a frame covering 0 to 23.
        Assert.False(calendar.IsInTimeFrime(0, 23, new List<DayOfWeek>()));
    }

    [Fact]
    public void HousesOpenByTheirHoursAndWeekdays()
    {
        Sim.Load();
        Sim.Start("populationSize=1");
        Agent agent = AgentSpawner.spawnedAgents[0];
        bool Open(House_Base house, int day, int hour)
        {
            IngameCalendar.myDT = At(day, hour);
            return house.CheckIfOpen();
        }

        // The club is open at 2:00 on Saturday but not on Sunday and opens at 20:00 on Thursday;
        // the school is open at 15:00 on Monday, closed at 16:00 and on Saturday; home is open at
        // night.
        Assert.True(Open(agent.house_Club, 2, 2));
        Assert.False(Open(agent.house_Club, 3, 2));
        Assert.True(Open(agent.house_Club, 7, 20));
        Assert.False(Open(agent.house_Club, 7, 19));
        Assert.True(Open(agent.house_School, 4, 15));
        Assert.False(Open(agent.house_School, 4, 16));
        Assert.False(Open(agent.house_School, 2, 10));
        Assert.True(Open(agent.house_Home, 3, 3));
    }

    [Fact]
    public void CalendarShowsTheDateAndCountsHoursFromTheStart()
    {
        Sim.Load();
        Sim.Start("populationSize=5", "timeScale=1");
        Sim.Frames(1);
        Assert.Equal("12:00, Friday | 1.1.2021", Sim.Find<TextMeshProUGUI>("DateTime").text);
        // At timeScale 1 an in-game hour is expected to last 60 frames: 1500 frames give 25 hours,
        // moving 12:00 Friday to 13:00 Saturday.
        Sim.Frames(60 * 25);
        Assert.Equal(25, IngameCalendar.hoursPassedSinceStart);
        Assert.Equal("13:00, Saturday | 2.1.2021", Sim.Find<TextMeshProUGUI>("DateTime").text);
    }

    [Fact]
    public void EpidemicWithoutInfectedEndsAtOnce()
    {
        Sim.Load();
        Sim.Start("populationSize=5", "minInfected=0", "infectedAtStart=0");
        // With no infected at start and a minimum of zero, three frames are expected to open the
        // end window with a zero duration.
        Sim.Frames(3);
        Assert.True(Sim.EndWindowOpen);
        Assert.Equal("0 days 0 hours", DataMonitoring.end_TotalDurationOfPandemicString);
    }
}
