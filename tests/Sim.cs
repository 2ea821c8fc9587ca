using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Loads the example's scene in a fresh player for each test and drives it as the host does.
/// </summary>
public static class Sim
{
    public static readonly StringWriter Log = new StringWriter();

    /// <summary>Every static field of the scripts with the value its initializer gave, taken before the first run.</summary>
    private static readonly List<(FieldInfo, object)> Statics = typeof(Agent).Assembly.GetTypes()
        .Where(t => !t.IsGenericTypeDefinition)
        .Concat(typeof(Agent).Assembly.GetTypes().Where(t => t.BaseType is { IsGenericType: true } b && b.GetGenericTypeDefinition() == typeof(Singleton<>)).Select(t => t.BaseType))
        .SelectMany(t => t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
        .Where(f => !f.IsLiteral && !f.IsInitOnly)
        .Select(f => (f, f.GetValue(null)))
        .ToList();

    static Sim()
    {
        Player.RegisterScene(0, Scene.Build);
        Console.SetError(Log);
    }

    /// <summary>A fresh start: every object and every static of the scripts is gone, as after a restart of the program.</summary>
    public static void Load()
    {
        Player.Shutdown();
        foreach ((FieldInfo field, object initial) in Statics)
        {
            bool mutable = initial is not null && initial is not string && !field.FieldType.IsValueType;
            field.SetValue(null, mutable ? Activator.CreateInstance(initial.GetType()) : initial);
        }
        Log.GetStringBuilder().Clear();
        UnityEngine.Random.InitState(1);
        SceneManager.LoadScene(0);
        Player.RunFrame();
    }

    /// <summary>Applies name=value settings to the settings controls and clicks Start.</summary>
    public static void Start(params string[] settings)
    {
        foreach (string setting in settings)
        {
            string[] pair = setting.Split('=', 2);
            Program.Apply(pair[0], pair[1]);
        }
        Program.Click("Start");
    }

    public static void Frames(int count)
    {
        for (int i = 0; i < count; i++)
        {
            Player.RunFrame();
        }
    }

    /// <summary>Runs frames until the condition holds; false when it did not within the limit.</summary>
    public static bool Until(Func<bool> condition, int maxFrames = 5000)
    {
        for (int i = 0; i < maxFrames; i++)
        {
            if (condition())
            {
                return true;
            }
            Player.RunFrame();
        }
        return condition();
    }

    public static GameObject Find(string name) => Program.Find(name);

    public static T Find<T>(string name) => Program.Find(name).GetComponent<T>();

    public static void Click(string name) => Program.Click(name);

    public static T Only<T>() where T : UnityEngine.Object => UnityEngine.Object.FindObjectOfType<T>();

    public static bool EndWindowOpen => Find("EndWindowPanel").activeSelf;

    public static void NoErrors() => Assert.DoesNotContain("Exception", Log.ToString());
}
