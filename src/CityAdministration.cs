/*
 * Gathers every house component under this object once in Awake, into one list per building type
 * plus a list of all houses. The spawner draws each agent's buildings through the GetRandom
 * methods. These pick uniformly and return null when a type has no buildings. A single flag
 * remembers whether the open indicators of all houses are shown, so one toggle can flip them all.
 */
using System.Collections.Generic;
using UnityEngine;

public class CityAdministration : MonoBehaviour
{
    /// <summary>
    /// Holds every House_Base found, including building types that have no list of their own.
    /// </summary>
    public List<House_Base> allHouses = new List<House_Base>();
    public List<House_Home> house_Homes = new List<House_Home>();
    public List<House_Hospital> house_Hospitals = new List<House_Hospital>();
    public List<House_School> house_Schools = new List<House_School>();
    public List<House_Supermarket> house_Supermarkets = new List<House_Supermarket>();
    public List<House_Store> house_Stores = new List<House_Store>();
    public List<House_Club> house_Clubs = new List<House_Club>();
    public List<House_Restaurant> house_Restaurants = new List<House_Restaurant>();
    public List<House_Factory> house_Factorys = new List<House_Factory>();

    private bool indicatorsEnabled;


    void Awake()
    {
        // Indicators start out flagged as hidden, so the first ToggleIndicators call shows them.
        indicatorsEnabled = false;
        InitAllHouses();
    }

    private void InitAllHouses()
    {
        // GetComponentsInChildren also searches this object itself and skips inactive children by
        // default, so houses under inactive objects are left out.
        foreach (House_Home home in GetComponentsInChildren<House_Home>())
        {
            house_Homes.Add(home);
        }

        foreach (House_Hospital house_Hospital in GetComponentsInChildren<House_Hospital>())
        {
            house_Hospitals.Add(house_Hospital);
        }

        foreach (House_Store house_Store in GetComponentsInChildren<House_Store>())
        {
            house_Stores.Add(house_Store);
        }

        foreach (House_School house_School in GetComponentsInChildren<House_School>())
        {
            house_Schools.Add(house_School);
        }

        foreach (House_Supermarket house_Supermarket in GetComponentsInChildren<House_Supermarket>())
        {
            house_Supermarkets.Add(house_Supermarket);
        }

        foreach (House_Club house_Club in GetComponentsInChildren<House_Club>())
        {
            house_Clubs.Add(house_Club);
        }

        foreach (House_Restaurant house_Restaurant in GetComponentsInChildren<House_Restaurant>())
        {
            house_Restaurants.Add(house_Restaurant);
        }

        foreach (House_Factory house_Factory in GetComponentsInChildren<House_Factory>())
        {
            house_Factorys.Add(house_Factory);
        }

        // Filled last by a separate search, so each house appears both here and in its typed list.
        foreach (House_Base house_Base in GetComponentsInChildren<House_Base>())
        {
            allHouses.Add(house_Base);
        }

    }

    /// <summary>
    /// Chooses by the flag rather than by inspecting the houses; EnableAllIndicators and
    /// DisableAllIndicators set the flag too, so direct calls keep it in step.
    /// </summary>
    public void ToggleIndicators()
    {
        if(indicatorsEnabled)
        {
            DisableAllIndicators();
        }else
        {
            EnableAllIndicators();
        }
    }

    public void EnableAllIndicators()
    {
        foreach (House_Base house_Base in allHouses)
        {
            house_Base.EnableOpenIndicator();
        }
        indicatorsEnabled = true;
    }

    public void DisableAllIndicators()
    {
        foreach (House_Base house_Base in allHouses)
        {
            house_Base.DisableOpenIndicator();
        }
        indicatorsEnabled = false;
    }

    public House_Home GetRandomHome()
    {
        // An empty list returns null instead of throwing, so callers have to allow for a missing
        // building.
        if (house_Homes.Count == 0) { return null; }

        // Integer Random.Range excludes the upper bound: with 3 homes the index is 0, 1 or 2, each
        // equally likely.
        int randomIndex = UnityEngine.Random.Range(0, house_Homes.Count);
        return house_Homes[randomIndex];
    }


    public House_Hospital GetRandomHospital()
    {
        if (house_Hospitals.Count == 0) { return null; }

        int randomIndex = UnityEngine.Random.Range(0, house_Hospitals.Count);
        return house_Hospitals[randomIndex];
    }


    public House_Store GetRandomStore()
    {
        if (house_Stores.Count == 0) { return null; }

        int randomIndex = UnityEngine.Random.Range(0, house_Stores.Count);
        return house_Stores[randomIndex];
    }


    public House_School GetRandomSchool()
    {
        if (house_Schools.Count == 0) { return null; }

        int randomIndex = UnityEngine.Random.Range(0, house_Schools.Count);
        return house_Schools[randomIndex];
    }


    public House_Supermarket GetRandomSupermarktet()
    {
        if (house_Supermarkets.Count == 0) { return null; }

        int randomIndex = UnityEngine.Random.Range(0, house_Supermarkets.Count);
        return house_Supermarkets[randomIndex];
    }


    public House_Club GetRandomClub()
    {
        if (house_Clubs.Count == 0) { return null; }

        int randomIndex = UnityEngine.Random.Range(0, house_Clubs.Count);
        return house_Clubs[randomIndex];
    }

    public House_Restaurant GetRandomRestaurant()
    {
        if (house_Restaurants.Count == 0) { return null; }

        int randomIndex = UnityEngine.Random.Range(0, house_Restaurants.Count);
        return house_Restaurants[randomIndex];
    }

    /// <summary>
    /// Follows the same pattern as the others; the spawner's SetHouseReferences does not draw a
    /// factory for agents.
    /// </summary>
    public House_Factory GetRandomFactory()
    {
        if(house_Factorys.Count == 0) { return null; }

        int randomIndex = UnityEngine.Random.Range(0, house_Factorys.Count);
        return house_Factorys[randomIndex];
    }

}
