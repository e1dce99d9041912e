using UnityEngine;

public class CreditsGenerator : MonoBehaviour
{
	#region Variables
	
	[System.Serializable]
	public class CreditsLineContent
	{
		public string text = null;
		public FontStyle style = FontStyle.Normal;
		public Font fontTTF = null;
		public bool overrideDefaultColor = false;
		public Color color = Color.white;
		public int fontSize = 0;
		public float fontScale = 0;
		public Vector3 extraLineSpacing = Vector3.zero;

	}
	
	// GENERATION
	public bool generateInExecution = false;
	public Transform scrollElements = null;
    public SpriteBorderButton backButton;
    public Renderer backgroundRenderer;
	public Font defaultFont = null;
	public Color defaultColor = new Color(0,0,0,0);
    public int defaultFontSize = 40;
    public int defaultfontScale = 25;
    public Vector3 lineSpacing = new Vector3(0, -100, 0);   // This is the separation between lines, not in worldspace, but with textmesh coordinates (playing with fontsize modifies a lot)
    public TextAlignment textAlignment = TextAlignment.Center;
    public TextAnchor textAnchor = TextAnchor.MiddleCenter;
	public Camera cameraRender = null;
    public Renderer initialListElement = null;      // This is the element that we are taking as reference for cutting the scrolling before going out. Usually the first line of text on our list
    public Renderer lastListElement = null;     // This is the element that we are using for putting the scrolling list to the initial position after passing screen
    public CreditsLineContent[] content = null; // This is our credits list
	private Vector3 lineOffset = Vector3.zero;
    public float zDistanceFromCamera = -1;

	// SCROLLING
	private Vector3 initialListPosition = Vector3.zero;
    private Vector3 lastListPosition = Vector3.zero;
    public float scrollTime = 5.0f;
	private float scrollSpeed = 0;
    private Color backgroundInitialColor;

	#endregion

	#region BasicUnityEvents
	
	// Use this for initialization
	void Start ()
	{
        // Lines are generated relative to this position, so the parent is moved here before
        // GenerateCredits.
        scrollElements.position = transform.position;

		if(generateInExecution)
			GenerateCredits();

		if(cameraRender)
			InitilizeCredits(cameraRender);

        // The background starts fully transparent and Update lerps it back to its original alpha.
        backgroundInitialColor = backgroundRenderer.material.color;
        backgroundRenderer.material.color = new Color(backgroundInitialColor.r, backgroundInitialColor.g, backgroundInitialColor.b, 0);
	}

    private void OnEnable()
    {
        backButton.onTouch += Back;
    }

    void OnDestroy()
    {
        backButton.onTouch -= Back;
    }

    void OnDisable()
    {
        backButton.onTouch -= Back;
    }

    void Back(InputManager.TouchCollision _collisionInfo)
    {
        // Input on the HUD camera is assumed to have been blocked while the credits were open; a
        // missing "HudCamera" object throws here.
        GameObject.Find("HudCamera").GetComponent<InputManager>().ignoreInput = false;
        Destroy(gameObject);
    }

    // This function is to set the credits up, so they are ready to go. The final position will be the limit on the X ayis where the credits will disapear, the initial position will be the extremes (Y) or the screen.
    public void InitilizeCredits(Camera _cameraToRenderCredits)
    {
        Vector3 originOfScreen = _cameraToRenderCredits.ScreenToWorldPoint(Vector3.zero);

        // Top-right corner of the first line's bounds, then taken as an offset from the scroll
        // parent so the list can be moved without losing it.
        Vector3 origin = initialListElement.transform.position + initialListElement.bounds.extents;
        Vector3 positionFromScrollParent = origin - scrollElements.position;

        scrollElements.position = _cameraToRenderCredits.transform.position;
        // Places the list so the first line's corner sits at the screen's bottom edge, i.e. just
        // below view.
        float height = originOfScreen.y - (positionFromScrollParent.y);

        initialListPosition = scrollElements.position;
        initialListPosition.y = height;
        initialListPosition.z += zDistanceFromCamera;
        scrollElements.position = initialListPosition;


        origin = lastListElement.bounds.min;
        lastListPosition = origin - scrollElements.position;
        // The end height is the start plus the last line's depth below the parent, less the first
        // line's offset, so the list stops once the last line has passed.
        lastListPosition.y = (initialListPosition.y) + (Mathf.Abs(lastListPosition.y)) - (Mathf.Abs(positionFromScrollParent.y));
        // Units per second; a scrollTime of 0 gives an infinite speed.
        scrollSpeed = (lastListPosition.y - initialListPosition.y) / scrollTime;
    }

	#endregion

	#region Scrolling

	// Here we are updating the scrolling
	void Update ()
	{
		scrollElements.Translate(Vector3.up * Time.deltaTime * scrollSpeed);

		// This is just a ReSet in order to have continuity on the scrolling
        if (scrollElements.position.y > lastListPosition.y)
			scrollElements.position = initialListPosition;

        // Moves a fraction Time.deltaTime of the remaining gap each frame, so the fade eases in
        // instead of being linear.
        backgroundRenderer.material.color = Color.Lerp(backgroundRenderer.material.color, backgroundInitialColor, Time.deltaTime);
    }
	
	#endregion Scrolling

	#region TextGeneration

	// This function is used to generate the credits lines using the list
	private void GenerateCredits()
	{
		GameObject newTextGameObject = null;
		TextMesh newTextMesh = null;

        // One shared copy tinted with defaultColor serves every line without its own font, leaving
        // the font asset's material unchanged.
        Material defaultMaterial = new Material(defaultFont.material);
        defaultMaterial.color = defaultColor;

		foreach(CreditsLineContent textline in content)
		{
			// In this GameObject we are creating our new text
			newTextGameObject = new GameObject();
			newTextGameObject.name = textline.text;
			newTextGameObject.transform.parent = scrollElements;
			newTextGameObject.AddComponent<MeshRenderer>();
            newTextGameObject.layer = gameObject.layer;

			// Here we are setting the TextMesh info (with default anchor and alignment aproppiate to the worldposition)
			newTextMesh = newTextGameObject.AddComponent<TextMesh>();
            if (textline.fontTTF != null) {
				newTextMesh.font = textline.fontTTF;

                Material ttfMaterial = new Material(textline.fontTTF.material);
                ttfMaterial.color = defaultColor;
                newTextGameObject.renderer.material = ttfMaterial;
            }
			else
            {
				newTextMesh.font = defaultFont;
                newTextGameObject.renderer.material = defaultMaterial;
            }

			// Font size is always a zoom that we have to modify (as bigger as the number is, the text will be more nitide and not affected by sizels) This only modifies in editor
			newTextMesh.fontSize = textline.fontSize;
			// A size of 0 means the line uses the default size; fontScale below follows the same
			// rule.
			if(newTextMesh.fontSize == 0)
				newTextMesh.fontSize = defaultFontSize;

			// Font scale modifies the actual size of the letter in WorldSpace, if your font is too big/small on screen, modify this number in the list, and it will change that line of letters
			if(textline.fontScale != 0)
				newTextGameObject.transform.localScale = Vector3.one * textline.fontScale;
			else
				newTextGameObject.transform.localScale = Vector3.one * defaultfontScale;

			// Here we are anchoring the text
			newTextMesh.alignment = textAlignment;
			newTextMesh.anchor = textAnchor;

            // If a text line is found with override default font color bool, it will color only that line
			if(textline.overrideDefaultColor)
				ChangeTextColor(newTextMesh, textline);
			else
				newTextMesh.text = textline.text;

            // We position the text line next to the last one, depending on the worldSpace.
            newTextGameObject.transform.position = scrollElements.position + lineOffset + textline.extraLineSpacing;

			// We set the offset for generating the next text line.
			lineOffset += lineSpacing + textline.extraLineSpacing;
		}
	}

	// This function is used to override a line style and color
	private void ChangeTextColor(TextMesh _textToChangeColor, CreditsLineContent _textline)
	{
		// Adds a full alpha byte to the colour's hex for TextMesh rich text.
		string hexColor = BravoMaths.ColorToHex(_textline.color) + "ff";

		_textToChangeColor.text = "<color=#" + hexColor + ">" + _textline.text + "</color>";
	}

	#endregion TextGeneration 

}
