/*
 * Holds how many agents the spawner creates at each start.
 */
using UnityEngine;

public class CityParameters : Singleton<CityParameters>
{
    public int populationSize = 100;

    public CityParameters()
    {

    }
}
