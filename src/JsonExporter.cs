/*
 * Writes chart series to JSON under the app's persistent data folder, in Data_Exports. Each export
 * goes into a new folder named by the current time, which is then opened with the system shell.
 * Each Serie's points become x/y pairs. SerializeSynthesizedData gathers lists per series name in
 * one file, while SerializeMultipleObjectsToFile appends to a plain data array. Start must run
 * first, because it sets the base folder the static methods use.
 */
using System.Collections.Generic;
using System.IO;
using System;
using UnityEngine;
using XCharts;
using System.Diagnostics;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

public class JsonExporter : MonoBehaviour
{
    private static string fileExtension = ".json";
    /// <summary>
    /// Null until Start sets it.
    /// </summary>
    private static string defaultDirectoryPath;

    private void Start()
    {
        defaultDirectoryPath = Application.persistentDataPath + "/Data_Exports";

        // CreateDirectory does nothing when the folder already exists.
        Directory.CreateDirectory(defaultDirectoryPath);
    }

    /// <summary>
    /// Each Series in the list gets its own file, SynthesizedData{i}.json, with i counting Series
    /// from zero. Every Serie in that Series adds its points under its own name. So two Series,
    /// each with "Infected" and "Recovered", give two files, each holding data.Infected and
    /// data.Recovered with one point list apiece. The folder path is returned.
    /// </summary>
    internal static string WriteMultipleSeriesToJSON(List<Series> seriesList)
    {
        // Names are only precise to the second, so two exports in the same second share a folder,
        // and the synthesized files there get appended to.
        string currentTime = System.DateTime.Now.ToString("dd-MM-yyyy--HH-mm-ss");
        string fullDirectoryPath = defaultDirectoryPath + "/SimulationData_" + currentTime + "_Automated";
        Directory.CreateDirectory(fullDirectoryPath);

        Directory.CreateDirectory(fullDirectoryPath + "/Individual_SimRuns");

        List<DataPoint> DataPoints = new List<DataPoint>();

        int i = 0;

        foreach (Series tempSeries in seriesList)
        {
            foreach (Serie se in tempSeries.list)
            {
                // The list is reused; it is serialized before the next Clear, so each call sees
                // only this Serie's points.
                DataPoints.Clear();

                string synthesizedFileName = "SynthesizedData" + i + fileExtension;

                foreach (var dataPoint in se.data)
                {
                    // Only the first two values of each point are exported, as x and y, cast to
                    // float.
                    DataPoints.Add(new DataPoint((float) dataPoint.data[0], (float) dataPoint.data[1]));
                }

                SerializeSynthesizedData<List<DataPoint>>(se.name, DataPoints, fullDirectoryPath + "/Individual_SimRuns/" + synthesizedFileName);
            }
            // i advances per Series, not per Serie, so all the Serie of one Series share a file.
            i++;
        }

        // With UseShellExecute the folder is opened in the system's file browser rather than run.
        Process.Start(new ProcessStartInfo(fullDirectoryPath) { UseShellExecute = true });

        return fullDirectoryPath;
    }

    /// <summary>
    /// Exports one Series. Every Serie is appended under its name to a single SynthesizedData.json,
    /// and with exportIndividualFiles each Serie also gets Separated_Values/{name}.json. A
    /// non-empty overwriteFilePath replaces the time-stamped folder, so repeated calls with the
    /// same path keep adding to the same files.
    /// </summary>
    internal static void WriteSeriesToJson(Series series, string overwriteFilePath ="", bool exportIndividualFiles = true)
    {
        string currentTime = System.DateTime.Now.ToString("dd-MM-yyyy--HH-mm-ss");
        string fullDirectoryPath = defaultDirectoryPath + "/SimulationData_" + currentTime;

        if( overwriteFilePath != "")
        {
            fullDirectoryPath = overwriteFilePath;
        }

        Directory.CreateDirectory(fullDirectoryPath);

        if (exportIndividualFiles)
        {
            Directory.CreateDirectory(fullDirectoryPath + "/Separated_Values");
        }

        List<DataPoint> DataPoints = new List<DataPoint>();

        foreach (Serie se in series.list)
        {
            DataPoints.Clear();

            // Serie names go straight into file names, so two Serie with the same name append into
            // one individual file.
            string fileName = se.name + fileExtension;
            string synthesizedFileName = "SynthesizedData" + fileExtension;

            foreach (var dataPoint in se.data)
            {
                DataPoints.Add(new DataPoint((float) dataPoint.data[0], (float) dataPoint.data[1]));
            }

            if (exportIndividualFiles)
            {
                SerializeMultipleObjectsToFile<List<DataPoint>>(DataPoints, fullDirectoryPath + "/Separated_Values/" + fileName);
            }
            SerializeSynthesizedData<List<DataPoint>>(se.name, DataPoints, fullDirectoryPath + "/" + synthesizedFileName);
        }

        Process.Start(new ProcessStartInfo(fullDirectoryPath) { UseShellExecute = true });
    }

    /// <summary>
    /// Adds data as a one-item array under data[category]. If the category is already in the file,
    /// data is added to its array.
    /// </summary>
    public static void SerializeSynthesizedData<T>(string category, T data, string filePath)
    {
        try
        {
            JObject jsonData = null;
            JArray jsonArr = new JArray();
            jsonArr.Add(JToken.FromObject(data));

            if (!File.Exists(filePath))
            {
                jsonData = new JObject(
                    new JProperty("data",
                        new JObject(
                            new JProperty(category, jsonArr)
                        )
                    )
                );
            }
            else
            {
                // The whole file is read and rewritten on every call. A file that is empty or
                // lacks a "data" object throws here; the catch below logs it and the file is left
                // unchanged.
                jsonData = JsonConvert.DeserializeObject<JObject>(File.ReadAllText(filePath));
                // The match is false both when the category is missing and when it holds something
                // other than an array. In the second case, Add throws on the duplicate name, and
                // the call is logged without writing.
                if (jsonData["data"][category] is JArray categoryArr)
                {
                    categoryArr.Add(JToken.FromObject(data));
                }
                else
                {
                    ((JObject)jsonData["data"]).Add(new JProperty(category, jsonArr));
                }
            }

            File.WriteAllText(filePath, JsonConvert.SerializeObject(jsonData, Newtonsoft.Json.Formatting.Indented));
        }
        catch (Exception e)
        {
            // Errors are only logged as warnings; callers carry on and are not told that a file
            // was skipped.
            UnityEngine.Debug.LogWarning("Error during Serialization: " + e);
        }
    }

    /// <summary>
    /// Keeps a file of the form {"data": [ ... ]} and appends the data as one more element per
    /// call; three calls leave three point lists in the array.
    /// </summary>
    public static void SerializeMultipleObjectsToFile<T>(T data, string filePath)
    {
        try
        {
            JObject jsonData = null;
            if (!File.Exists(filePath))
            {
                JArray jsonArr = new JArray();
                jsonArr.Add(JToken.FromObject(data));
                jsonData = new JObject(
                        new JProperty("data", jsonArr)
                );
            }
            else
            {
                // If "data" is missing or is not an array, the access or cast below throws, and
                // the catch turns that into a warning.
                jsonData = JsonConvert.DeserializeObject<JObject>(File.ReadAllText(filePath));
                ((JArray)jsonData["data"]).Add(JToken.FromObject(data));
            }

            File.WriteAllText(filePath, JsonConvert.SerializeObject(jsonData, Newtonsoft.Json.Formatting.Indented));
        }
        catch (Exception e)
        {
            UnityEngine.Debug.LogWarning("Error during Serialization: " + e);
        }
    }

    /// <summary>
    /// JToken.FromObject writes the public fields x and y, so each point appears as {"x": ..., "y":
    /// ...}.
    /// </summary>
    struct DataPoint
    {
        public float x, y;
        public DataPoint(float x, float y)
        {
            this.x = x;
            this.y = y;
        }
    }
}
