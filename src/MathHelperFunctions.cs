using UnityEngine;

public class MathHelperFunctions
{
    /// <summary>
    /// Read as: map a value in range minA-maxA (where it is between 0 and 1), to a new range minB and maxB.
    /// So for example a value of 1 would correspond to maxB.
    /// </summary>
    public static float MapRange(float value, float minB, float maxB, float minA = 0, float maxA = 1)
    {
        // Example: value 0.5 with minB 2 and maxB 4 gives 3. Values outside minA..maxA
        // extrapolate, and minA equal to maxA divides by zero.
        return minB + (maxB - minB) / (maxA - minA) * (value - minA);
    }

    public static bool PlanePlaneIntersection(Plane p1, Plane p2, out Vector3 outputPoint, out Vector3 outputDirection, float epsilon = 0.00005f)
    {
        Vector3 lineVector = Vector3.Cross(p1.normal, p2.normal);
        float sqrMagnitude = lineVector.sqrMagnitude;
        // Near-parallel planes are rejected, because sqrMagnitude is the divisor below and a tiny
        // value makes the point blow up.
        if (sqrMagnitude != 0 && sqrMagnitude > epsilon)
        {
            Vector3 p1Offset = Vector3.Cross(lineVector, p2.normal) * p1.distance;
            Vector3 p2Offset = Vector3.Cross(p1.normal, lineVector) * p2.distance;
            outputPoint = p1Offset + p2Offset;
            // This gives a point on both planes, using Unity's plane form where a dot product with
            // the normal plus the distance equals zero.
            outputPoint /= sqrMagnitude;
            outputDirection = lineVector;
            return true;
        }
        else
        {
            outputPoint = Vector3.zero;
            outputDirection = Vector3.zero;
            return false;
        }
    }
    /// <summary>
    /// Clamps the P point to the finite line segment defined by A and B
    /// </summary>
    public static Vector3 GetClosestPointOnLineSegment(Vector3 A, Vector3 B, Vector3 P)
    {
        Vector3 AP = P - A;       //Vector from A to P   
        Vector3 AB = B - A;       //Vector from A to B  

        float magnitudeAB = AB.sqrMagnitude;     //Magnitude of AB vector (it's length squared)     
        float ABAPproduct = Vector3.Dot(AP, AB);    //The DOT product of a_to_p and a_to_b     
        // When A equals B this divides by zero, and the resulting NaN fails both comparisons
        // below.
        float distance = ABAPproduct / magnitudeAB; //The normalized "distance" from a to your closest point  

        if (distance < 0)     //Check if P projection is over vectorAB     
        {
            return A;
        }
        else if (distance > 1)
        {
            return B;
        }
        else
        {
            return A + AB * distance;
        }
    }

    public static bool LinePlaneIntersection(out Vector3 intersection,
        Vector3 linePoint,
        Vector3 lineVec,
        Vector3 planeNormal,
        Vector3 planePoint)
    {
        intersection = Vector3.zero;
        float length;
        float dotNumerator;
        float dotDenominator;
        Vector3 vector;

        // This form of the line parameter assumes lineVec is unit length. SetVectorLength then
        // rescales the normalized lineVec by that value.
        dotNumerator = Vector3.Dot((planePoint - linePoint), planeNormal);
        dotDenominator = Vector3.Dot(lineVec, planeNormal);

        // A denominator of exactly 0 means the line is parallel, and intersection stays zero.
        if (dotDenominator != 0.0f)
        {
            length = dotNumerator / dotDenominator;
            vector = SetVectorLength(lineVec, length);
            intersection = linePoint + vector;

            return true;
        }
        return false;
    }

    public static Vector3 SetVectorLength(Vector3 vector, float size)
    {
        Vector3 vectorNormalized = Vector3.Normalize(vector);
        return vectorNormalized *= size;
    }
}
