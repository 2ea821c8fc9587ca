/*
 * Building type with only the base behaviour, used for stores.
 */
using UnityEngine;

public class House_Store : House_Base
{
}
