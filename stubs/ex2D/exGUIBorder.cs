// Stand-in for the ex2D sprite plug-in: the asset that describes a sprite border.
using UnityEngine;

public class exGUIBorder : ScriptableObject
{
}
