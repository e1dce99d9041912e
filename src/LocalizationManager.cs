/*
 * Loads one language column from a delimited text table in Resources into a static Hashtable and
 * answers text lookups from it. A second static table holds English and is used only for fallbacks
 * in debug builds. getInstance creates the single instance on first use, loads English into the
 * English table, then loads the device language into the main table. LoadLanguage finds the header
 * cell that matches the language and maps the first cell of each later row to that row's cell in
 * the same column. GetText and its overloads read only the main table and then substitute tags.
 */
using UnityEngine;
using System;
using System.IO;
using System.Collections;

/// <summary>
/// 
/// Localization Manager.
/// 
/// </summary>
public class LocalizationManager : ScriptableObject {
	
	//=========================================================================

	/// <summary>
	/// The default language. if the users language is not supported be fallback to this language
	/// (it requires the default language files are propertly localized)
	/// </summary>
	public SystemLanguage defaultLanguage = SystemLanguage.English;
	/// <summary>
	/// The path on resources.
	/// </summary>
	public string PathOnResources = "Localization/";
	/// <summary>
	/// Name of the text file.
	/// </summary>
	public string TextFileName = "texts";
	/// <summary>
	/// The text file splitter. Remember to always use the same splitter on all the .txt files
	/// </summary>
	public string TextFileSplitter = ",";

	//=========================================================================

	public delegate void LanguageChangedHandler();
	/// <summary>
	/// Raised after a language column has been read to the end of the file, and again by
	/// forcedLoadLanguageEvent; it carries no arguments, so handlers read texts back through
	/// GetText.
	/// </summary>
	public event LanguageChangedHandler onLanguageChanged;	
	
	/// <summary>
	/// The current index being used, corresponds to the the column index on the language row
	/// </summary>
	private static int currentLanguageIndex;
	/// <summary>
	/// The current language being use as a string 'Spanish', 'English'
	/// </summary>
	private static string currentLanguage = null;

	/// <summary>
	/// The hashtable that contains the texts corresponding to the language currently selected
	/// </summary>
	private static Hashtable textTable;
	/// <summary>
	/// The hashtable containing the english texts. This hashtable is mainly used to debugging purposes
	/// </summary>
	private static Hashtable englishTextTable;
	
	//=========================================================================
	
	private static LocalizationManager m_instance;
	
	#region Public

	/// <summary>
	/// Gets the instance of the LocalizationManager, it follows the singleton pattern
	/// </summary>
	/// <returns>LocalizationManager instance</returns>
	public static LocalizationManager getInstance(){
		// currentLanguage is shared by both tables, so it reads "English" after the preload. If
		// the device language is also English, the second load still runs, because
		// hasLanguageLoaded checks only the main table, which is still empty.
		if (m_instance == null){
			m_instance 			=	ScriptableObject.CreateInstance<LocalizationManager>();
			//preload the english language 
			m_instance.LoadLanguage(SystemLanguage.English, ref englishTextTable);
			//load the first language on string table
			m_instance.LoadLanguage(Application.systemLanguage);
		}
		return m_instance;
	}
	
	/// <summary>
	/// Loads the text and localizes the language specified
	/// </summary>
	/// <returns><c>true</c> if this instance is load; otherwise, <c>false</c>.</returns>
	/// <param name="language">Language.</param>
	public bool LoadLanguage(SystemLanguage language){
		return LoadLanguage(language, ref textTable);
	}

	/// <summary>
	/// Skips all work and returns false when the requested language matches currentLanguage and the
	/// main table has entries. The ref parameter lets a null table be created here and handed back
	/// to the caller's static field.
	/// </summary>
	public bool LoadLanguage(SystemLanguage language, ref Hashtable _textTable){
		bool isLoaded = false;
		// Enum.GetName gives the enum name, for example "Spanish", which must match a header cell,
		// ignoring case.
		string languageString = Enum.GetName(typeof(SystemLanguage), language);
		
		if (currentLanguage != languageString || !hasLanguageLoaded()){
			// Set before the file is read, so it already names the new language even when loading
			// fails or falls back.
			currentLanguage = languageString;

			//Load the file
			string filePath = PathOnResources + TextFileName;
			TextAsset theFile = (TextAsset)Resources.Load(filePath, typeof(TextAsset));
			if(theFile == null){
				Debug.LogError("LocalizationManager.LoadLanguage(" + currentLanguage + "): " + filePath + " file not found");
				return isLoaded;
			}

			//Check the hastable is instanciated or not
			if(_textTable == null){
				_textTable = new Hashtable();
			}
			// Clearing here means that a failed header search leaves this table empty rather than
			// still holding the previous language.
			_textTable.Clear();																										//clears the hashtable if it is already instanciated

			//Read the file
			StringReader sr = new StringReader(theFile.text);
			string textLine;
			bool languageFound = false;
			
			//Read the language row
			if((textLine = sr.ReadLine()) != null){
				// Split treats each character of TextFileSplitter as a separator on its own, so a
				// multi-character splitter divides on any of its characters.
				string[] languages = textLine.Split(TextFileSplitter.ToCharArray());
				
				//Search only for the current language string
				currentLanguageIndex = 0;
				// Example: with the header "Key,English,Spanish", loading Spanish stops with
				// currentLanguageIndex at 2, and that index is then read from every later row.
				while(currentLanguageIndex < languages.Length){
					if (string.Compare(languages[currentLanguageIndex], currentLanguage, StringComparison.OrdinalIgnoreCase) == 0){
						languageFound = true;
						break;
					}
					currentLanguageIndex++;
				}
			}
			
			//the current language was found on the string table
			if (languageFound){
				
				//Insert the key: value pairs until the end of the file is reached
				while(true) {
					//Read a line in the text 
					string aTextCode = sr.ReadLine();
					// A null line marks the end of the text, and only reaching it sets isLoaded to
					// true.
					if (aTextCode != null){
						//Split the line into pieces
						string[] tokens = aTextCode.Split(TextFileSplitter.ToCharArray());
						//The first tokens is the key
						string key = tokens[0];
						//Check the key is not null or empty otherwise skip it
						if(!string.IsNullOrEmpty(key)){
							
							//Another check for duplicated values on the text table
							if (_textTable.ContainsKey(key)){
								// The first occurrence of a key wins; later rows with the same key
								// are logged and dropped.
								Debug.LogError("LocalizationManager.LoadLanguage(" + languageString + "): Duplicated key '" + key + "' on language: " + currentLanguage.ToUpper());
							}
							else {
								//Add the text for the current language only
								if(tokens.Length > currentLanguageIndex){
									//The value for the current language is on the corresponding column and language index
									string value = tokens[currentLanguageIndex];	
									//Add the Key-Value pair
									_textTable.Add(key, value);
								}
								else{
									// Rows shorter than the language column are skipped, so with
									// index 2 the row "HELLO,Hello" leaves HELLO out of the table.
									// A row with an empty cell in that column is stored as an
									// empty string, which GetText turns back into the key.
									Debug.LogError(tokens[0] + " key in " + theFile.name + " has empty value in the selected language" + currentLanguage);
								}
							}
						}
					} else {
						//The end of the file has been reached, break out of the loop
						isLoaded = true;
						break;
					}
				}
				if (onLanguageChanged != null) {
					onLanguageChanged();
				}
			}
			else{//The current language does not appear on the string table, so it is not supported load the default language instead
				Debug.LogWarning("Language: " + language + " not found, loading " + defaultLanguage + " as default");
				// The fallback always targets the main table through the one-argument overload,
				// whichever table was passed in. Its result is not passed up, so this call returns
				// false and does not raise the event itself.
				if (language != defaultLanguage){
					LoadLanguage(defaultLanguage);
				}
			}
			sr.Close();
			theFile = null;
			return isLoaded;
		}
		return isLoaded;
	}
	
	//Allows override of system language, and load specified one
	/// <summary>
	/// Loads the language based on a provided string
	/// </summary>
	/// <returns><c>true</c> if this instance is load; otherwise, <c>false</c>.</returns>
	/// <param name="_language">Language.</param>
	public bool LoadLanguage(string _language){
		return LoadLanguage(ToSystemLanguage(_language));
	}

	/// <summary>
	/// Matches the lowercased input against a two-letter code or an English name; "ES" and
	/// "Spanish" both give Spanish, and anything unlisted gives English.
	/// </summary>
	public SystemLanguage ToSystemLanguage(string _language){
		_language = _language.ToLower();
		SystemLanguage systemLanguage;
		switch (_language){
			case "es":
			case "spanish":
				systemLanguage = SystemLanguage.Spanish;
				break;
			case "en":
			case "english":
				systemLanguage = SystemLanguage.English;
				break;
			case "fr":
			case "french":
				systemLanguage = SystemLanguage.French;
				break;
			case "de":
			case "german":
				systemLanguage = SystemLanguage.German;
				break;
			case "it":
			case "italian":
				systemLanguage = SystemLanguage.Italian;
				break;
			case "pt":
			case "portuguese":
				systemLanguage = SystemLanguage.Portuguese;
				break;
			case "ja":
			case "japanese":
				systemLanguage = SystemLanguage.Japanese;
				break;
			case "zh":
			case "chinese":
				systemLanguage = SystemLanguage.Chinese;
				break;
			case "ko":
			case "korean":
				systemLanguage = SystemLanguage.Korean;
				break;
			default:
				systemLanguage = SystemLanguage.English;
				break;
		}
		return systemLanguage;
	}

	/// <summary>
	/// Raises onLanguageChanged again without reloading any text, so handlers that subscribed after
	/// the last load still get called.
	/// </summary>
	public void forcedLoadLanguageEvent(){ //This is needed because when change scene the language onLanguageChanged can be null because it is removed on destroy event
		if (onLanguageChanged != null) {
			onLanguageChanged();
		}
	}

	/// <summary>
	/// Example: "de" becomes "German", the same form that LoadLanguage compares against header
	/// cells.
	/// </summary>
	public string NormalizeLanguage(string _language){
		return ToSystemLanguage(_language).ToString();
	}
	
	/// <summary>
	/// Determines if the there is a language already loaded
	/// </summary>
	/// <returns><c>true</c> if this instance has a language already loaded; otherwise, <c>false</c>.</returns>
	public bool hasLanguageLoaded(){
		// Only the main table counts; the English table loaded by getInstance never makes this
		// true.
		if(textTable != null && textTable.Count > 0){
			return true;
		}
		return false;
	}
	
	/// <summary>
	/// Gets the name of the language loaded as a string
	/// </summary>
	/// <returns>The name of the language loaded</returns>
	public string getLanguageLoaded(){
		return currentLanguage;
	}
	
	/// <summary>
	/// Determines if a key exist or not in the text table
	/// </summary>
	/// <returns><c>true</c> if the key exist otherwise; returns <c>false</c>.</returns>
	/// <param name="key">Key to look for</param>
	public bool ContainsKey(string key){
		bool hasKey = false;
		if (hasLanguageLoaded()){
			return textTable.ContainsKey(key);
		}
		return hasKey;
	}
	
	/// <summary>
	/// Gets the corresponding text value for the specified key.
	/// </summary>
	/// <returns>The corresponding text for the key for the current language</returns>
	/// <param name="key">Key.</param>
	public string GetText(string key) {
		// Lookup order: a null key or no loaded language gives an empty string; a stored empty
		// value gives the key itself. A missing key also gives the key, except in development
		// builds, where the English text (or the key) is wrapped in a colour tag so that
		// untranslated entries stand out.
		if (key == null) {
			return string.Empty;
		}
		if(hasLanguageLoaded()){
			if (textTable.ContainsKey(key)){
				string result = (string)textTable[key];
				if (result == string.Empty) {
					return key;
				}
				return result;
			} else if (Debug.isDebugBuild) {
				if (englishTextTable != null && englishTextTable.ContainsKey(key)){
					string result = (string)englishTextTable[key];
					if (result == string.Empty) {
						return "<color=#FF00BFFF>" + key + "</color>";
					} else {
						return "<color=#FF00BFFF>" + result + "</color>";
					}
				} else {
					return "<color=#FF00BFFF>" + key + "</color>";
				}
			}
			return key;
		} else {
			return string.Empty;
		}
	}

	/// <summary>
	/// Gets the text with a replace map.
	/// </summary>
	/// <returns>The text whit a result get.</returns>
	/// <param name="key">Key.</param>
	/// <param name="tagToReplace">Tag to replace.</param>
	/// <param name="newText">New text.</param>
	public string GetText(string key, string tagToReplace, string newText) {
		// Substitution is skipped only for an empty result, that is, when no language is loaded or
		// the key is null.
		string result = GetText(key);
		if(!string.IsNullOrEmpty(result)){
			result = replaceTextTag(result,tagToReplace,newText);
		}
		return result;
	}

	/// <summary>
	/// Gets the text with a replace map.
	/// </summary>
	/// <returns>The text whit a result get.</returns>
	/// <param name="key">Key.</param>
	/// <param name="tagsToReplace">Arrays of tags to replace.</param>
	/// <param name="newTexts">Arrays of new texts.</param>
	public string GetText(string key, string[] tagsToReplace, string[] newTexts) {
		string result = GetText(key);
		if(!string.IsNullOrEmpty(result)){
			// Pairs are applied in order, each one to the previous output, so newTexts needs at
			// least as many entries as tagsToReplace. Inserted text that contains a later tag is
			// replaced again.
			for(int i=0;i<tagsToReplace.Length;i++){
				result = replaceTextTag(result,tagsToReplace[i],newTexts[i]);
			}
		}
		return result;
	}

	/// <summary>
	/// Gets the text lines.
	/// </summary>
	/// <returns>Number of lines for the text.</returns>
	/// <param name="key">Key.</param>
	public int GetTextLines(string key) {
		// Counts the pieces separated by '|': "a|b|c" gives 3, a value with no bar gives 1, and an
		// unknown key gives 0.
		if(textTable != null){
			if (textTable.ContainsKey(key)){
				var texts = ((string)textTable[key]).Split("|"[0]);
				return texts.Length;
			} else {
				return 0;
			}
		} else {
			return 0;
		}
	}

	private string replaceTextTag(string _text, string _tag, string _newText){
		string result = _text;
		// Replaces every occurrence. When the tag is absent, the text comes back unchanged and
		// only an error is logged.
		if (result.Contains(_tag)){
			result = result.Replace(_tag, _newText);
		} else {
			Debug.LogError("LocalizationManager.replaceTextTag(" + _text + ", " + _tag + ", " + _newText + "): Text not contain tag '" + _tag + "'");
		}
		return result;
	}
	#endregion
}
