// The host's part: loads the scene, applies name=value settings to the named controls as a user
// would, clicks Start, runs frames and prints what a screen would show; then clicks the named
// buttons given. Usage: dotnet run --project example -- [name=value ...] [ButtonName ...]
using System;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Program
{
    private const int maxDays = 365;

    public static void Main(string[] args)
    {
        Player.RegisterScene(0, Scene.Build);
        SceneManager.LoadScene(0);
        Player.RunFrame();
        foreach (string setting in args.Where(a => a.Contains('=')))
        {
            string[] pair = setting.Split('=', 2);
            Apply(pair[0], pair[1]);
        }
        Click("Start");

        GameObject endWindow = Find("EndWindowPanel");
        int shownDay = -1;
        int framesEndWindowOpen = 0;
        while (framesEndWindowOpen < 60 && !Player.quitRequested && IngameCalendar.hoursPassedSinceStart < maxDays * 24)
        {
            Player.RunFrame();
            framesEndWindowOpen = endWindow.activeSelf ? framesEndWindowOpen + 1 : 0;
            if (IngameCalendar.hoursPassedSinceStart / 24 != shownDay)
            {
                shownDay = IngameCalendar.hoursPassedSinceStart / 24;
                Console.WriteLine(Find("DateTime").GetComponent<TextMeshProUGUI>().text + " | " + string.Join(", ", Find("MonitoringUI").GetComponentsInChildren<TextMeshProUGUI>().Select(t => t.name + " " + t.text)));
            }
        }
        Console.WriteLine("End window: " + endWindow.GetComponentInChildren<TextMeshProUGUI>()?.text.Replace("\n", " | "));

        foreach (string button in args.Where(a => !a.Contains('=')))
        {
            Click(button);
            Player.RunFrame();
        }
    }

    /// <summary>Finds a control by name, also inside panels that are closed.</summary>
    public static GameObject Find(string name)
    {
        return UnityEngine.Object.FindObjectsOfType<Transform>(true).FirstOrDefault(t => t.name == name)?.gameObject
            ?? throw new ArgumentException("No control named " + name);
    }

    public static void Click(string name)
    {
        Find(name).GetComponent<Button>().onClick.Invoke();
    }

    /// <summary>Sets a control as a user would: sliders take a number, toggles true/false, the dropdown an index, fields their text (days/hours for two fields).</summary>
    public static void Apply(string name, string value)
    {
        GameObject control = Find(name);
        if (control.GetComponent<Slider>() is Slider slider)
        {
            slider.value = float.Parse(value);
        }
        else if (control.GetComponent<Toggle>() is Toggle toggle)
        {
            toggle.isOn = bool.Parse(value);
        }
        else if (control.GetComponent<TMP_Dropdown>() is TMP_Dropdown dropdown)
        {
            dropdown.value = int.Parse(value);
        }
        else
        {
            string[] parts = value.Split('/');
            TMP_InputField second = control.GetComponent<SettingsInputFiled>()?.inputFieldSecond;
            Type(control.GetComponent<TMP_InputField>(), parts[0]);
            if (second && parts.Length > 1)
            {
                Type(second, parts[1]);
            }
        }
    }

    private static void Type(TMP_InputField field, string text)
    {
        field.text = text;
        field.onEndEdit.Invoke(text);
    }
}
