/*
 * Building type with only the base behaviour, used for restaurants.
 */
using UnityEngine;

public class House_Restaurant : House_Base
{
}
