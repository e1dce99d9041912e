/*
 * Controls how a robot looks: its body skin, an armor whose parts are attached to the robot's
 * bones, and the armor's own skin, all taken from a downloaded asset bundle that carries a JSON
 * catalog of named entries. The component lives as one persistent instance; Initialize binds it to
 * a robot and either moves the current look onto it in game mode or, in menu mode, restores the
 * saved choices once the bundle is loaded. LoadSkin and LoadArmor look names up in the catalog,
 * load assets by naming convention and pass them to the Change methods. Those methods share cached
 * body and armor textures, masks and the current skin, armor and parts. An armor must be attached
 * before its skin is applied, and ChangeArmor re-applies the body skin because the armor brings
 * its own body textures.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using JsonFx.Json;

public class SkinsManager : MonoBehaviour {

	/// <summary>
	/// One catalog entry, filled from the bundle's JSON "MainAsset" through its public fields; name
	/// is the key that every lookup in this class matches exactly.
	/// </summary>
	[System.Serializable]
	public class ElementDefinition
	{
		public string name;
		public string category;
		public ElementType type;
		/// <summary>
		/// The only use of price here is ordering: both GetElementsFromCollection overloads sort by
		/// it.
		/// </summary>
		public float price;
		public RunbotSaveGame.COIN_TYPES moneyType;
		public int rank;
		public string improvementId;
		public float improvementValue;
		
		/// <summary>
		/// -1 marks a value as not set: ChangeArmorSkin(ProceduralMaterial) only pushes a value
		/// into the substance when it differs from -1, so an entry that omits these keeps the
		/// substance's own defaults.
		/// </summary>
		public float changeTextureLuminosity = -1;
		public float changeTextureColor = -1;
		public float changeTextureSaturation = -1;
		
		public ElementDefinition(){}
		public override string ToString() {
			return string.Format("[" + name + "] Type: " + type);
		}
	}
	
	/// <summary>
	/// LoadSkin accepts only MATERIAL and SUBSTANCE entries, LoadArmor only ARMOR, and
	/// GetCollectionForAssetBundle tags shaders as SHADER.
	/// </summary>
	public enum ElementType
	{
		SUBSTANCE, ARMOR, MATERIAL, CATEGORY, THUMBNAIL, TEXTURE, SHADER, GAMEOBJECT
	}
	
	public string armorPartsCategoryName;
	
	public string[] categoriesFolder;
	
	/// <summary>
	/// Root that is searched for the SkinnedMeshRenderer wearing the body skin and for the bones
	/// that armor parts attach to; every Initialize call that is not disabled replaces it.
	/// </summary>
	public Transform robotTransform;
	/// <summary>
	/// Each Change and Recycle method picks gameShader when gameMode is set and menuShader
	/// otherwise; Start swaps menuShader for lowQualityShader on the low quality setting.
	/// </summary>
	public Shader gameShader;
	public Shader menuShader;
	public Shader lowQualityShader;
	
	/// <summary>
	/// When set, Initialize returns at once and leaves the robot untouched.
	/// </summary>
	public bool disableSkinsManager;
	
	public ProceduralMaterial referenceSubstance;
        
    /// <summary>
    /// Set only when a download finishes without error; while it is null, LoadSkin, LoadArmor and
    /// LoadThumbnail log and return.
    /// </summary>
    private AssetBundle assetBundle;
    
    public bool gameMode = false;
    
    /// <summary>
    /// Awake forces this false in players that are neither the editor nor a debug build.
    /// </summary>
    public bool debudMode;
    
    /// <summary>
    /// Catalog of entries; it is replaced wholesale by the bundle's JSON when a download succeeds.
    /// </summary>
    [SerializeField]
    public List<ElementDefinition> collection = new List<ElementDefinition>();       
    
    /// <summary>
    /// Runtime-only list filled by AddElementToCollection; the object is added on every call, even
    /// when an entry with that name already exists.
    /// </summary>
    [System.NonSerialized]
    public List<UnityEngine.Object> assets = new List<UnityEngine.Object>();
    
    [HideInInspector]
    public string bundleQuality;
    
	/// <summary>
	/// True while a download coroutine runs, so further DownloadAssetBundle calls are ignored; it
	/// is cleared when the request finishes, before the error or success handling.
	/// </summary>
	private bool isDownloading = false;

	/// <summary>
	/// Resource names for Resources.Load; DEFAULT_MATERIAL also means "no custom skin" to LoadSkin
	/// and SaveCurrentCustomization.
	/// </summary>
	public static readonly string DEFAULT_MATERIAL = "RobotCyborgMenu";
	public static readonly string DEFAULT_MATERIAL_GAME = "RobotCyborgGame";
    public static readonly string DEFAULT_DIFFUSE_SD = "Robot1_DF_SD";
    public static readonly string DEFAULT_DIFFUSE_HD = "Robot1_DF_HD";

	/// <summary>
	/// Holds the renderer's own material instance, not the asset passed to the setter, so its name
	/// carries the "(Instance)" suffix that other methods strip before comparing.
	/// </summary>
	private Material currentSkin;
    public Material CurrentSkin {
        get {
			return currentSkin;
		}
		private set {
			bool skinChanged = true;
			if(currentSkin != null) {
				// PreCleanSkin runs on the old skin before the name test, so its textures are
				// unloaded even when the same skin is set again.
				PreCleanSkin(currentSkin);
				// Material names are compared without the "(Instance)" suffix, so an instance
				// matches its bare asset name and does not count as a change.
				if(currentSkin.name.Replace("(Instance)", string.Empty).Trim() == value.name.Replace("(Instance)", string.Empty).Trim()) {
					skinChanged = false;
				}
			} else {
				// On the first assignment there is no previous skin, so the new asset is not
				// unloaded.
				skinChanged = false;
			}
			
			Renderer currentRenderer = GetRenderer(robotTransform);    
			// Assigning sharedMaterial and then reading material makes Unity return a per-renderer
			// copy; that copy is stored, which leaves the passed asset free to be unloaded by
			// PostCleanSkin.
			currentRenderer.sharedMaterial = value;
			currentSkin = currentRenderer.material;

			// PostCleanSkin unloads the source asset only when a different skin replaced an
			// existing one.
			if(skinChanged) {
				PostCleanSkin(value);
			}
		}
    }
	
	private Material currentArmorSkin;
	public Material CurrentArmorSkin
	{
		get
		{
			// With no armor skin the getter loads the default menu material, so callers that test
			// CurrentArmorSkin for null get that default whenever the resource exists.
			if(currentArmorSkin == null)
			{
				return Resources.Load(DEFAULT_MATERIAL) as Material;
			}
			
			return currentArmorSkin;
		}
		private set
		{
			if(value == null)
			{
				// Null only clears the field: no cleanup runs and no renderer is touched.
				// RemoveArmor relies on this.
				currentArmorSkin = null;
			}
			else
			{
				bool skinChanged = true;
				if(currentArmorSkin != null) {
					PreCleanSkin(currentArmorSkin);
					if(currentArmorSkin.name.Replace("(Instance)", string.Empty).Trim() == value.name.Replace("(Instance)", string.Empty).Trim()) {
						skinChanged = false;
					}
				} else {
					skinChanged = false;
				}
				
				// Requires at least one attached armor part, so an armor has to be attached
				// before its skin is set.
				Renderer currentRenderer = null;
				foreach (GameObject part in currentArmorParts) {
					if(part != null) {
						currentRenderer = part.renderer;
						break;
					}
				}
				// Only the first non-null part's renderer produces the stored instance;
				// ApplyMaterialToArmorParts then puts that one instance on every part.
				currentRenderer.sharedMaterial = value;
				currentArmorSkin = currentRenderer.material;

				if(skinChanged) {
					PostCleanSkin(value);
				}
			}
		}
	}
	
	/// <summary>
	/// Holds the armor prefab from the bundle, not the instantiated copy. Its name, e.g. "Armor3",
	/// feeds GetArmorMask and GetBodyMask, and RecycleArmor instantiates from it again.
	/// </summary>
	private GameObject currentArmor;
	public GameObject CurrentArmor
	{
		get
		{
			return currentArmor;
		}
		private set
		{
			currentArmor = value;
		}
	}
    
	/// <summary>
	/// Children of the instantiated armor that were moved onto robot bones. The array is resized to
	/// the armor's child count on attach and set to null by RemoveArmor, and null entries are
	/// skipped by every loop.
	/// </summary>
	private GameObject[] currentArmorParts = new GameObject[10];
    
	/// <summary>
	/// Kept between calls so that a later skin change on the same armor reuses the armor's diffuse,
	/// normal and control textures; the body fields below do the same for the body.
	/// </summary>
	private Texture2D armorDiffuse;
    private Texture2D armorNormal;
    private Texture2D armorControl;
    
    /// <summary>
    /// Value for the substance mask selectors, taken from GetArmorMask; bodyMask comes from
    /// GetBodyMask and is 0 without armor.
    /// </summary>
    private int armorMask;
    
    /// <summary>
    /// Set by ChangeBodySkin(Material, ProceduralMaterial) for a "Special" body material and
    /// cleared by a procedural body skin; ChangeArmor prefers it over the current armor skin.
    /// </summary>
    private ProceduralMaterial specialArmorSubstance = null;
    
    private Texture2D bodyDiffuse;
    private Texture2D bodyNormal;
    private Texture2D bodyControl;
    
    private int bodyMask;
    
    /// <summary>
    /// Set once FirstTimeInitialization has run with a robot. It stays false while robotTransform
    /// is null, so the set-up is tried again on the next Initialize.
    /// </summary>
    private bool firstTime;
	
    public delegate void BundleDownloadedHandler( AssetBundle _bundle );
    public event BundleDownloadedHandler BundleDownloadedEvent;
    
    public delegate void BundleDownloadStatus( float _progress );
    public event BundleDownloadStatus BundleDownloadedStatusChange;
    
    public delegate void BundleDownloadErrorHandler();
    public event BundleDownloadErrorHandler BundleDownloadError;
    
    private static SkinsManager instance = null;
    /// <summary>
    /// Instantiates the "SkinsManager" prefab from Resources when no instance exists; the new
    /// object's Awake also stores itself in instance.
    /// </summary>
    public static SkinsManager Instance {
        get {
            if (instance == null) {
                instance = ((GameObject)GameObject.Instantiate(Resources.Load("SkinsManager"))).GetComponent<SkinsManager>();
            }
            if (instance == null) {
                Debug.LogError("You must create a GameObject with Blackboard script attached to the scene");
            }
            return instance;
        }
    }	
    /// <summary>
    /// Registers this component as the singleton, keeps it across scene loads, and applies the
    /// default body textures when a robotTransform is already assigned.
    /// </summary>
    public void Awake()
    {
        instance = this;
        DontDestroyOnLoad(instance.gameObject);        
        FirstTimeInitialization();
        
        if(!Application.isEditor && !Debug.isDebugBuild)
            debudMode = false;
    }
    
    /// <summary>
    /// Runs after Awake, so only shader assignments made from here on use the low quality shader.
    /// </summary>
    void Start()
    {
        if(QualitySettingsConfigurator.Instance.currentQualitySetting == QualitySettingsConfigurator.Quality.Low)
        {
            menuShader = lowQualityShader;
        }
    }
    
    /// <summary>
    /// Keeps the robot's current normal and control maps but replaces the diffuse with the default
    /// SD texture, since IsHD returns false. It goes through ChangeBodySkin so that the stored body
    /// textures and mask (0 without armor) are set before the skin is reapplied.
    /// </summary>
    private void FirstTimeInitialization()
    {
        Debug.Log("FirstTimeInitialization");
        if(firstTime)
            return;
        
        if(robotTransform != null)
        {
            firstTime = true;
            Material currentMaterial = GetRenderer(robotTransform).sharedMaterial;
            Texture2D diffuse = null;
            if(IsHD())
            {
                diffuse = Resources.Load(DEFAULT_DIFFUSE_HD) as Texture2D;
            }
            else 
            {
                diffuse = Resources.Load(DEFAULT_DIFFUSE_SD) as Texture2D;
            }
            
            Texture2D normal = currentMaterial.GetTexture("_BumpMap") as Texture2D;
            Texture2D control = currentMaterial.GetTexture("_Control") as Texture2D;
            
            ChangeBodySkin(currentMaterial, diffuse, normal, control);
            
            Debug.Log("End of FirstTimeInitialization");
        }
    }
    
    void OnDestroy()
    {
        instance = null;
    }

    void Update() {
    }

    
    /// <summary>
    /// Adds a CATEGORY entry only when no entry of any type has that name.
    /// </summary>
    public void AddCategory(string _name)
    {
        ElementDefinition ed = GetElementFromCollection(_name);
        if(ed == null)
        {
            ed = new ElementDefinition();
            ed.type = ElementType.CATEGORY;
            ed.name = _name;
            collection.Add(ed);
        }
    }
    /// <summary>
    /// Same filter as GetElementsFromCollection(ElementType), but in catalog order; the result is
    /// never null and is empty when nothing matches.
    /// </summary>
    public List<ElementDefinition> GetSubCollection(ElementType _type) {
        List<ElementDefinition> subCollection = new List<ElementDefinition>();
        
        foreach (ElementDefinition ed in collection) {
            if(ed.type == _type)
                subCollection.Add(ed);    
        }
        
        return subCollection;
    }

    /// <summary>
    /// The lookup uses the full object name, but a new entry stores the name cut at the first dot:
    /// "Skin01.mat" becomes "Skin01", and a name without a dot is kept unchanged.
    /// </summary>
    public ElementDefinition AddElementToCollection(UnityEngine.Object _element, ElementType _type, string _category = "")
    {
        assets.Add(_element);
        ElementDefinition ed = GetElementFromCollection(_element.name);
        
        if(ed == null)
        {
            ed = new ElementDefinition();
        
            string name = _element.name;
            int index = name.IndexOf('.');
            if (index != -1) {
                name = name.Substring(0, index);
            }
            
            ed.category = _category;
            ed.name = name;
            ed.type = _type;
            
            collection.Add(ed);
        }
        
        return ed;
    }
    
    /// <summary>
    /// Writes the catalog as a JSON array of entries with their public fields;
    /// GetCollectionFromJson reads the same shape back.
    /// </summary>
    public string GetJsonFromCollection() {
        return JsonWriter.Serialize(collection);
    }
    
    /// <summary>
    /// Expects a JSON array of entry objects and returns a new list built from it.
    /// </summary>
    public List<ElementDefinition> GetCollectionFromJson(string _newCollection) {
        
        ElementDefinition[] ar = JsonReader.Deserialize(_newCollection, typeof(ElementDefinition[])) as ElementDefinition[];
        Debug.Log("DESERIALIZE: " + ar.Length);
        return new List<ElementDefinition>(ar);
    }

    /// <summary>
    /// Registers both shaders as SHADER entries and adds the main asset last, so the returned array
    /// holds every asset gathered so far followed by _mainAsset.
    /// </summary>
    public UnityEngine.Object[] GetCollectionForAssetBundle(UnityEngine.Object _mainAsset)
    {
        AddElementToCollection(gameShader, ElementType.SHADER);
        AddElementToCollection(menuShader, ElementType.SHADER);
        
        assets.Add(_mainAsset);
        
        return assets.ToArray();
    }
    
    /// <summary>
    /// Linear search by exact name. The first match wins when names repeat, and the result is null
    /// when the catalog is null or has no match.
    /// </summary>
    public ElementDefinition GetElementFromCollection(string _name) {
        
        ElementDefinition ee = null;
        
        if(collection == null)
            return ee;
        
        foreach (ElementDefinition element in collection) {
            if(element.name == _name) {
                ee = element;
                break;
            }
        }
        
        return ee;
    }

    /// <summary>
    /// Returns null when the catalog itself is null, and an empty array when it has no entry of
    /// this type.
    /// </summary>
    public ElementDefinition[] GetElementsFromCollection(ElementType _type) {
        
        List<ElementDefinition> elements = new List<ElementDefinition>();
        
        if(collection == null)
            return null;
        
        foreach (ElementDefinition element in collection) {
            if(element.type == _type)
                elements.Add(element);
        }

        // Sorts by price ascending. Prices are compared directly, so prices closer than 1, e.g.
        // 2.4 and 2.9, still keep their order.
        elements.Sort(delegate(ElementDefinition x, ElementDefinition y) {
            return x.price.CompareTo(y.price);
        });
        
        return elements.ToArray();
    }
    
    /// <summary>
    /// Returns null when the catalog is null or the category is null or empty; otherwise it returns
    /// the entries whose category equals the given one.
    /// </summary>
    public ElementDefinition[] GetElementsFromCollection(string _category) {
        
        List<ElementDefinition> elements = new List<ElementDefinition>();
        
        if(collection == null || string.IsNullOrEmpty(_category))
            return null;
        
        foreach (ElementDefinition element in collection) {
            if(element.category == _category)
                elements.Add(element);
        }

        elements.Sort(delegate(ElementDefinition x, ElementDefinition y) {
            return (int)(x.price - y.price);
        });
        
        return elements.ToArray();
    }
        
    /// <summary>
    /// Binds the manager to a robot. In game mode the current skin, armor parts and armor skin are
    /// moved onto the new robot without using the bundle. In menu mode saved choices are restored:
    /// by downloading the bundle when one is needed and missing, by reusing a loaded bundle, or
    /// otherwise by reapplying the current skin.
    /// </summary>
    public void Initialize( Transform _targetTransform, bool _gameMode ) {
        
        if(disableSkinsManager)
            return;
        
        robotTransform = _targetTransform;
        gameMode = _gameMode;
        
        if(_gameMode)
        {
            FirstTimeInitialization();
			
			RecycleSkin();
			RecycleArmor();
			if(CurrentArmor != null)
				RecycleArmorSkin();
        }
        else
        {
            FirstTimeInitialization();
            // A download starts only when something custom is saved. The handlers are added for
            // this download and removed again by BundleDownloaded or HandleBundleDownloadError.
            if (assetBundle == null && (!string.IsNullOrEmpty(Blackboard.Instance.saveData.currentBodySkin) || 
               !string.IsNullOrEmpty(Blackboard.Instance.saveData.currentArmorSkin) ||
               !string.IsNullOrEmpty(Blackboard.Instance.saveData.currentArmor))) {
               
                DownloadAssetBundle(Blackboard.Instance.GetAssetBundleCompleteUrl(), Blackboard.Instance.bundleVersionNumber);
                BundleDownloadedEvent += BundleDownloaded;   
                BundleDownloadError += HandleBundleDownloadError;   
                
            } else if(assetBundle != null) {
                BundleDownloaded(assetBundle);
				
            }
            //reset every time, even without a bundle, in case a skin was bought
			else if (assetBundle == null)
            {
				RecycleSkin();
			}

        }
        
    }
    
    /// <summary>
    /// Drops both handlers after a failed download, so a repeated Initialize does not subscribe
    /// them twice.
    /// </summary>
    private void HandleBundleDownloadError() {
        BundleDownloadedEvent -= BundleDownloaded;   
        BundleDownloadError -= HandleBundleDownloadError;   
    }
    
    /// <summary>
    /// Restores each saved choice in order: body skin, then armor, then armor skin. Armor skin
    /// needs an attached armor, and ChangeArmor re-applies the body skin with the armor's body
    /// textures. IsItemInUse returns true for a null name, so an empty saved slot only recycles
    /// what is current, just like one already on the robot.
    /// </summary>
    private void BundleDownloaded(AssetBundle _bundle) {

        // Removes itself first so it runs once per download; when called directly with an existing
        // bundle, the removal does nothing.
        BundleDownloadedEvent -= BundleDownloaded; 
        
        if (!Instance.IsItemInUse(Blackboard.Instance.saveData.currentBodySkin, true)) {
            LoadSkin(Blackboard.Instance.saveData.currentBodySkin, true);
        } else if(CurrentSkin != null) {
            RecycleSkin(); 
        }
        
        if (!Instance.IsItemInUse(Blackboard.Instance.saveData.currentArmor, false)) {
            LoadArmor(Blackboard.Instance.saveData.currentArmor);
        } else if(CurrentArmor != null) {
            RecycleArmor(); 
        }
        
        if (CurrentArmor != null) {
            if (!Instance.IsItemInUse(Blackboard.Instance.saveData.currentArmorSkin, false)) {
                LoadSkin(Blackboard.Instance.saveData.currentArmorSkin, false);
            } else if(CurrentArmorSkin != null) {
                RecycleArmorSkin(); 
            }
        }
        
        FreeResources();
    }
    
    /// <summary>
    /// Applies the catalog entry _skinName to the body or the armor. A MATERIAL is loaded by name,
    /// and a name containing "Special" also loads "&lt;name&gt;_Substance", e.g. "RedSpecial" and
    /// "RedSpecial_Substance". The armor uses that substance in place of the material when it
    /// loads; the body keeps it in specialArmorSubstance for the next armor change. A SUBSTANCE is
    /// loaded directly.
    /// </summary>
    public void LoadSkin(string _skinName, bool _body) {
        
        if(string.IsNullOrEmpty(_skinName))
        {
            return;
        }
        
        if(assetBundle == null)
        {
            Debug.LogError("[ERROR] You need to call first DownloadAssetBundle before calling this method");
            return;
        }
        
        if(CurrentSkin != null && _skinName == CurrentSkin.name) 
            return;
        
        // The default material is not a bundle entry, so this resets to the built-in material
        // instead.
        if (_skinName == DEFAULT_MATERIAL) {
            if (_body)
                ResetBodySkin();
            else
                ResetArmorSkin();
            
            return;
        }
        
        ElementDefinition ed = GetElementFromCollection(_skinName);
        if(ed != null) 
        {
            if(ed.type == ElementType.MATERIAL || ed.type == ElementType.SUBSTANCE) 
            {
                if(ed.type == ElementType.MATERIAL)
                {
                    Material material = assetBundle.Load(_skinName, typeof(Material)) as Material;
                    
                    ProceduralMaterial specialMaterial = null;
                    if(ed.name.Contains("Special"))
                        specialMaterial = SearchSubstance(ed.name + "_Substance");
                    
                    if(_body)
                        ChangeBodySkin(material, specialMaterial);
                    else
                    {
                        if(specialMaterial != null) {
                            ChangeArmorSkin(specialMaterial);    
                        } else {
                            ChangeArmorSkin(material);    
                        }
                    }
                }
                else if(ed.type == ElementType.SUBSTANCE)
                {
                    ProceduralMaterial material = SearchSubstance(_skinName);
                    if(_body)
                        ChangeBodySkin(material);
                    else
                        ChangeArmorSkin(material);
                }
            }
            else
            {
                Debug.LogError("[ERROR] " + _skinName + " is not of type MATERIAL or SUBSTANCE: " + ed.type);
            }
        } else {
            Debug.LogError("[ERROR] Element " + _skinName + " not found in the current collection");
        }
    }
    
    /// <summary>
    /// After logging, returns null when the bundle holds no procedural material with that name.
    /// </summary>
    private ProceduralMaterial SearchSubstance(string _name) {
        
        Debug.Log("SearchSubstance " + _name);
        
		ProceduralMaterial aux = assetBundle.Load(_name, typeof(ProceduralMaterial)) as ProceduralMaterial;
		if(aux == null) 
        {
			Debug.Log("couldnt instantiate material "+_name);	
		}
        
		return aux;
    }
    
    /// <summary>
    /// Loads the armor prefab and six textures found by name. For "Armor3" these are "Armor3_DF",
    /// "Armor3_NRM", "Armor3_Control", "Body_Armor3_DF", "Body_Armor3_NRM" and
    /// "Body_Armor3_Control". Missing textures come back as null and are passed on as null.
    /// </summary>
    public void LoadArmor(string _armorName) {
        
        if(string.IsNullOrEmpty(_armorName))
        {
            return;
        }
        
        if(assetBundle == null)
        {
            Debug.LogError("[ERROR] You need to call first DownloadAssetBundle before calling this method");
            return;
        }
        
        // Compares with the stored prefab name, so loading the armor already worn does nothing.
        if(CurrentArmor != null && _armorName == CurrentArmor.name) 
            return;
        
        ElementDefinition ed = GetElementFromCollection(_armorName);
        if(ed != null) 
        {
            if(ed.type == ElementType.ARMOR) 
            {
                GameObject armor = assetBundle.Load(_armorName, typeof(GameObject)) as GameObject;
                
                Texture2D diffuse = assetBundle.Load(armor.name + "_DF", typeof(Texture2D)) as Texture2D;
                Texture2D normal = assetBundle.Load(armor.name + "_NRM", typeof(Texture2D)) as Texture2D;
                Texture2D control = assetBundle.Load(armor.name + "_Control", typeof(Texture2D)) as Texture2D;
                
                Texture2D bodyDiffuse = assetBundle.Load("Body_" + armor.name + "_DF", typeof(Texture2D)) as Texture2D;
                Texture2D bodyNormal = assetBundle.Load("Body_" + armor.name + "_NRM", typeof(Texture2D)) as Texture2D;
                Texture2D bodyControl = assetBundle.Load("Body_" + armor.name + "_Control", typeof(Texture2D)) as Texture2D;
                
                ChangeArmor(armor, diffuse, normal, control, bodyDiffuse, bodyNormal, bodyControl);
            }
            else
            {
                Debug.LogError("[ERROR] " + _armorName + " is not of type armor: " + ed.type);
            }
        } else {
            Debug.LogError("[ERROR] Element " + _armorName + " not found in the current collection");
        }
    }
    
    /// <summary>
    /// Looks up "&lt;name&gt;_Thumbnail" in the bundle; the result is null when there is no such
    /// texture.
    /// </summary>
    public Texture2D LoadThumbnail(string _name) {                
        if (assetBundle == null) {
            Debug.LogError("[ERROR] You can not load a thumbnail if asset bundle if null");
            return null;
            
        }
        
        return assetBundle.Load(_name + "_Thumbnail") as Texture2D;
    }
    
    /// <summary>
    /// Writes the body or the armor skin, chosen by _bodyMode, and in both modes the armor into
    /// save data, logs an equip event for each, then saves the game. A skin that is absent or is
    /// the default material is stored as null, so BundleDownloaded later treats that slot as
    /// nothing to load.
    /// </summary>
    public void SaveCurrentCustomization(bool _bodyMode)
    {		
        if(_bodyMode) {
            // Saved names drop the "(Instance)" suffix so they match catalog names: "Chrome
            // (Instance)" is saved as "Chrome".
            if(CurrentSkin != null && CurrentSkin.name.Replace("(Instance)", string.Empty).Trim() != DEFAULT_MATERIAL) {
                Blackboard.Instance.saveData.currentBodySkin = CurrentSkin.name.Replace("(Instance)", string.Empty).Trim();
                
                // Only a non-default body skin advances the "CHANGE_SKIN" mission counter.
                BravoMissionManager.Instance.IncreaseValue("CHANGE_SKIN", 1);
                
                BravoAnalytics.Instance.LogGAEvent("Customization:Equip:Item Name:" + Blackboard.Instance.saveData.currentBodySkin + " BodySkin");
                BravoAnalytics.Instance.LogEventWithParameters("Customise Equip Item", new Dictionary<string, string>() {{"Item Name", Blackboard.Instance.saveData.currentBodySkin + "-BodySkin"},{"Item Type", "BodySkin"}}, false);
                
            } else {
                Blackboard.Instance.saveData.currentBodySkin = null;
                
                BravoAnalytics.Instance.LogGAEvent("Customization:Equip:Item Name:Default BodySkin");
                BravoAnalytics.Instance.LogEventWithParameters("Customise Equip Item", new Dictionary<string, string>() {{"Item Name", "DefaultBodySkin"},{"Item Type", "BodySkin"}}, false);
            }

        } else {
            if(CurrentArmorSkin != null && CurrentArmorSkin.name.Replace("(Instance)", string.Empty).Trim() != DEFAULT_MATERIAL) {
                Blackboard.Instance.saveData.currentArmorSkin = CurrentArmorSkin.name.Replace("(Instance)", string.Empty).Trim();
                
                BravoAnalytics.Instance.LogGAEvent("Customization:Equip:Item Name:" + Blackboard.Instance.saveData.currentArmorSkin + " ArmorSkin");
                BravoAnalytics.Instance.LogEventWithParameters("Customise Equip Item", new Dictionary<string, string>() {{"Item Name", Blackboard.Instance.saveData.currentArmorSkin + "-ArmorSkin"},{"Item Type", "ArmorSkin"}}, false);
                
            } else {
                Blackboard.Instance.saveData.currentArmorSkin = null;
                
                BravoAnalytics.Instance.LogGAEvent("Customization:Equip:Item Name:Default ArmorSkin");
                BravoAnalytics.Instance.LogEventWithParameters("Customise Equip Item", new Dictionary<string, string>() {{"Item Name", "DefaultArmorSkin"},{"Item Type", "ArmorSkin"}}, false);
            }
        }
        
        if(CurrentArmor != null) {
            // "(Clone)" is stripped as well, so an instantiated armor's name would still save as
            // its catalog name.
            Blackboard.Instance.saveData.currentArmor = CurrentArmor.name.Replace("(Clone)", string.Empty).Trim();    
            
            BravoAnalytics.Instance.LogGAEvent("Customization:Equip:Item Name:" + Blackboard.Instance.saveData.currentArmor + " Armor");
            BravoAnalytics.Instance.LogEventWithParameters("Customise Equip Item", new Dictionary<string, string>() {{"Item Name", Blackboard.Instance.saveData.currentArmor + "-Armor"},{"Item Type", "Armor"}}, false);
            
        }
        else
        {
            Blackboard.Instance.saveData.currentArmor = null;
            
            BravoAnalytics.Instance.LogGAEvent("Customization:Equip:Item Name:Default Armor");
            BravoAnalytics.Instance.LogEventWithParameters("Customise Equip Item", new Dictionary<string, string>() {{"Item Name", "DefaultArmor"},{"Item Type", "Armor"}}, false);
        }
        
        Blackboard.Instance.SaveGame();
    }
    
    /// <summary>
    /// True when _itemName is null, when it names the current body skin (body mode) or the armor
    /// skin (otherwise), or when it names the current armor in either mode. "DefaultSkin" is read
    /// as the default material name, so in body mode it counts as in use while the default skin is
    /// worn.
    /// </summary>
    public bool IsItemInUse(string _itemName, bool _bodyMode) {
        bool result = false;

        if (_itemName == "DefaultSkin") {
            _itemName = DEFAULT_MATERIAL;
        }

        if(_bodyMode) {
            if ((CurrentSkin != null && CurrentSkin.name.Replace("(Instance)", string.Empty).Trim() == _itemName) || 
                _itemName == null) {
                result = true;
            }
        } else {
            if ((CurrentArmorSkin != null && CurrentArmorSkin.name.Replace("(Instance)", string.Empty).Trim()== _itemName) || 
                _itemName == null) {
                result = true;
            }
        }
        
        if(CurrentArmor != null && CurrentArmor.name.Replace("(Clone)", string.Empty).Trim() == _itemName)
            result = true;

        return result;        
    }
    
    /// <summary>
    /// Puts a substance on the body. The setter stores the renderer's instance, and the stored body
    /// normal, control, diffuse and mask are fed to that instance before RebuildTextures
    /// regenerates its output. A procedural body skin clears specialArmorSubstance.
    /// </summary>
    public void ChangeBodySkin(ProceduralMaterial _material)
    {
        CurrentSkin = _material;
        specialArmorSubstance = null;
        
		ProceduralMaterial currentSubstance = CurrentSkin as ProceduralMaterial;
		GetRenderer(robotTransform).material = currentSubstance;
		
        currentSubstance.SetTexture("_BumpMap", bodyNormal);
        currentSubstance.SetTexture("_Control", bodyControl);        
        currentSubstance.SetProceduralTexture("Input", bodyDiffuse);
		
		currentSubstance.SetProceduralEnum("SelectMaskMain", bodyMask);
		currentSubstance.SetProceduralEnum("SelectMaskDetails", bodyMask);
        
		// Starts regeneration; IsGeneratingATexture reports whether it is still processing.
		currentSubstance.RebuildTextures();
        
        if(gameMode)
		{
            currentSubstance.shader = gameShader;
		}
		else
		{
            currentSubstance.shader = menuShader;
		}
    }
        
    /// <summary>
    /// Materials whose name contains "Special" keep their own _MainTex, while others get the stored
    /// body diffuse. _specialSubstance is only kept for the next ChangeArmor and is not applied
    /// here.
    /// </summary>
    public void ChangeBodySkin(Material _material, ProceduralMaterial _specialSubstance)
    {
        CurrentSkin = _material;
        specialArmorSubstance = _specialSubstance;
        
        if(!_material.name.Contains("Special"))
            CurrentSkin.SetTexture("_MainTex", bodyDiffuse);
        
        CurrentSkin.SetTexture("_BumpMap", bodyNormal);
        CurrentSkin.SetTexture("_Control", bodyControl);
        
        if(gameMode)
        {
            CurrentSkin.shader = gameShader;
        }
        else
        {
            CurrentSkin.shader = menuShader;
        }
    }
	
    /// <summary>
    /// Does nothing without an armor. Feeds the stored armor textures and mask to the substance
    /// instance, then applies any colour, luminosity or saturation from the catalog entry (found by
    /// the name without "(Instance)"), rebuilds, and puts the result on every armor part.
    /// </summary>
    public void ChangeArmorSkin(ProceduralMaterial _material)
    {
        if(CurrentArmor == null)
        {
            return;
        }
        CurrentArmorSkin = _material;
		ProceduralMaterial currentArmorSubstance = CurrentArmorSkin as ProceduralMaterial;
        
        ElementDefinition ed = GetElementFromCollection(_material.name.Replace("(Instance)",string.Empty));
		     
        currentArmorSubstance.SetTexture("_BumpMap", armorNormal);
        currentArmorSubstance.SetTexture("_Control", armorControl);
        currentArmorSubstance.SetProceduralTexture("Input", armorDiffuse);
		
		currentArmorSubstance.SetProceduralEnum("SelectMaskMain", armorMask);
		currentArmorSubstance.SetProceduralEnum("SelectMaskDetails", armorMask);
        
        if(ed != null) {
            if(ed.changeTextureColor != -1) {
                currentArmorSubstance.SetProceduralFloat("ChangeTextureColor", ed.changeTextureColor);
            }
            
            if(ed.changeTextureLuminosity != -1) {
                currentArmorSubstance.SetProceduralFloat("ChangeTextureLuminosity", ed.changeTextureLuminosity);
            }
            
            if(ed.changeTextureSaturation != -1) {
                currentArmorSubstance.SetProceduralFloat("ChangeTextureSaturation", ed.changeTextureSaturation);
            }
        }
		
		currentArmorSubstance.RebuildTextures();
        
        if(gameMode)
		{
            currentArmorSubstance.shader = gameShader;
		}
		else
		{
            currentArmorSubstance.shader = menuShader;
		}
        
        ApplyMaterialToArmorParts(currentArmorSubstance);
    }
    
    /// <summary>
    /// Plain-material version of the same steps, without the procedural inputs; the stored armor
    /// diffuse always replaces _MainTex.
    /// </summary>
    public void ChangeArmorSkin(Material _material)
    {
        if(CurrentArmor == null)
        {
            return;
        }
        CurrentArmorSkin = _material;
        
		CurrentArmorSkin.SetTexture("_MainTex", armorDiffuse);
		CurrentArmorSkin.SetTexture("_BumpMap", armorNormal);
		CurrentArmorSkin.SetTexture("_Control", armorControl);        
		
		if(gameMode)
		{
			CurrentArmorSkin.shader = gameShader;
		}
		else
		{
			CurrentArmorSkin.shader = menuShader;
		}
        
        ApplyMaterialToArmorParts(CurrentArmorSkin);
    }
   
    /// <summary>
    /// The order matters. Parts are attached and CurrentArmor set first, so GetArmorMask and
    /// GetBodyMask see the new armor. The body skin is then reapplied with the armor's body
    /// textures. Last comes an armor skin: the special substance if a "Special" body material
    /// supplied one, otherwise the current armor skin, which is the default menu material when none
    /// is set.
    /// </summary>
    public void ChangeArmor( GameObject _armor, Texture2D _armorDiffuse, Texture2D _armorNormal, Texture2D _armorControl, Texture2D _bodyDiffuse, Texture2D _bodyNormal, Texture2D _bodyControl)
    {
        if (CurrentArmor != null && _armor.name == CurrentArmor.name)
            return;
        
        if(_armor == null) {
            return;
        }
        
        CreateAndAttachArmor(_armor);
        
        CurrentArmor = _armor;
        
        ChangeBodySkin(CurrentSkin, _bodyDiffuse, _bodyNormal, _bodyControl);
        
        if(specialArmorSubstance != null)
            ChangeArmorSkin(specialArmorSubstance, _armorDiffuse, _armorNormal, _armorControl);
        else if(CurrentArmorSkin.GetType() == typeof(ProceduralMaterial))
            ChangeArmorSkin(CurrentArmorSkin as ProceduralMaterial, _armorDiffuse, _armorNormal, _armorControl);
        else
            ChangeArmorSkin(CurrentArmorSkin, _armorDiffuse, _armorNormal, _armorControl);

    }
    
    /// <summary>
    /// Stores the armor textures and mask, then dispatches on the exact runtime type of _material
    /// to the procedural or the plain overload.
    /// </summary>
    private void ChangeArmorSkin(Material _material, Texture2D _diffuse, Texture2D _normal, Texture2D _control)
    {
        if(CurrentArmor == null) {
            return;
        }

        armorDiffuse = _diffuse;
        armorNormal = _normal;
        armorControl = _control;
        
        armorMask = GetArmorMask(CurrentArmor);
        
        if(_material.GetType() == typeof(ProceduralMaterial))
        {
            ChangeArmorSkin(_material as ProceduralMaterial);
        }
        else
            ChangeArmorSkin(_material);
    }
    
    private void ChangeArmorSkin(ProceduralMaterial _material, Texture2D _diffuse, Texture2D _normal, Texture2D _control) {
        
        if(CurrentArmor == null) {
            return;
        }

        armorDiffuse = _diffuse;
        armorNormal = _normal;
        armorControl = _control;

        armorMask = GetArmorMask(CurrentArmor);
        
        ChangeArmorSkin(_material);
    }
    
    private void ChangeBodySkin(ProceduralMaterial _material, Texture2D _diffuse, Texture2D _normal, Texture2D _control) {
          
        bodyDiffuse = _diffuse;
        bodyNormal = _normal;
        bodyControl = _control;

        bodyMask = GetBodyMask(CurrentArmor);
        
        ChangeBodySkin(_material, specialArmorSubstance);
    }
    
    /// <summary>
    /// Stores the body textures and the mask for the current armor, then dispatches on the exact
    /// runtime type; a plain material keeps the current specialArmorSubstance.
    /// </summary>
    private void ChangeBodySkin(Material _material, Texture2D _diffuse, Texture2D _normal, Texture2D _control) {
        bodyDiffuse = _diffuse;
        bodyNormal = _normal;
        bodyControl = _control;
        
        bodyMask = GetBodyMask(CurrentArmor);
        
        if(_material.GetType() == typeof(ProceduralMaterial))
        {
            ChangeBodySkin(_material as ProceduralMaterial);
        }
        else
            ChangeBodySkin(_material, specialArmorSubstance);
    }
    
    /// <summary>
    /// Destroys the previous parts, instantiates _newArmor at the robot's pose, and moves each
    /// child onto the robot bone named after the child with the prefab name removed. Child
    /// "Armor3Spine" of "Armor3" goes to bone "Spine" with zero local offset. The emptied container
    /// is then destroyed, with Destroy in play mode and DestroyImmediate in the editor, where
    /// Destroy cannot be used.
    /// </summary>
    private void CreateAndAttachArmor(GameObject _newArmor) {
        
        if(currentArmorParts != null) {
            for (int myI = 0; myI < currentArmorParts.Length; myI++) {
                if(currentArmorParts[myI] != null) {
                    if(Application.isPlaying) {
                        Destroy(currentArmorParts[myI]);
                    } else {
                        DestroyImmediate(currentArmorParts[myI]);
                    }
                }
            }
	        currentArmorParts = null;	
        }        
    
		GameObject armorGO = Instantiate(_newArmor, robotTransform.position, robotTransform.rotation) as GameObject;
		int childrens = armorGO.transform.childCount;
        
		currentArmorParts = new GameObject[childrens];
        
		for (; childrens > 0; --childrens) {
			// Takes the first child not yet tried, because reparenting a child to a robot bone
			// removes it from armorGO, so the next remaining child shifts down. When a bone is
			// missing the child stays under armorGO and is destroyed with it, and the next pass
			// skips past it.
			Transform e = armorGO.transform.GetChild(armorGO.transform.childCount - childrens);
			
			string boneName = e.name.Replace(_newArmor.name,string.Empty);
			Transform t = RecursivelyFindBone(robotTransform,boneName);
			
			if(t == null) {
				Debug.LogError("Bone: " + boneName + " not found in the " + robotTransform.name + " hierachy");
			} else {
                // Parts are stored from the last slot downward, so a child whose bone is missing
                // leaves a null slot that later loops skip.
                currentArmorParts[childrens - 1] = e.gameObject;
                e.parent = t;
				e.transform.localPosition = Vector3.zero;
				e.transform.localRotation = Quaternion.identity;
			}
		}
		
		if(Application.isPlaying) {
			Destroy(armorGO.gameObject);
		} else {
			DestroyImmediate(armorGO.gameObject);
		}
    }

    /// <summary>
    /// Parses the number left after removing "Armor" from the name: "Armor3" gives 3 and a mask of
    /// 3*2-1 = 5, and no armor gives 0. int.Parse throws if anything other than digits remains.
    /// </summary>
    private int GetArmorMask(GameObject _armor)
    {
        string armorName = string.Empty;
        if(_armor != null) {
            armorName = _armor.name;            
        } else {
            return 0;
        }
        
        int armorID = int.Parse(armorName.Replace("Armor", string.Empty));
        return (armorID * 2) - 1;
    }
    
    /// <summary>
    /// The body mask is the even partner of the armor mask: "Armor3" gives 6, and no armor gives 0.
    /// </summary>
    private int GetBodyMask(GameObject _armor)
    {
        string armorName = string.Empty;
        if(_armor != null) {
            armorName = _armor.name;            
        } else {
            return 0;
        }
        
        int armorID = int.Parse(armorName.Replace("Armor", string.Empty));
        return (armorID * 2);
    }
    
    /// <summary>
    /// Sets the same material object on every attached part, so all parts share one instance.
    /// </summary>
    private void ApplyMaterialToArmorParts(Material _material)
    {
        foreach (GameObject go in currentArmorParts) {
            if(go != null)
                go.renderer.sharedMaterial = _material;
        }
    }

    /// <summary>
    /// Re-creates the current armor's parts on the current robotTransform; Initialize uses this
    /// when it binds a new robot in game mode.
    /// </summary>
    private void RecycleArmor() {
        if(CurrentArmor != null) {
            CreateAndAttachArmor(CurrentArmor);
        }
    }
    
    /// <summary>
    /// Re-dresses the current body skin for the current mode and robot. It sets the mode's shader,
    /// and in game mode it also copies rim size and colour from the default game material. Unless
    /// the skin's name contains "Complete", it copies the four matcap textures from that mode's
    /// default material, then puts the skin on the robot's renderer.
    /// </summary>
    private void RecycleSkin() {
        if(CurrentSkin != null) {
			
			Material defaultMaterial = null;
			if(gameMode) {
				defaultMaterial = Resources.Load(DEFAULT_MATERIAL_GAME) as Material;	
				CurrentSkin.shader = gameShader;
                CurrentSkin.SetFloat("_RimSize", defaultMaterial.GetFloat("_RimSize"));
                CurrentSkin.SetColor("_RimColor", defaultMaterial.GetColor("_RimColor"));				
			} else {
				defaultMaterial = Resources.Load(DEFAULT_MATERIAL) as Material;
				CurrentSkin.shader = menuShader;				
			}		
            if(!CurrentSkin.name.Contains("Complete")) {
                CurrentSkin.SetTexture("_MatCapR", defaultMaterial.GetTexture("_MatCapR"));
                CurrentSkin.SetTexture("_MatCapG", defaultMaterial.GetTexture("_MatCapG"));
                CurrentSkin.SetTexture("_MatCapB", defaultMaterial.GetTexture("_MatCapB"));
                CurrentSkin.SetTexture("_MatCapA", defaultMaterial.GetTexture("_MatCapA"));
            }
            
            GetRenderer(robotTransform).sharedMaterial = CurrentSkin;
        }
    }
    
    /// <summary>
    /// Armor counterpart of RecycleSkin; whether the matcaps are copied is decided by the body
    /// skin's name, the same test RecycleSkin uses.
    /// </summary>
    private void RecycleArmorSkin() {                
        if(CurrentArmorSkin != null && CurrentArmor != null) {
            ApplyMaterialToArmorParts(CurrentArmorSkin);
			
			Material defaultMaterial = null;
			if(gameMode) {
				defaultMaterial = Resources.Load(DEFAULT_MATERIAL_GAME) as Material;	
                CurrentArmorSkin.shader = gameShader;
                CurrentArmorSkin.SetFloat("_RimSize", defaultMaterial.GetFloat("_RimSize"));
                CurrentArmorSkin.SetColor("_RimColor", defaultMaterial.GetColor("_RimColor"));
			} else {
				defaultMaterial = Resources.Load(DEFAULT_MATERIAL) as Material;
				CurrentArmorSkin.shader = menuShader;				
			}

            if(!CurrentSkin.name.Contains("Complete")) {
                CurrentArmorSkin.SetTexture("_MatCapR", defaultMaterial.GetTexture("_MatCapR"));
                CurrentArmorSkin.SetTexture("_MatCapG", defaultMaterial.GetTexture("_MatCapG"));
                CurrentArmorSkin.SetTexture("_MatCapB", defaultMaterial.GetTexture("_MatCapB"));
                CurrentArmorSkin.SetTexture("_MatCapA", defaultMaterial.GetTexture("_MatCapA"));
            }
        }
    }
    
    /// <summary>
    /// Puts the default menu material on the body, keeping the stored body textures and using no
    /// special substance.
    /// </summary>
    public void ResetBodySkin() {
        Material defaultMaterial = Resources.Load(DEFAULT_MATERIAL) as Material;
        ChangeBodySkin(defaultMaterial, null);
    }
    
    public void ResetArmorSkin() {
        Material defaultMaterial = Resources.Load(DEFAULT_MATERIAL) as Material;
        ChangeArmorSkin(defaultMaterial);
    }
    
    /// <summary>
    /// CurrentArmor is cleared first. The body textures go back to the defaults and bodyMask to 0
    /// before the body skin is reapplied by runtime type. Then the armor textures and armor skin
    /// are cleared and the parts destroyed, leaving currentArmorParts null until the next attach.
    /// </summary>
    public void RemoveArmor() {
        CurrentArmor = null;
        Material defaultMaterial = Resources.Load(DEFAULT_MATERIAL) as Material;
        bodyControl = defaultMaterial.GetTexture("_Control") as Texture2D;
        
        if(IsHD())
        {
            bodyDiffuse = Resources.Load(DEFAULT_DIFFUSE_HD) as Texture2D;
        }
        else 
        {
            bodyDiffuse = Resources.Load(DEFAULT_DIFFUSE_SD) as Texture2D;
        }
        
        bodyNormal = defaultMaterial.GetTexture("_BumpMap") as Texture2D;
        bodyMask = 0;
        
        if(CurrentSkin.GetType() == typeof(ProceduralMaterial))
        {
            ChangeBodySkin(CurrentSkin as ProceduralMaterial);
        }
        else
            ChangeBodySkin(CurrentSkin, specialArmorSubstance);
        
        armorDiffuse = null;
        armorNormal = null;
        armorControl = null;

        CurrentArmorSkin = null;
        
		if(currentArmorParts != null) {
            for (int myI = 0; myI < currentArmorParts.Length; myI++) {
                if(currentArmorParts[myI] != null) {
                    if(Application.isPlaying) {
                        Destroy(currentArmorParts[myI]);
                    } else {
                        DestroyImmediate(currentArmorParts[myI]);
                    }
                }
            }
	        currentArmorParts = null;	
        }        
    }
    
    /// <summary>
    /// True while either current skin is a substance that is still regenerating; plain materials
    /// count as idle.
    /// </summary>
    public bool IsGeneratingATexture()
    {
        bool isGenerating = false;
        
        if(CurrentSkin != null)
        {
		    ProceduralMaterial currentSubstance = CurrentSkin as ProceduralMaterial;
            if(currentSubstance != null)
                isGenerating |= currentSubstance.isProcessing;
        }
        
        if(CurrentArmorSkin != null)
        {
            ProceduralMaterial armorSubstance = CurrentArmorSkin as ProceduralMaterial;
            if(armorSubstance != null)
                isGenerating |= armorSubstance.isProcessing;
        }
        
        return isGenerating;
    }
    
    /// <summary>
    /// Unloads the outgoing skin's control and normal maps plus its diffuse or procedural input,
    /// then destroys it only if its name differs from the body skin's. From the CurrentSkin setter
    /// it is the body skin itself, so it is kept. From the armor setter it is destroyed unless it
    /// shares the body skin's name.
    /// </summary>
    private void PreCleanSkin(Material _skin) {        
        if (_skin.GetType() != typeof(ProceduralMaterial)) {
            Resources.UnloadAsset(_skin.GetTexture("_Control"));
            Resources.UnloadAsset(_skin.GetTexture("_BumpMap"));
            if(_skin.GetTexture("_MainTex") != null){
                Resources.UnloadAsset(_skin.GetTexture("_MainTex"));
            }
        } 
        
        if(_skin.GetType() == typeof(ProceduralMaterial)) {
            Resources.UnloadAsset(_skin.GetTexture("_Control"));
            Resources.UnloadAsset(_skin.GetTexture("_BumpMap"));
            Resources.UnloadAsset((_skin as ProceduralMaterial).GetProceduralTexture("Input"));
        } 
        
        if(_skin.name != CurrentSkin.name) {
            Destroy(_skin);
            _skin = null;
        }
    }
    
    /// <summary>
    /// Unloads the asset that was passed to a setter, once the renderer holds its own instance. A
    /// substance also loses its procedural input, control and normal maps; a plain material loses
    /// its _MainTex.
    /// </summary>
    private void PostCleanSkin(Material _skin) {
        if(_skin.GetType() == typeof(ProceduralMaterial)) {
            Resources.UnloadAsset((_skin as ProceduralMaterial).GetProceduralTexture("Input"));
            
            if(_skin.HasProperty("_Control"))
                Resources.UnloadAsset(_skin.GetTexture("_Control"));
            Resources.UnloadAsset(_skin.GetTexture("_BumpMap"));
        } else {
            Resources.UnloadAsset(_skin.GetTexture("_MainTex"));
        }
        Resources.UnloadAsset(_skin);
        _skin = null;
    }
    
    /// <summary>
    /// Starts DownloadAndCache unless one is already running. A call made during a download is
    /// dropped, and any handlers it expects fire only when the running download ends.
    /// </summary>
    public void DownloadAssetBundle(string _url, int _version) {
        if(!isDownloading)
        {
            Debug.Log(" *************** Downloading asset bundle from: " + _url + " Version: " + _version + " ********************* ");
            isDownloading = true;
            StartCoroutine(DownloadAndCache(_url,_version));
        }
    }

    /// <summary>
    /// Waits for the cache, then loads the bundle from the cache when the same _version is stored,
    /// or downloads and caches it, reporting progress about every 0.1 s. On success the bundle must
    /// hold a TextAsset named "MainAsset", whose JSON replaces collection before
    /// BundleDownloadedEvent fires. Without it, the bundle is unloaded (objects already loaded from
    /// it are kept) and no event is raised.
    /// </summary>
    private IEnumerator DownloadAndCache (string _url, int _version) {
        
        while (!Caching.ready)
            yield return null;
        
        // Load the AssetBundle file from Cache if it exists with the same version or download and store it in the cache 
        using(WWW www = WWW.LoadFromCacheOrDownload(_url, _version)) {
            while (!www.isDone)  
            {
                if(BundleDownloadedStatusChange != null)
                {
                    BundleDownloadedStatusChange(www.progress);
                }
                
                Debug.Log("Downloading bundle: " + (www.progress * 100) + "%");
                
                yield return new WaitForSeconds(0.1f);
            }            
            
            // Cleared before the result is checked, so an error handler may start a new download.
            isDownloading = false;
            
	        if (www.error != null) {
                Debug.LogError("WWW download had an error:" + www.error);
                Debug.LogError("URL: " + _url + " Version: " + _version);
                if(BundleDownloadError != null)
                {
                    BundleDownloadError();
                }
            }
            else {

                AssetBundle bundle = www.assetBundle;
                assetBundle = bundle;
                
                if(assetBundle.Contains("MainAsset"))
                {
                    TextAsset ta = assetBundle.Load("MainAsset") as TextAsset;
                    
                    collection = GetCollectionFromJson(ta.text);

					if(BundleDownloadedEvent != null)
					{
						BundleDownloadedEvent(bundle);
					}
                } else {
                    Debug.LogError("[ERROR] Asset bundle must contais an asset of type TextAsset called MainAsset");
                    bundle.Unload(false);
                }
            }
            
            www.Dispose();
        }
    }
    
    public AssetBundle GetAssetBundle() {
        return this.assetBundle;   
    }
    
    /// <summary>
    /// Same lookup as LoadThumbnail, but it returns null without logging when there is no bundle.
    /// </summary>
    public Texture2D GetThumbnail(string _elementName) {
        if(assetBundle == null)
            return null;
        
        return assetBundle.Load(_elementName + "_Thumbnail") as Texture2D;
    }
        
    public void FreeResources() {
    }
    
    /// <summary>
    /// Returns the first SkinnedMeshRenderer on _transform or its children; logs and returns null
    /// when there is none.
    /// </summary>
    public Renderer GetRenderer(Transform _transform) {
        SkinnedMeshRenderer  renderer = _transform.GetComponentInChildren<SkinnedMeshRenderer>();
        if (renderer == null) Debug.LogError("[ERROR] No renderer found as child in: " + _transform.name);

        return renderer;
    }
    
    /// <summary>
    /// Depth-first search that tests the node itself first, then each child in order; it returns
    /// the first transform with exactly that name, or null.
    /// </summary>
    public Transform RecursivelyFindBone(Transform _parent, string _boneName){
        
        Transform bone = null;
        if(_parent.name == _boneName){
            bone = _parent;
        } else {
            for(int i = 0; i < _parent.childCount; i++) {
                Transform t = _parent.GetChild(i);
                bone = RecursivelyFindBone(t, _boneName);
                if(bone != null){
                    break;
                }
            }
        }
        return bone;
    }
    
    private bool IsHD()
    {
        return false;
    }
}
