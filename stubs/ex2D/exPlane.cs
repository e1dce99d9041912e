// Stand-in for the ex2D sprite plug-in: the base of its 2D planes (size, anchor, mesh filter).
using UnityEngine;

public class exPlane : MonoBehaviour
{
	public enum Anchor
	{
		UPPER_LEFT,
		UPPER_CENTER,
		UPPER_RIGHT,
		MIDDLE_LEFT,
		MIDDLE_CENTER,
		MIDDLE_RIGHT,
		LOWER_LEFT,
		LOWER_CENTER,
		LOWER_RIGHT
	}

	public Anchor anchor = Anchor.MIDDLE_CENTER;
	public float width;
	public float height;

	private MeshFilter cachedMeshFilter;

	public MeshFilter meshFilter
	{
		get
		{
			if (cachedMeshFilter == null)
			{
				cachedMeshFilter = GetComponent<MeshFilter>();
				if (cachedMeshFilter == null)
					cachedMeshFilter = gameObject.AddComponent<MeshFilter>();
			}
			return cachedMeshFilter;
		}
	}

	/// <summary>
	/// Nothing is drawn here, so there is no mesh to rebuild.
	/// </summary>
	public virtual void ForceUpdateMesh(Mesh _mesh)
	{
	}
}
