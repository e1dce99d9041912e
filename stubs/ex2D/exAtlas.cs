// Stand-in for the ex2D sprite plug-in: the atlas asset and its named elements.
using System;
using UnityEngine;

public class exAtlas : ScriptableObject
{
	[Serializable]
	public class Element
	{
		public string name;
	}

	public Element[] elements = new Element[0];

	/// <summary>-1 when no element has that name.</summary>
	public int GetIndexByName(string _name)
	{
		if (elements == null)
			return -1;

		for (int i = 0; i < elements.Length; i++)
		{
			if (elements[i] != null && elements[i].name == _name)
				return i;
		}
		return -1;
	}
}
