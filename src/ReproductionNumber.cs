/*
 * Records one agent's contacts per time frame, their running average, its generation in the
 * infection tree, and the number of infections it caused. A coroutine started in OnEnable closes
 * each time frame: it appends the public counter nrOfContactsInTimeFrameAll to the list,
 * recomputes the average and zeroes the counter. OnDisable stops the coroutine and resets the
 * counters. OnEnable makes a new list and iterator, so a re-enabled agent starts with no history.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class ReproductionNumber : MonoBehaviour
{
    #region "Public Properties"
    [Header("Reproduction Number")]
    public int nrOfContactsInTimeFrameAll = 0;

    // Contact tracing
    private IEnumerator updateContactsInTimeFrameCoroutine;
    public List<int> contactsInTimeFrameList;       // number of contacts of each time frame
    public int nrOfInfectionsCausedByThisAgent = 0;

    // Infection tree
    public int generation = -1;                              // -1 = not infected (nobody infected -1 yet); 0 = index case; 1 = infected by index case; etc.
    /// <summary>
    /// Stays at -1 until the first time frame closes, and goes back to -1 on disable. This keeps
    /// "no data yet" apart from a real average of 0.
    /// </summary>
    public float averageNumberOfContactsInTimeFrame = -1f;   // == contact distance
    #endregion



    void OnEnable()
    {
        contactsInTimeFrameList = new List<int>();
        // Start and Stop both use this one iterator instance, so StopCoroutine halts exactly the
        // coroutine that StartCoroutine began.
        updateContactsInTimeFrameCoroutine = UpdateContactsInTimeFrame();
        StartUpdateContactsInTimeFrameCoroutine();
    }


    void OnDisable()
    {
        StopUpdateContactsInTimeFrameCoroutine();
        nrOfInfectionsCausedByThisAgent = 0;
        nrOfContactsInTimeFrameAll = 0;
        averageNumberOfContactsInTimeFrame = -1f;
        generation = -1;
    }


    #region "Private / Public Methods"
    public void StartUpdateContactsInTimeFrameCoroutine()
    {
        StartCoroutine(updateContactsInTimeFrameCoroutine);
    }


    public void StopUpdateContactsInTimeFrameCoroutine()
    {
        StopCoroutine(updateContactsInTimeFrameCoroutine);
    }


    IEnumerator UpdateContactsInTimeFrame()
    {
        do
        {
            // do not continue if simulation is paused
            if (SimulationController.Instance().simulationState == SimulationController.SimulationState.paused)
                yield return null;

            // WaitForSeconds counts scaled time. The time frame therefore stretches or shrinks
            // with Time.timeScale and does not advance while the scale is 0.
            yield return new WaitForSeconds(VirusParameters.Instance().reproductionNumberTimeFrameHours);

            contactsInTimeFrameList.Add(nrOfContactsInTimeFrameAll);
            // Average over every closed time frame; counts of 4, 6 and 2 give 4.0. The list is
            // never empty at this point because an item was just added, so Average cannot throw.
            averageNumberOfContactsInTimeFrame = (float)contactsInTimeFrameList.Average();     // update average
            // Zeroed only after being recorded, so the next time frame counts its contacts from
            // scratch.
            nrOfContactsInTimeFrameAll = 0;

            yield return null;
        } while (true);
    }
    #endregion

}
