/*
 * Building type with only the base behaviour, used for factories.
 */
using UnityEngine;

public class House_Factory : House_Base
{
}
