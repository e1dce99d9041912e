/*
 * Provides an on-screen debug panel for loading skins by hand through the SkinsManager singleton.
 * Start subscribes to the bundle download and progress events and initializes the manager on the
 * renderer's parent. The first "Next" press starts the download. When the download finishes,
 * elementsDefinition is filled, and later presses step through it, loading each entry as a skin.
 * Every GUI pass draws the progress text and the active shader name.
 */
using UnityEngine;
using System.Collections.Generic;

public class AssetBundleTester : MonoBehaviour {
	
	public Renderer playerRenderer;
	public ProceduralMaterial[] materials;
	public SkinsManager.ElementDefinition[] elementsDefinition;
	//---
	public Texture2D normal;
	public Texture2D diffuse;
	public Texture2D control;
	
	public int mask;
	
	public Shader shader;
	//---
	
	int index = 0;
	
	Texture2D texture;
	
	Material currentMaterial;
	
	string percent = "0";
	
	bool bodyMode = true;

	// Use this for initialization
	void Start () {
		
		SkinsManager.Instance.BundleDownloadedEvent += BundlwDownloaded;
		SkinsManager.Instance.BundleDownloadedStatusChange += ProgressHandler;
		
		SkinsManager.Instance.Initialize(playerRenderer.transform.parent, false);
			
	}
	
	/// <summary>
	/// Removes both handlers so the singleton does not call back into a destroyed tester; removing
	/// the download handler again after BundlwDownloaded already did so is harmless in C#.
	/// </summary>
	void OnDestroy()
	{
		SkinsManager.Instance.BundleDownloadedEvent -= BundlwDownloaded;
		SkinsManager.Instance.BundleDownloadedStatusChange -= ProgressHandler;
	}
	
	/// <summary>
	/// Keeps the diffuse, normal and control textures of the player's shared material; a slot
	/// holding no Texture2D gives null through the as cast.
	/// </summary>
	void Awake()
	{
		diffuse = playerRenderer.sharedMaterial.GetTexture("_MainTex") as Texture2D; 
    	normal = playerRenderer.sharedMaterial.GetTexture("_BumpMap") as Texture2D;
		control = playerRenderer.sharedMaterial.GetTexture("_Control") as Texture2D;
	}
	
	void BundlwDownloaded(AssetBundle _bundle)
	{
		percent = "Downloaded";
		
		// Materials are added first and substances after them, so the lower indices of
		// elementsDefinition are material elements.
		List<SkinsManager.ElementDefinition> listOfCombined = new List<SkinsManager.ElementDefinition>();
		
		SkinsManager.ElementDefinition[] materialsCollection = SkinsManager.Instance.GetElementsFromCollection(SkinsManager.ElementType.MATERIAL);
		listOfCombined.AddRange(materialsCollection);
		
		SkinsManager.ElementDefinition[] substanceCollection = SkinsManager.Instance.GetElementsFromCollection(SkinsManager.ElementType.SUBSTANCE);
		listOfCombined.AddRange(substanceCollection);
		
		elementsDefinition = listOfCombined.ToArray();
		
		// Unsubscribes itself so the list is built once; the progress handler stays attached until
		// OnDestroy.
		SkinsManager.Instance.BundleDownloadedEvent -= BundlwDownloaded;
	}

	void ProgressHandler(float _progress)
	{
		percent = _progress.ToString();
	}
	
	void OnGUI()
	{
		GUILayout.BeginHorizontal();
		
		// Without a bundle the press only starts the download and leaves index alone. With a
		// bundle it loads the element at index, then advances and wraps: with three elements and
		// index 2, element 2 loads and index becomes 0.
		if(GUILayout.Button("Next: " + index))
		{
			if(SkinsManager.Instance.GetAssetBundle() == null)
			{
				SkinsManager.Instance.DownloadAssetBundle(Blackboard.Instance.GetAssetBundleCompleteUrl(), Blackboard.Instance.bundleVersionNumber);
			}
			else
			{				
				SkinsManager.Instance.LoadSkin(elementsDefinition[index].name, bodyMode);
				
				index++;
				
				if(index >= elementsDefinition.Length)
				{
					index = 0;
				}
			}
		}
		
		// Steps back before loading, so the label shows the index that will load; at index 0 the
		// press does nothing and does not wrap.
		if(GUILayout.Button("Previous: " + (index-1)))
		{
			if(index > 0)
			{
				index--;

				SkinsManager.Instance.LoadSkin(elementsDefinition[index].name, bodyMode);
			}
		}
		
		GUILayout.EndHorizontal();
		
		if(materials.Length > 0 && GUILayout.Button(materials[0].name))
		{	
			SkinsManager.Instance.LoadSkin(materials[0].name, true);
		}
		
		if(materials.Length > 5 && GUILayout.Button(materials[5].name))
		{
			SkinsManager.Instance.LoadSkin(materials[5].name, true);
		}
		
		// The armor buttons and the body-mode toggle appear only once the element list has
		// entries; bodyMode is passed to the Next and Previous loads.
		if(elementsDefinition.Length > 0)
		{
			GUILayout.BeginHorizontal();
			
			if(GUILayout.Button("Armor1"))
			{
				SkinsManager.Instance.LoadArmor("Armor1");
			}
			
			if(GUILayout.Button("Armor2"))
			{
				SkinsManager.Instance.LoadArmor("Armor2");
			}
			
			if(GUILayout.Button("Armor3"))
			{
				SkinsManager.Instance.LoadArmor("Armor3");
			}
			
			if(GUILayout.Button("Armor4"))
			{
				SkinsManager.Instance.LoadArmor("Armor4");
			}
			
			if(GUILayout.Button("Armor5"))
			{
				SkinsManager.Instance.LoadArmor("Armor5");
			}
			
			bodyMode = GUILayout.Toggle(bodyMode,"BodyMode");
			
			GUILayout.EndHorizontal();
		}
		
		if(GUILayout.Button("Reset Armor Skin"))
		{
			SkinsManager.Instance.ResetArmorSkin();
		}
		
		if(GUILayout.Button("Reset Body Skin"))
		{
			SkinsManager.Instance.ResetBodySkin();
		}
		
		if(GUILayout.Button("Remove armor"))
		{
			SkinsManager.Instance.RemoveArmor();
		}
		
		GUILayout.Label(SkinsManager.Instance.GetRenderer(SkinsManager.Instance.robotTransform).sharedMaterial.shader.name);
		
		GUILayout.Space(30f);
		GUILayout.Label(percent);
		
		if(playerRenderer.sharedMaterial != null)
		{
			GUILayout.Label(playerRenderer.sharedMaterial.mainTexture);
		}
	}
	
	void SetCurrentMaterial(Material _newMaterial)
	{
		Renderer rend = playerRenderer;
		rend.sharedMaterial = _newMaterial;
		
		currentMaterial = rend.material;
	}
}
