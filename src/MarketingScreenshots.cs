/*
 * Renders marketing screenshots of master textures shown on a canvas, one PNG per enabled master,
 * language and enabled size of each enabled platform, and keeps per-master localized captions and
 * their layout on the canvas. TakeScreenshots starts a coroutine that, for each language, calls
 * PreviewLanguage to put the master and its captions on the canvas. It then sizes the main
 * camera's orthographic view from the reference size and the target ratio, renders into a render
 * texture and writes the file under a per-platform folder. The component's language list and each
 * master's language, text and secondary text lists are kept index-aligned by AddLanguage and
 * RemoveLanguage, because captions are looked up by language position. currentMaster and
 * currentLanguage record what the canvas shows.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.IO;

public class MarketingScreenshots : MonoBehaviour
{
	/// <summary>
	/// Chooses which aspect-ratio mismatch GetPropperOrtographicSize compensates for: MAXIMIZE
	/// rescales for sizes wider than the reference and MINIMIZE for narrower ones.
	/// </summary>
	public enum RESIZE_TYPE
	{
		MAXIMIZE,
		MINIMIZE

	}

	public enum REFERENCE_TYPE
	{
		UseMasterAsReference,
		UseCustomSizes
	}

	/// <summary>
	/// enabledMasters is read by the same index as this array, so it must be at least as long
	/// whenever screenshots are captured or counted.
	/// </summary>
	public Texture2D[] masters;
	public GameObject canvas;
	/// <summary>
	/// GetAspecRatioFromSelectedOne reads only this landscape list and flips the fraction for
	/// portrait, so ASPECT_RATIOS_PORTRAIT must keep the same order. readonly fixes the array
	/// reference, not its elements.
	/// </summary>
	public readonly string[] ASPECT_RATIOS = new string[] { "5:4", "4:3", "3:2", "16:9","16:10", "Custom"};
	public readonly string[] ASPECT_RATIOS_PORTRAIT = new string[] { "4:5", "3:4", "2:3", "9:16","10:16", "Custom"};
	public string directoryToSaveScreenshots = "Marketing Screenshots";

	private RESIZE_TYPE resizeType = RESIZE_TYPE.MAXIMIZE;

	public RESIZE_TYPE ResizeType
	{
		get{ return resizeType;}
		set{resizeType = value;}
	}

	/// <summary>
	/// Reference camera framing set by SetOriginalOrthographicSize: originalSize is the
	/// orthographic half-height, originalHeight is twice that and originalWidth is that height
	/// times originalAspec.
	/// </summary>
	public float originalSize;
	public float originalWidth;
	public float originalHeight;
	public float originalAspec;
	[HideInInspector]
	public bool languageFold;
	[HideInInspector]
	public bool mastersFold ;
	[HideInInspector]
	public bool screenshotsFold;
	[HideInInspector]
	public bool aspectRatiosFold;
	[HideInInspector]
	public bool []platformFolds;
	[HideInInspector]
	public int selectedAspecRatio =0;
	[HideInInspector]
	public REFERENCE_TYPE referenceType;

	/// <summary>
	/// Master index shown on the canvas; ConfigureTextForMaster and UpdateTextState work on this
	/// master.
	/// </summary>
	[HideInInspector]
	public int currentMaster;
	[HideInInspector]
	public int currentLanguage;

	public TextAdapter screenshotText;
	public TextAdapter screenshotSecondaryText;

	/// <summary>
	/// Scene copies made by CreateText and CreateSecondaryText, or found by name in the scene. They
	/// are null until then, and each caption step skips a null copy.
	/// </summary>
	[HideInInspector]
	public TextAdapter instancedScreenshotText;
	[HideInInspector]
	public TextAdapter instancedScreenshotSecondaryText;

	/// <summary>
	/// The order of this list defines the language indices used to read and write captions in every
	/// master entry.
	/// </summary>
	[SerializeField]
	public List<string> languages = new List<string>();

	[HideInInspector]
	public bool []enabledMasters;

	[SerializeField]
	public MasterLocalizationData [] masterLocalizedTexts = new MasterLocalizationData [20];


	public PublishingPlatform[] publishingPlatforms;


	void Start ()
	{
	}

	/// <summary>
	/// Unity calls Reset when the component is added or reset in the Inspector. It replaces any
	/// platform list with a single enabled platform of four sizes, each stored with width above
	/// height; GetWidth and GetHeight swap them for portrait masters.
	/// </summary>
	void Reset ()
	{
		directoryToSaveScreenshots = "Marketing Screenshots";


		publishingPlatforms = new PublishingPlatform [1];


		publishingPlatforms[0] = new PublishingPlatform();
		publishingPlatforms[0].name = "App Store";
		publishingPlatforms[0].enabled = true;

		publishingPlatforms[0].platformScreenshots = new ScreenshotData[4];


		publishingPlatforms[0].platformScreenshots[0] = new ScreenshotData();
		publishingPlatforms[0].platformScreenshots[0].name = "iPhone and iPod touch";
		publishingPlatforms[0].platformScreenshots[0].width = 960;
		publishingPlatforms[0].platformScreenshots[0].height = 640;

		publishingPlatforms[0].platformScreenshots[1] = new ScreenshotData();
		publishingPlatforms[0].platformScreenshots[1].name = "iPhone 5 and iPad touch (5th gen)";
		publishingPlatforms[0].platformScreenshots[1].width = 1136;
		publishingPlatforms[0].platformScreenshots[1].height = 640;

		publishingPlatforms[0].platformScreenshots[2] = new ScreenshotData();
		publishingPlatforms[0].platformScreenshots[2].name = "iPad Screenshots";
		publishingPlatforms[0].platformScreenshots[2].width = 1024;
		publishingPlatforms[0].platformScreenshots[2].height = 768;

		publishingPlatforms[0].platformScreenshots[3] = new ScreenshotData();
		publishingPlatforms[0].platformScreenshots[3].name = "iPad Screenshots hi-res";
		publishingPlatforms[0].platformScreenshots[3].width = 2048;
		publishingPlatforms[0].platformScreenshots[3].height = 1536;

		resizeType = RESIZE_TYPE.MAXIMIZE;
	}



	void LateUpdate ()
	{
		if (Input.GetKeyDown (KeyCode.K) && ThereAreScreenshots ()) {
		}
	}

	/// <summary>
	/// Returns at once. Files are written over later frames, and _callback runs once after each
	/// file.
	/// </summary>
	public void TakeScreenshots (System.Action _callback,string _path)
	{
		StartCoroutine (TakeScreenshotsCoroutine(_callback,_path));
	}

	public IEnumerator TakeScreenshotsCoroutine (System.Action _callback,string _path)
	{

		// Loop order is master, then language, then platform, then size, so PreviewLanguage sets
		// up the canvas once per master and language before every size is rendered from it.
		for (int i = 0; i < masters.Length; i++) {
			if (!enabledMasters [i]) {
				continue;
			}
			var screenshot = masters [i];
			for (int j = 0; j < languages.Count; j++) {
				PreviewLanguage (i, j);
				foreach (var platform in publishingPlatforms) {
					if (!platform.enabled) {
						continue;
					}

					// Per-size enable flags are checked here, so disabled sizes are skipped.
					foreach (var screenshotProperties in platform.platformScreenshots) {
						if (!screenshotProperties.enable) {
							continue;
						}
						// Yielding the nested coroutine runs the captures one after another, so
						// only one render target is in use at a time. The number of callbacks
						// equals GetNumberOfTotalScreenshots, because both apply the same enable
						// filters.
						yield return StartCoroutine (TakeScreenshot (screenshotProperties, platform, screenshot, languages [j], _path, _callback));
					}
				}
			}
		}

	}

	/// <summary>
	/// Orientation follows the master, so a 960x640 size becomes a 640x960 texture for a portrait
	/// master.
	/// </summary>
	IEnumerator TakeScreenshot (ScreenshotData _screenShot, PublishingPlatform _platform, Texture2D _master,string _language, string _path, System.Action _callback)
	{
		bool isPotrait = IsPortrait (_master);

		RenderTexture targetRender = new RenderTexture (_screenShot.GetWidth (isPotrait), _screenShot.GetHeight (isPotrait), 24);
		Texture2D screenShotTexture = new Texture2D (_screenShot.GetWidth (isPotrait), _screenShot.GetHeight (isPotrait), TextureFormat.RGB24, false);

		// ConfigureCamera runs first so that the manual Render below uses the new orthographic
		// size.
		ConfigureCamera (_master, _screenShot);
		yield return new WaitForEndOfFrame ();
		Camera.main.targetTexture = targetRender;
		Camera.main.Render ();
		// ReadPixels copies from the active render texture, so targetRender must be made active
		// before the read.
		RenderTexture.active = targetRender;
		screenShotTexture.ReadPixels (new Rect (0, 0, _screenShot.GetWidth (isPotrait), _screenShot.GetHeight (isPotrait)),0,0);

		byte[] bytes = screenShotTexture.EncodeToPNG ();
		// The name uses the size's stored width and height, so portrait captures keep the
		// landscape numbers in their file name.
		string filename = GetCompleteScreenshotPath (_screenShot, _platform, _master.name,_language, _path);
		if (!Directory.Exists (GetSaveDir (_platform, _path))) {
			Directory.CreateDirectory (GetSaveDir (_platform,_path));
		}
		File.WriteAllBytes (filename, bytes);
		// Clearing the target and the active texture sends the camera back to drawing on screen.
		// Both textures are destroyed so that each capture frees its own.
		Camera.main.targetTexture = null;
		RenderTexture.active = null;
		Destroy (targetRender);
		Destroy (screenShotTexture);
		bytes = null;
		Debug.Log (string.Format ("Took screenshot to: {0}", filename));

		if (_callback != null) {
			_callback ();
		}
		// A one-second pause follows every file, including the last one.
		yield return new WaitForSeconds (1f);
	}

	public bool ThereAreScreenshots ()
	{
		// Only the first platform is checked, whether or not it is enabled.
		return publishingPlatforms != null && publishingPlatforms.Length > 0 && publishingPlatforms [0].platformScreenshots != null && publishingPlatforms [0].platformScreenshots.Length > 0;
	}

	public bool ThereAreMasters ()
	{
		return masters != null && masters.Length > 0;
	}

	public string GetSaveDir (PublishingPlatform _platform, string _path)
	{
		// Files go into one folder per platform name under _path.
		return Path.Combine (_path, _platform.name);
	}

	public string GetCompleteScreenshotPath (ScreenshotData _screenshot, PublishingPlatform _platform, string _masterName, string _language, string _path)
	{
		return Path.Combine (GetSaveDir (_platform, _path), _screenshot.GetName (_masterName, _language));
	}

	public void ConfigureCamera (Texture2D _master, ScreenshotData _screenshot)
	{
		Camera.main.orthographicSize = GetPropperOrtographicSize (_screenshot, _master);
	}

	public void SetScreenshotInCanvas (Texture2D _texture)
	{
		// material gives this renderer its own material instance, unlike the sharedMaterial set in
		// SetMasterOnCanvas.
		canvas.renderer.material.mainTexture = _texture;
	}

	public int GetNumberOfTotalScreenshots ()
	{
		int count = 0;
		if (ThereAreMasters () && ThereAreScreenshots ()) {
			// Counts one per enabled master per language per enabled size of every enabled
			// platform.
			int enabledMasterCount = 0;
			for (int i = 0; i < masters.Length; i++) {
				if (enabledMasters [i]) {
					enabledMasterCount++;
				}
			}
			int enabledSizeCount = 0;
			foreach (var platform in publishingPlatforms) {
				if (!platform.enabled) {
					continue;
				}
				foreach (var screenshotProperties in platform.platformScreenshots) {
					if (screenshotProperties.enable) {
						enabledSizeCount++;
					}
				}
			}
			// For example, two enabled masters, three languages and four enabled sizes give 2 * 3
			// * 4 = 24.
			count = enabledMasterCount * languages.Count * enabledSizeCount;
		}
		return count;
	}

	/// <summary>
	/// Euclid's algorithm by recursion: (960, 640) becomes (640, 320), then (320, 0), and returns
	/// 320. Two zero inputs return 0.
	/// </summary>
	public static int GreatestCommonDivisor (int _a, int _b)
	{
		return (_b == 0) ? _a : GreatestCommonDivisor (_b, _a % _b);
	}

	/// <summary>
	/// A custom size wins. Otherwise the reference size is rescaled when the target ratio is wider
	/// under MAXIMIZE, which keeps the reference width. With originalSize 5 and reference ratio
	/// 1.5, a 16:9 size gets 5 / (1.778 / 1.5) ≈ 4.22, and 2 * 4.22 * 1.778 ≈ 15 equals the
	/// reference width. Every other case keeps the reference height.
	/// </summary>
	public float GetPropperOrtographicSize (ScreenshotData _screenshot, Texture2D _master)
	{
		float orthographicSize = 0;
		if (_screenshot.enableCustomSize) {
			orthographicSize = _screenshot.customSize;
		} else {
			if (_screenshot.IsMajorAspecRatio (GetOriginalAspectRatio (), IsPortrait(_master)) && resizeType == RESIZE_TYPE.MAXIMIZE){
				orthographicSize = originalSize / (_screenshot.GetAspectRatio(IsPortrait (_master)) / GetOriginalAspectRatio ());
			}else if(_screenshot.IsMinnorAspectRatio (GetOriginalAspectRatio (), IsPortrait (_master)) && resizeType == RESIZE_TYPE.MINIMIZE){
				orthographicSize = originalSize / (_screenshot.GetAspectRatio(IsPortrait (_master)) / GetOriginalAspectRatio ());
			} else {
				orthographicSize = originalSize;
			}
		}

		return orthographicSize;
	}

	/// <summary>
	/// Does nothing unless the size or the aspect differs, so repeated calls with the same values
	/// leave the camera alone. A size of 5 with aspect 1.5 gives height 10 and width 15.
	/// </summary>
	public void SetOriginalOrthographicSize (float _newOriginalOrthographicSize,float _aspect)
	{
		if (originalSize != _newOriginalOrthographicSize||_aspect!=originalAspec) {
			Camera.main.orthographicSize = _newOriginalOrthographicSize;
			this.originalSize = _newOriginalOrthographicSize;
			this.originalHeight = this.originalSize * 2;
			this.originalAspec = _aspect;
			this.originalWidth = this.originalHeight * this.originalAspec;
		}

	}

	/// <summary>
	/// Equals originalAspec when it was set through SetOriginalOrthographicSize. If originalHeight
	/// is 0, the float division yields infinity or NaN instead of throwing.
	/// </summary>
	public float GetOriginalAspectRatio ()
	{
		return originalWidth / originalHeight;
	}

	/// <summary>
	/// Acts only when a canvas is assigned. The canvas is scaled to the master's pixel size, and
	/// ConfigureTextForMaster reads currentLanguage, so callers set that first.
	/// </summary>
	public void SetMasterOnCanvas (int _masterIndex)
	{
		if (canvas != null) {
			currentMaster = _masterIndex;
			// sharedMaterial changes the material used by every renderer that shares it.
			canvas.renderer.sharedMaterial.mainTexture = masters [currentMaster];
			canvas.transform.localScale = new Vector3 (masters [currentMaster].width, masters [currentMaster].height, 1);
			ConfigureTextForMaster (currentMaster, currentLanguage);
		}

	}

	/// <summary>
	/// Scans every size of every platform, enabled or not. With no sizes it returns float.MaxValue
	/// unchanged.
	/// </summary>
	public float GetMinHeight (bool _portait)
	{
		float height= float.MaxValue;
		foreach (var platform in publishingPlatforms) {
			foreach(var screenshots in platform.platformScreenshots){
				if(screenshots.GetHeight (_portait) < height){
					height = screenshots.GetHeight (_portait);
				}
			}
		}
		return height;
	}

	/// <summary>
	/// Mirrors GetMinHeight: with no sizes it returns float.MinValue.
	/// </summary>
	public float GetMaxHeight (bool _portait)
	{
		float height= float.MinValue;
		foreach (var platform in publishingPlatforms) {
			foreach(var screenshots in platform.platformScreenshots){
				if(screenshots.GetHeight (_portait) > height){
					height = screenshots.GetHeight (_portait);
				}
			}
		}
		return height;
	}

	/// <summary>
	/// Index 3 with _isPortrait true reads "16:9" and returns 9/16 = 0.5625. "Custom" returns -1
	/// for callers to detect, an unknown label logs an error and returns 0, and an index outside
	/// the array throws.
	/// </summary>
	public float GetAspecRatioFromSelectedOne (int _index,bool _isPortrait)
	{
		string selectedAspecRatio = ASPECT_RATIOS [_index];
		float aspectRatio =0;
		if (string.Compare (selectedAspecRatio,"5:4") == 0) {
			if(!_isPortrait){
				aspectRatio = 5f/4f;
			}else{
				aspectRatio = 4f/5f;
			}
		} else if(string.Compare (selectedAspecRatio,"4:3") == 0){
			aspectRatio = (float)4/(float)3;
			if(!_isPortrait){
				aspectRatio = 4f/3f;
			}else{
				aspectRatio = 3f/4f;
			}
		}else if(string.Compare (selectedAspecRatio,"3:2") == 0){
			aspectRatio = (float)3/(float)2;
			if(!_isPortrait){
				aspectRatio = 3f/2f;
			}else{
				aspectRatio = 2f/3f;
			}
		}else if(string.Compare (selectedAspecRatio,"16:9") == 0){
			if(!_isPortrait){
				aspectRatio = 16f/9f;
			}else{
				aspectRatio = 9f/16f;
			}
		}else if(string.Compare (selectedAspecRatio,"16:10") == 0){
			if(!_isPortrait){
				aspectRatio = 16f/10f;
			}else{
				aspectRatio = 10f/16f;
			}
		}else if(string.Compare (selectedAspecRatio,"Custom") == 0){
			aspectRatio = -1;
		}else{
			Debug.LogError ("No recognized aspect ratio: " +selectedAspecRatio);
		}
		return aspectRatio;
	}

	/// <summary>
	/// A custom size replaces the shared reference size for this one size only.
	/// </summary>
	public float GetOriginalSize (ScreenshotData _screenshot)
	{
		if (_screenshot.enableCustomSize) {
			return _screenshot.customSize;
		} else {
			return originalSize;
		}
	}

	/// <summary>
	/// Square masters count as landscape.
	/// </summary>
	public bool IsPortrait (Texture2D _master)
	{
		return _master.width < _master.height;
	}

	/// <summary>
	/// Groups the enabled sizes of enabled platforms by their reduced ratio, oriented by the first
	/// master only. 1024x768 and 2048x1536 both reduce to "4:3" and share one list, kept in
	/// platform and size order. Each call builds a new dictionary.
	/// </summary>
	public Dictionary<string,List<ScreenshotData>> GetScreenshotsByAspectRatio ()
	{


		Dictionary<string,List<ScreenshotData>> screenshotsByAspect = new Dictionary<string,List<ScreenshotData>> ();
		bool isPortrait = IsPortrait (masters [0]);
		foreach (var item in publishingPlatforms) {
			if(!item.enabled){
				continue;
			}
			foreach (var screenshot in item.platformScreenshots) {
				if(!screenshot.enable){
					continue;
				}
				if (!screenshotsByAspect.ContainsKey (screenshot.GetFormattedAspectRatio (isPortrait))) {
					screenshotsByAspect.Add (screenshot.GetFormattedAspectRatio (isPortrait), new List<ScreenshotData> ());
				}
				screenshotsByAspect [screenshot.GetFormattedAspectRatio (isPortrait)].Add (screenshot);
			}
		}



		return screenshotsByAspect;
	}

	public ScreenshotData [] GetScreenshotsWithAspect (string _aspectRatioId)
	{
		// A ratio with no enabled size throws KeyNotFoundException from the dictionary indexer.
		return GetScreenshotsByAspectRatio () [_aspectRatioId].ToArray ();
	}

	/// <summary>
	/// An empty text and secondary text are appended along with the language, so each master's
	/// three lists keep equal length and matching positions. A language already present is not
	/// added twice.
	/// </summary>
	public void AddLanguage (string _newLanguage)
	{
		if (!languages.Contains (_newLanguage)) {
			languages.Add (_newLanguage);

		}

		foreach (var masterLocalizedText in masterLocalizedTexts) {
			if(!masterLocalizedText.languages.Contains(_newLanguage)){
				masterLocalizedText.languages.Add(_newLanguage);
				masterLocalizedText.texts.Add(string.Empty);
				masterLocalizedText.secondaryTexts.Add(string.Empty);
			}
		}


	}

	/// <summary>
	/// Removing at the same index from all three lists keeps them aligned, so later positions shift
	/// down together with the component's language list.
	/// </summary>
	public void RemoveLanguage (string _language)
	{
		languages.Remove (_language);

		foreach (var masterLocalizedText in masterLocalizedTexts) {
			for(int i =0;i<masterLocalizedText.languages.Count;i++){
				if(masterLocalizedText.languages[i] == _language){
					masterLocalizedText.texts.RemoveAt(i);
					masterLocalizedText.secondaryTexts.RemoveAt(i);
					masterLocalizedText.languages.RemoveAt(i);
				}
			}
		}
	}

	/// <summary>
	/// Returns the first non-empty text stored under _language, or an empty string when the
	/// language is missing or its text is empty. i tracks the foreach position so it can index
	/// texts.
	/// </summary>
	public string GetTextForMaster (int _masterIndex, string _language)
	{
		string masterText = string.Empty;
		int i = 0;
		foreach (var item in masterLocalizedTexts[_masterIndex].languages) {
			if(item == _language){
				string text = masterLocalizedTexts[_masterIndex].texts[i];
				if(!string.IsNullOrEmpty(text)){
					masterText = text;
					break;
				}

			}
			i ++;
		}
		return masterText;
	}

	public string GetSecondaryTextForMaster  (int _masterIndex, string _language)
	{
		string masterText = string.Empty;
		int i = 0;
		foreach (var item in masterLocalizedTexts[_masterIndex].languages) {
			if(item == _language){
				string text = masterLocalizedTexts[_masterIndex].secondaryTexts[i];
				if(!string.IsNullOrEmpty(text)){
					masterText = text;
					break;
				}

			}
			i ++;
		}
		return masterText;
	}

	/// <summary>
	/// An empty string is ignored, so this cannot clear a text. An entry created here starts with
	/// no languages, so the text is stored only for languages that AddLanguage has already added to
	/// the entry.
	/// </summary>
	public void SetTextForMaster (int _masterIndex, string _language, string _newText)
	{
		if (_newText == string.Empty) {
			return;
		}
		if (masterLocalizedTexts [_masterIndex] == null) {
			masterLocalizedTexts [_masterIndex] = new MasterLocalizationData ();
		}
		int i = 0;
		foreach (var item in masterLocalizedTexts[_masterIndex].languages) {
			if(item == _language){
				masterLocalizedTexts[_masterIndex].SetTextForLanguage(i, _newText);
				break;
			}
			i ++;
		}
	}

	/// <summary>
	/// Same lookup and rules as SetTextForMaster, applied to the secondary text list.
	/// </summary>
	public void SetSecondaryTextForMaster (int _masterIndex, string _language, string _newText)
	{
		if (_newText == string.Empty) {
			return;
		}
		if (masterLocalizedTexts [_masterIndex] == null) {
			masterLocalizedTexts [_masterIndex] = new MasterLocalizationData ();
		}
		int i = 0;
		foreach (var item in masterLocalizedTexts[_masterIndex].languages) {
			if(item == _language){
				masterLocalizedTexts[_masterIndex].SetSecondaryTextForLanguage(i, _newText);
				break;
			}
			i ++;
		}
	}

	public bool IsLanguageAdded (string _language)
	{
		return languages.Exists(obj => obj.Equals (_language));
	}

	/// <summary>
	/// currentLanguage is set before SetMasterOnCanvas, because that call places the captions for
	/// currentLanguage. The string returned by FitTextInsideBounding, fitted to the master's
	/// bounds, scale and multiLine setting, replaces the stored text for this language.
	/// </summary>
	public void PreviewLanguage (int _masterIndex, int _languageIndex)
	{
		currentLanguage = _languageIndex;
		SetMasterOnCanvas (_masterIndex);
		if (instancedScreenshotText != null) {
			string newTextInCanvas = instancedScreenshotText.FitTextInsideBounding (masterLocalizedTexts [_masterIndex].originalTextScale, masterLocalizedTexts [_masterIndex].textBoundings, masterLocalizedTexts [_masterIndex].multiLine);
			masterLocalizedTexts [_masterIndex].SetTextForLanguage (_languageIndex, newTextInCanvas);
		}
		if (instancedScreenshotSecondaryText != null) {
			string newTextInCanvas = instancedScreenshotSecondaryText.FitTextInsideBounding (masterLocalizedTexts [_masterIndex].secondaryOriginalTextScale, masterLocalizedTexts [_masterIndex].secondaryTextBoundings, masterLocalizedTexts [_masterIndex].secondaryMultiLine);
			masterLocalizedTexts [_masterIndex].SetSecondaryTextForLanguage (_languageIndex, newTextInCanvas);
		}
	}

	public MasterLocalizationData GetCurrentLocalizationData ()
	{
		return masterLocalizedTexts [currentMaster];
	}

	/// <summary>
	/// Creates the caption only once, and only when a prefab is assigned.
	/// </summary>
	public void CreateText ()
	{
		if (instancedScreenshotText == null && screenshotText != null) {
			instancedScreenshotText = Instantiate (screenshotText, canvas.transform.position + Vector3.back * 100, Quaternion.identity) as TextAdapter;
			instancedScreenshotText.transform.parent = canvas.transform;
			// Because it is set after parenting, this is a world position.
			instancedScreenshotText.transform.position = new Vector3 (0, 0, -30);
			instancedScreenshotText.name = "ScreenshotText";
			// Every master records this same starting layout.
			for (int i = 0; i < masters.Length; i ++) {
				SaveTextStateForMaster (i);
			}
			UpdateTextState ();
		}
	}

	public void CreateSecondaryText ()
	{
		if (instancedScreenshotSecondaryText == null && screenshotSecondaryText != null) {
			// This copy stays at its spawn point, 100 units along Vector3.back from the canvas.
			instancedScreenshotSecondaryText = Instantiate (screenshotSecondaryText, canvas.transform.position + Vector3.back * 100, Quaternion.identity) as TextAdapter;
			instancedScreenshotSecondaryText.transform.parent = canvas.transform;
			instancedScreenshotSecondaryText.name = "ScreenshotSecondaryText";
			for (int i = 0; i < masters.Length; i ++) {
				SaveTextStateForMaster (i);
			}
			UpdateTextState ();
		}
	}

	/// <summary>
	/// FindObjectOfType returns one object, which is cached only if it has the name CreateText
	/// assigns. Otherwise null comes back and the search runs again on the next call.
	/// </summary>
	public TextAdapter GetTextFromScene ()
	{
		if (instancedScreenshotText == null) {
			var textInScene = FindObjectOfType (typeof(TextAdapter));
			if (textInScene != null && textInScene.name == "ScreenshotText") {
				instancedScreenshotText = textInScene as TextAdapter;
			}
		}

		return instancedScreenshotText;
	}

	public TextAdapter GetSecondaryTextFromScene ()
	{
		if (instancedScreenshotSecondaryText == null) {
			var textInScene = FindObjectOfType (typeof(TextAdapter));
			if (textInScene != null && textInScene.name == "ScreenshotSecondaryText") {
				instancedScreenshotSecondaryText = textInScene as TextAdapter;
			}
		
		}

		return instancedScreenshotSecondaryText;
	}

	/// <summary>
	/// Applies the saved layout and the text at _languageIndex, which must be a valid position in
	/// that master's lists.
	/// </summary>
	public void ConfigureTextForMaster (int _masterIndex, int _languageIndex)
	{

		if (GetTextFromScene () != null) {
			instancedScreenshotText.transform.localPosition = masterLocalizedTexts [_masterIndex].textLocalPosition;
			instancedScreenshotText.transform.localRotation = masterLocalizedTexts [_masterIndex].textLocalRotation;
			instancedScreenshotText.transform.localScale = masterLocalizedTexts [_masterIndex].textLocalScale;
			instancedScreenshotText.SetText (masterLocalizedTexts [_masterIndex].texts [_languageIndex]);
		}
		if (GetSecondaryTextFromScene () != null) {
			instancedScreenshotSecondaryText.transform.localPosition = masterLocalizedTexts [_masterIndex].secondaryTextLocalPosition;
			instancedScreenshotSecondaryText.transform.localRotation = masterLocalizedTexts [_masterIndex].secondaryTextLocalRotation;
			instancedScreenshotSecondaryText.transform.localScale = masterLocalizedTexts [_masterIndex].secondaryTextLocalScale;
			instancedScreenshotSecondaryText.SetText (masterLocalizedTexts [_masterIndex].secondaryTexts [_languageIndex]);
		}
	}

	/// <summary>
	/// Saves the current master's layout; with no languages it saves nothing.
	/// </summary>
	public void UpdateTextState ()
	{
		if (languages.Count == 0) {
			return;
		}
		SaveTextStateForMaster (currentMaster);
	}

	/// <summary>
	/// Copies each existing caption's local transform into the master's entry;
	/// ConfigureTextForMaster applies it back.
	/// </summary>
	void SaveTextStateForMaster (int _masterIndex)
	{
		if (instancedScreenshotText != null) {
			masterLocalizedTexts [_masterIndex].textLocalPosition = instancedScreenshotText.transform.localPosition;
			masterLocalizedTexts [_masterIndex].textLocalRotation = instancedScreenshotText.transform.localRotation;
			masterLocalizedTexts [_masterIndex].textLocalScale = instancedScreenshotText.transform.localScale;
		}


		if (instancedScreenshotSecondaryText != null) {
			masterLocalizedTexts [_masterIndex].secondaryTextLocalPosition = instancedScreenshotSecondaryText.transform.localPosition;
			masterLocalizedTexts [_masterIndex].secondaryTextLocalRotation = instancedScreenshotSecondaryText.transform.localRotation;
			masterLocalizedTexts [_masterIndex].secondaryTextLocalScale = instancedScreenshotSecondaryText.transform.localScale;
		}
	}



	/// <summary>
	/// Per-master captions: languages, texts and secondaryTexts are parallel lists indexed by
	/// language position, alongside the layout, bounds and fitting settings for the main and
	/// secondary caption.
	/// </summary>
	[System.Serializable]
	public class MasterLocalizationData
	{
		public List<string> languages = new List<string>();
		public List<string> texts = new List<string>();
		public List<string> secondaryTexts = new List<string>();

		public float originalTextScale;
		public bool multiLine;

		public Vector3 textLocalPosition = Vector3.zero + Vector3.back * 100;
		public Quaternion textLocalRotation = Quaternion.identity;
		public Vector3 textLocalScale = Vector3.one;
		public Vector2 textBoundings = new Vector2 (200, 100);

		public float secondaryOriginalTextScale;
		public bool secondaryMultiLine;

		public Vector3 secondaryTextLocalPosition = Vector3.zero + Vector3.back * 100;
		public Quaternion secondaryTextLocalRotation = Quaternion.identity;
		public Vector3 secondaryTextLocalScale = Vector3.one;
		public Vector2 secondaryTextBoundings = new Vector2 (200, 100);


		public MasterLocalizationData ()
		{

		}

		/// <summary>
		/// LastIndexOf returns -1 for a missing language, and the list indexer then throws
		/// ArgumentOutOfRangeException.
		/// </summary>
		public string GetTextForLanguage (string _language)
		{
			string text = string.Empty;
			int index = languages.LastIndexOf (_language);
			text = texts [index];
			return text;
		}

		public string GetTextForLanguage (int _languageIndex)
		{
			return texts [_languageIndex];
		}

		public void SetTextForLanguage (int _languageIndex, string _newText)
		{
			texts [_languageIndex] = _newText;
		}

		public string GetSecondaryTextForLanguage (string _language)
		{
			string text = string.Empty;
			int index = languages.LastIndexOf (_language);
			text = secondaryTexts [index];
			return text;
		}

		public string GetSecondaryTextForLanguage (int _languageIndex)
		{
			return secondaryTexts [_languageIndex];
		}

		public void SetSecondaryTextForLanguage (int _languageIndex, string _newText)
		{
			secondaryTexts [_languageIndex] = _newText;
		}
	}


	/// <summary>
	/// One output size. width and height are stored landscape and swapped by GetWidth and GetHeight
	/// for portrait; enableCustomSize makes customSize the orthographic size.
	/// </summary>
	[System.Serializable]
	public class ScreenshotData
	{
		public string name;
		public int width;
		public int height;
		public bool enableCustomSize;
		public float customSize;
		public bool enable = true;

		public ScreenshotData ()
		{
		}

		public string GetName (string _masterName, string _language)
		{
			 // Master "Title", name "Phone", 960x640 and language "en" give
			 // "Title__Phone_960x640_en.png".
			 return string.Format ("{0}__{1}_{2}x{3}_{4}.png", _masterName, name,width,height, _language);
		}
			
		public int GetWidth (bool _portrait)
		{
			if (!_portrait) {
				return width;
			} else {
				return height;
			}
		}

		public int GetHeight (bool _portrait)
		{
			if (!_portrait) {
				return height;
			} else {
				return width;
			}

		}

		public float GetAspectRatio (bool _portrait)
		{
			return (float)GetWidth (_portrait) / GetHeight (_portrait);
		}

		/// <summary>
		/// 960x640 gives a divisor of 320 and "3:2", while 1136x640 gives 16 and "71:40", so close
		/// ratios get different keys. A 0x0 size gives a divisor of 0, and the integer division
		/// then throws DivideByZeroException.
		/// </summary>
		public string GetFormattedAspectRatio (bool _isPortrait)
		{
			int gcd = GreatestCommonDivisor (GetWidth (_isPortrait), GetHeight (_isPortrait));
			return (GetWidth (_isPortrait) / gcd) + ":" + (GetHeight (_isPortrait) / gcd);
		}

		/// <summary>
		/// Compares this size, oriented like the target, with the target's own ratio. For example,
		/// 4:3 against a 1136x640 texture (1.775) is narrower, so the result is true.
		/// </summary>
		public bool IsMinnorAspectRatio (Texture2D _target)
		{
			return GetAspectRatio (_target.width < _target.height) < (float)(_target.width) / _target.height;
		}

		public bool IsMinnorAspectRatio (float _aspec, bool _portrait)
		{
			return GetAspectRatio (_portrait) < _aspec;
		}

		/// <summary>
		/// The same test with the comparison reversed.
		/// </summary>
		public bool IsMajorAspecRatio (Texture2D _target)
		{
			return GetAspectRatio (_target.width < _target.height) > (float)(_target.width) / _target.height;
		}

		public bool IsMajorAspecRatio (float _aspec, bool _portrait)
		{
			return GetAspectRatio (_portrait) > _aspec;
		}

		/// <summary>
		/// The view is 2 * _orthoSize tall and that height times this size's ratio wide, and both
		/// must fit within the master's pixels. Ortho size 300 at 16:9 gives 600 by about 1067,
		/// which a 1136x640 master contains.
		/// </summary>
		public bool IsContainedInMaster (float _orthoSize, Texture2D _master)
		{
			float originalHeigthInOriginalSize = _orthoSize * 2;
			float originalWidthInOriginalSize = originalHeigthInOriginalSize * GetAspectRatio (_master.width < _master.height);
			if (originalHeigthInOriginalSize <= _master.height && originalWidthInOriginalSize <= _master.width) {
				return true;
			}
			return false;

		}

		/// <summary>
		/// Acts only on a change. Enabling seeds customSize; disabling keeps the old value, which
		/// is then no longer read.
		/// </summary>
		public void ToggleCustomSize (bool _toggle, float _initialCustomSize)
		{
			if (_toggle != enableCustomSize) {
				enableCustomSize = _toggle;
				if (enableCustomSize) {
					customSize = _initialCustomSize;
				}
			}
		}
			
			
	}


	/// <summary>
	/// A named group of sizes; enabled gates both capture and counting.
	/// </summary>
	[System.Serializable]
	public class PublishingPlatform
	{
		public string name;
		public int minScreenshots = 1;
		public int maxScreenshots;
		public bool enabled = true;

		public ScreenshotData[] platformScreenshots;

		public PublishingPlatform ()
		{


		}
	}
}
