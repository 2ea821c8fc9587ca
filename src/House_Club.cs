/*
 * Building type with only the base behaviour, used for clubs.
 */
using UnityEngine;

public class House_Club : House_Base
{
}
