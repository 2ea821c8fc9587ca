/*
 * Checks the pre-run settings panel: that starting applies each kind of control to the parameter
 * singletons, that the reset button restores defaults, and that emptied fields take their defaults
 * back.
 */
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class SettingsTests
{
    /// <summary>
    /// Reads a non-public instance field through reflection; an unknown name makes GetField return
    /// null and the call throw.
    /// </summary>
    private static object Private(object target, string field) => target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(target);

    [Fact]
    public void StartAppliesEveryKindOfControlToTheParameters()
    {
        Sim.Load();
        // The settings cover input fields, a days/hours pair, a slider, a toggle and a dropdown.
        Sim.Start("populationSize=30", "infDuration=2/6", "infProbability=12.5", "useQuarantine=false", "one=7", "vaccinationStrategy=3", "timeScale=8", "nrOfNurses=2");
        Sim.Frames(2);

        Assert.Equal(30, Singleton<CityParameters>.Instance().populationSize);
        // 2 days and 6 hours make 2*24+6 = 54 hours.
        Assert.Equal(54f, Singleton<VirusParameters>.Instance().infectionDurationHours);
        Assert.Equal(12.5f, Singleton<VirusParameters>.Instance().infectionProbability);
        Assert.False(Singleton<QuarantineParameters>.Instance().useQuarantine);
        Assert.Equal(2, Singleton<Professions>.Instance().nrOfNurses);
        // Dropdown index 3 selects essentialOldest.
        Assert.Equal(VaccineParameters.VaccinationStrategy.essentialOldest, Private(Singleton<VaccineParameters>.Instance(), "activeVaccinationStrategy"));
        Assert.Equal(7f, ((List<AgeGroups.AgeGroup>)Private(Singleton<AgeGroups>.Instance(), "ageGroups"))[0].severeCaseRiskProbability);
        // The time scale sets both the in-game hour duration and Unity's Time.timeScale.
        Assert.Equal(8f, IngameCalendar.durationOfOneIngameHour);
        Assert.Equal(8f, Time.timeScale);
        Assert.Equal(30, AgentSpawner.spawnedAgents.Count);
        Assert.False(Sim.Find("PreSettings").activeSelf);
        // Adding DropDown to a bare object also brings a TMP_Dropdown with it.
        Assert.NotNull(new GameObject("strategy").AddComponent<DropDown>().GetComponent<TMP_Dropdown>());
        Sim.NoErrors();
    }

    [Fact]
    public void ResetButtonPutsEveryControlBackToItsDefault()
    {
        Sim.Load();
        // The Measures tab is opened first to check that reset leaves the open tab unchanged.
        Sim.Click("TabMeasures");
        Sim.Frames(1);
        Program.Apply("populationSize", "7");
        Program.Apply("infDuration", "1/1");
        Program.Apply("useQuarantine", "false");
        Program.Apply("infProbability", "40");
        Program.Apply("vaccinationStrategy", "2");
        Program.Apply("twelve", "3");

        Sim.Click("ResetParameters");

        Assert.Equal("100", Sim.Find<TMP_InputField>("populationSize").text);
        Assert.Equal("20", Sim.Find<TMP_InputField>("infDurationHours").text);
        Assert.Equal("100", Sim.Find<TMP_InputField>("twelve").text);
        Assert.True(Sim.Find<Toggle>("useQuarantine").isOn);
        Assert.True(Singleton<QuarantineParameters>.Instance().useQuarantine);
        // The slider default is 0.5, and the reset reaches the parameter as well as the control.
        Assert.Equal(0.5f, Sim.Find<Slider>("infProbability").value);
        Assert.Equal(0.5f, Singleton<VirusParameters>.Instance().infectionProbability);
        Assert.Equal(0, Sim.Find<TMP_Dropdown>("vaccinationStrategy").value);
        Assert.False(Sim.Find("TabVirusContent").activeSelf);
        Assert.True(Sim.Find("TabMeasuresContent").activeSelf);
    }

    [Fact]
    public void EmptiedFieldGetsItsDefaultBack()
    {
        Sim.Load();
        Program.Apply("populationSize", "");
        // A slash alone empties both parts of a days/hours field.
        Program.Apply("agentLifespan", "/");

        Assert.Equal("100", Sim.Find<TMP_InputField>("populationSize").text);
        // Each part gets its own default back, 80 and 0.
        Assert.Equal("80", Sim.Find<TMP_InputField>("agentLifespan").text);
        Assert.Equal("0", Sim.Find<TMP_InputField>("agentLifespanHours").text);
    }
}
