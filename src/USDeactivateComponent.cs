/*
 * Sets every listed component's enabled flag to the chosen value when the sequencer fires,
 * remembering each previous value so that StopEvent and UndoEvent can restore them.
 */
using UnityEngine;
using System;

[USequencerEvent("Object/Toggle Components")]
public class USDeactivateComponent : USEventBase
{
	public Behaviour[] components;
	public bool enable;
	private bool[] prevEnable;
	
	public override void FireEvent()
	{
		prevEnable = new bool[components.Length];
		
		int i = 0;
		foreach(Behaviour c in components)
		{
			if(c != null)
			{
				prevEnable[i] = c.enabled;
				c.enabled = enable;
			}
			
			// The index advances even for null entries, so prevEnable stays aligned with
			// components.
			i++;
		}
	}
	
	public override void ProcessEvent(float deltaTime)
	{
	}

	public override void StopEvent()
	{
		UndoEvent();
	}
	
	public override void UndoEvent()
	{
		int i = 0;
		
		if(prevEnable != null && components.Length > 0 && prevEnable.Length > 0)
		{
			foreach(Behaviour c in components)
			{
				if(c != null)
				{
					c.enabled = prevEnable[i];
				}
				
				i++;
			}
		}
	}
}
