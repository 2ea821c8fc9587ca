/*
 * Building type with only the base behaviour, used for supermarkets.
 */
using UnityEngine;

public class House_Supermarket : House_Base
{
}
