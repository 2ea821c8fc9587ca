/*
 * Adds nothing to the base state and sets no building on entry.
 */
using UnityEngine;

public class FactoryState : AgentBaseState
{
}
