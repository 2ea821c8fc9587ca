/*
 * Building type with only the base behaviour, used for homes.
 */
using UnityEngine;

public class House_Home : House_Base
{

}
