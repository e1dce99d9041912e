// Stand-in for the ex2D sprite plug-in: the component that plays sprite animations by name. Nothing
// is drawn here, so there are no frames to step.
using UnityEngine;

public class exSpriteAnimation : MonoBehaviour
{
	public void Play(string _name)
	{
	}

	public void Stop()
	{
	}
}
