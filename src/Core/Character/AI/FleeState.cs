/*
 * Empty serializable class; unlike the other AI states it derives from no FSMState.
 */
using System;
using FSM;
using UnityEngine;


namespace Core.Character.AI
{
	[Serializable]
	public class FleeState
	{
	}
}
