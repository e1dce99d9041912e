/*
 * Module variant for floating sections. On enable it either restores the shared final orientation
 * or, unless the tutorial is showing, gives the module a random yaw. The final orientation applies
 * once the zone-change count reaches one less than the configured total. While hardcore mode runs
 * outside the roofs zone, the module keeps spinning every frame.
 */
using UnityEngine;

public class FlyModule : Module {
	
	public override void EnableModule(Module _previousModule, Vector3 _attachPosition, Module.CORNER_TYPE _corner, bool _generateObstacles, Preset _noRandomPreset)
	{
		base.EnableModule(_previousModule, _attachPosition, _corner, _generateObstacles, _noRandomPreset);

		// Runs after the base call, so it replaces the forward direction that base.EnableModule
		// set.
		if (GameDirector.totalModulesToChangeZone >= GameDirector.Instance.modulesToChangeZone.currentValue-1)
		{
			Debug.LogWarning("RESTORE FORWARD DIRECTION: " + ModulesManager.specialFinalModuleOrientation + " Module: " + name + " " + GameDirector.totalModulesToChangeZone);
			transform.forward = ModulesManager.specialFinalModuleOrientation;
		}
        else if (!Blackboard.Instance.showTutorial)
		{
			transform.Rotate(new Vector3(0,Random.Range(0f, 360f),0));
		}
	}

    private void Update()
    {
		// rotate modules only if the floor are floating...
        if (GameDirector.Instance.lastModule != null
        && GameDirector.Instance.lastModule.transitionZone != ModulesManager.ZONE.ROOFS
        && GameMode.Instance.HardcoreMode
        && GameDirector.totalModulesToChangeZone > 0)
        {
            // Turns 1.5 degrees per frame scaled by timeScale, so the speed depends on frame rate
            // and stops while time is paused.
            transform.Rotate(Vector3.up * 1.5f * Time.timeScale);
        }
    }
}
