// Stand-in for the EasyFont text plug-in: a text mesh component that holds its text.
using UnityEngine;

public class EasyFontTextMesh : MonoBehaviour
{
	public string Text = "";
}
