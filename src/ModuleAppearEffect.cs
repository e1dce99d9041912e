/*
 * Plays a dissolve-in effect on every renderer under this object each time it is enabled. Awake
 * records each renderer's material with its shader and main texture. OnEnable swaps known shaders
 * for the effect shaders and sets the mask, colour and an _echoMix of 1. Update then lowers
 * _echoMix until it drops below 0.2, restores the recorded shader and texture, and stops.
 */
using UnityEngine;
using System.Collections.Generic;

public class ModuleAppearEffect : MonoBehaviour {

	public Material materialShaderOnAppear;
	public Material materialShaderOnAppearReflective;
	public Material materialShaderOnAppearTransparentReflective;
	public Texture2D alphaTextureMask;
	public Color disolveColor;

	private List<Shader> originalShaders = new List<Shader>();

	private List<Texture> originalTextures = new List<Texture>();

	private List<Material> materialsToChange = new List<Material>();

	private bool enableColorAnim = false;

	/// <summary>
	/// The three lists are filled in parallel, so index i in each refers to the same renderer;
	/// renderer.material gives each renderer its own material instance rather than the shared
	/// asset.
	/// </summary>
	private void Awake() {
		foreach(Renderer renderer in GetComponentsInChildren<Renderer>())
		{
			originalShaders.Add(renderer.material.shader);
			originalTextures.Add(renderer.material.HasProperty("_MainTex") ? renderer.material.mainTexture : null);
			materialsToChange.Add(renderer.material);
		}
	}
	// Use this for initialization
	void OnEnable () {

		enableColorAnim = true;

		foreach(Material material in materialsToChange)
		{
			if(material.shader.name == "Mobile/Unlit (Supports Lightmap)")
			{
				material.shader = materialShaderOnAppear.shader;
			}else if(material.shader.name == "Bravo/Transparent/Cubemap (unlit)")
			{
				material.shader = materialShaderOnAppearTransparentReflective.shader;
				// The transparent reflective swap clears the main texture; it is put back
				// from the copy captured in Awake when the shader is restored.
				material.mainTexture = null;
			}else if(material.shader.name == "Bravo/Reflective (unlit)"){
				material.shader = materialShaderOnAppearReflective.shader;
			}
			// These properties are set on every material, including one whose shader matched none
			// of the names above.
			material.SetTexture("_mask", alphaTextureMask);
			material.SetFloat("_echoMix", 1);
			material.SetColor("_echoBurnColor", disolveColor);
		}
	}

	// Update is called once per frame
	void Update () {
		if(enableColorAnim)
		{
			for(int i = 0; i < materialsToChange.Count;i++)
			{
				// _echoMix moves toward -0.3 at 0.5 per second, but the restore below fires first:
				// starting from 1 it passes 0.2 after about 1.6 seconds.
				float value = Mathf.MoveTowards(materialsToChange[i].GetFloat("_echoMix"), -0.3f, Time.deltaTime * 0.5f);
				materialsToChange[i].SetFloat("_echoMix", value);

				if(materialsToChange[i].GetFloat("_echoMix") < 0.2f)
				{
					materialsToChange[i].shader = originalShaders[i];
					if(originalTextures[i] != null)
						materialsToChange[i].mainTexture = originalTextures[i];
					// The flag is shared, so the animation stops for all materials once any one
					// passes 0.2 and this loop finishes.
					enableColorAnim = false;
				}
			}
		}
	}
}
