/*
 * ScriptableObject asset type holding one string field and one int field.
 */
using UnityEngine;

public class ScriptableTest : ScriptableObject {

	public string prueba;
	public int pepe;
}
