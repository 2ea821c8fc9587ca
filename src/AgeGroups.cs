/*
 * Holds twelve age groups, each with a severe-case risk value, and draws one at random in
 * proportion to a fixed weight table. Start fills both the list and the weights, so draws and risk
 * updates only work after it has run; before that the list is empty.
 * GetAgeGroupByDemographicProbability passes the weights to GetRandomWeightedIndex and uses the
 * returned position to index the list, so the weight table and the list must keep the same length
 * and order.
 */
using System.Collections.Generic;
using UnityEngine;

public class AgeGroups : Singleton<AgeGroups>
{
    private List<AgeGroup> ageGroups = new List<AgeGroup>();
    /// <summary>
    /// One weight per list position. The twelve values sum to 158, so position 0, with weight 10,
    /// is drawn about 10/158 of the time, roughly 6.3%.
    /// </summary>
    private float[] ageGroupWeightedIndex = new float[12];

    public void Start()
    {
        // The first argument matches the list position and the third is the risk value that
        // SetAgeGroupSevereCaseRiskProbability can later replace.
        AgeGroup ageGroup_0_14 = new AgeGroup(0, "1-14", 1f);
        ageGroups.Add(ageGroup_0_14);
        AgeGroup ageGroup_15_19 = new AgeGroup(1, "15-19", 13f);
        ageGroups.Add(ageGroup_15_19);
        AgeGroup ageGroup_20_24 = new AgeGroup(2, "20-24", 20f);
        ageGroups.Add(ageGroup_20_24);
        AgeGroup ageGroup_25_29 = new AgeGroup(3, "25-29", 22f);
        ageGroups.Add(ageGroup_25_29);
        AgeGroup ageGroup_30_34 = new AgeGroup(4, "30-34", 27f);
        ageGroups.Add(ageGroup_30_34);
        AgeGroup ageGroup_35_39 = new AgeGroup(5, "35-39", 29f);
        ageGroups.Add(ageGroup_35_39);
        AgeGroup ageGroup_40_44 = new AgeGroup(6, "40-44", 36f);
        ageGroups.Add(ageGroup_40_44);
        AgeGroup ageGroup_45_49 = new AgeGroup(7, "45-49", 40f);
        ageGroups.Add(ageGroup_45_49);
        AgeGroup ageGroup_50_54 = new AgeGroup(8, "50-54", 43f);
        ageGroups.Add(ageGroup_50_54);
        AgeGroup ageGroup_55_59 = new AgeGroup(9, "55-59", 52f);
        ageGroups.Add(ageGroup_55_59);
        AgeGroup ageGroup_60_64 = new AgeGroup(10, "60-64", 61f);
        ageGroups.Add(ageGroup_60_64);
        AgeGroup ageGroup_65_plus = new AgeGroup(11, ">=65", 100f);
        ageGroups.Add(ageGroup_65_plus);

        ageGroupWeightedIndex[0] = 10;
        ageGroupWeightedIndex[1] = 10;
        ageGroupWeightedIndex[2] = 13;
        ageGroupWeightedIndex[3] = 13;
        ageGroupWeightedIndex[4] = 13;
        ageGroupWeightedIndex[5] = 13;
        ageGroupWeightedIndex[6] = 13;
        ageGroupWeightedIndex[7] = 13;
        ageGroupWeightedIndex[8] = 17;
        ageGroupWeightedIndex[9] = 17;
        ageGroupWeightedIndex[10] = 12;
        // 65 and older put together
        ageGroupWeightedIndex[11] = 14;
    }

    public AgeGroup GetAgeGroupByDemographicProbability()
    {
        return ageGroups[GetRandomWeightedIndex(ageGroupWeightedIndex)];
    }

    /// <summary>
    /// AgeGroup is a struct, so the list indexer returns a copy whose fields cannot be changed in
    /// place; a new value is built from the old one and written back. The index must be 0 to 11.
    /// </summary>
    public void SetAgeGroupSevereCaseRiskProbability(int index, float probability)
    {
        AgeGroup newAgeGroup = new AgeGroup();
        AgeGroup originalAgeGroup = ageGroups[index];
        newAgeGroup.index = originalAgeGroup.index;
        newAgeGroup.ageRangeName = originalAgeGroup.ageRangeName;
        newAgeGroup.severeCaseRiskProbability = probability;
        ageGroups[index] = newAgeGroup;
    }

    /// <summary>
    /// pick random number between 0 and sum of weights, return value is the index that corresponds to the random number
    /// </summary>
    private int GetRandomWeightedIndex(float[] weights)
    {
        if (weights == null || weights.Length == 0) return -1;

        //prepare total
        float w;
        float total = 0;
        int i;
        float probability = 0;

        for (i = 0; i < weights.Length; i++)
        {
            w = weights[i];
            // A positive-infinity weight wins outright and its index is returned before any random
            // draw; NaN and negative weights add nothing to the total.
            if (float.IsPositiveInfinity(w)) return i;
            if (w >= 0 && !float.IsNaN(w)) total  += weights[i];
        }

        float r = Random.value;
        // Running shares of the total are compared with Random.value in 0 to 1. With weights 10,
        // 10, 13 the total is 33 and the running shares are 0.30, 0.61 and 1.0, so r = 0.5 returns
        // index 1.
        for (i = 0; i < weights.Length; i++)
        {
            w = weights[i];
            if (float.IsNaN(w) || w <= 0) continue;
            probability += w / total;
            if(r <= probability) return i;
           
        }
        // Reached when no weight is positive, or when rounding leaves the last running share just
        // below r.
        return -1;
    }

    [System.Serializable]
    public struct AgeGroup
    {
        public int index;
        public string ageRangeName;
        public float severeCaseRiskProbability;
        public AgeGroup(int index, string ageRangeName, float severeCaseRiskProbability)
        {
            this.index = index;
            this.ageRangeName = ageRangeName;
            this.severeCaseRiskProbability = severeCaseRiskProbability;
        }
    }
}
