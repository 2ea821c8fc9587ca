/*
 * Building type with only the base behaviour, used for schools.
 */
using UnityEngine;

public class House_School : House_Base
{
}
