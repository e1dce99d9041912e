using UnityEngine;

/// <summary>
/// Base for text components that localize a key, fit single-line text into a box by scaling, or
/// wrap multiline text to a box width.
/// </summary>
public abstract class BravoText : MonoBehaviour 
{
	#region Public vars

	////////////////Fixed text////////////////////////////////////////////
	//Flag to check text localizable to use
	public bool localizable;
	//Flag to check if font has a fixed size based on text bounds
	public bool fixedText;
	//Flag to check if has to be multiline.
	public bool multiline;
	
	//Flag to check if bounds have to be calculated once and freeze.
	public bool freezeBounds;
	
	//Dimensions to fix text bounds in.
	public Vector2 dimensions;

	//Boolean value to keep the original aspect ratio of the sprite text
	public bool keepAspectRatio = true;
	
	//Max scaling values for a text
	public Vector2 maxScale = Vector2.one;

	//Anchor for fixedText bounds
	public Transform anchor;
	////////////////////////////////////////////////////////////////////

	public Color textColor = Color.white;


	#endregion Public vars        

	#region Private vars
	//ORIGINAL TEXT/KEY
	private string originalText;
	private string[] tags;
	private string[] values;
	private bool boundsCalculated;

	//Used to provide a way to avoid manipulation when reusing a siingle ModalCanvas
	[HideInInspector]
	public string noManipulableText;
	
	#endregion Private vars

	#region MonoBehaviour
	public virtual void Awake()
	{
		noManipulableText = null;
		
		// Captured before SetKey so the authored text is treated as the localization key.
		originalText = GetText ();
		
		if( localizable )
		{
			SetKey( GetText() );
		}
		
		SetMultiLine ( multiline );
	}

	private void Start()
	{
		UpdateScale();
		ApplyColor();
	}
	
	private void OnEnable()
	{
		if(localizable)
		{
			LocalizationManager.getInstance().onLanguageChanged += OnLanguageChanged;
		}
		
		UpdateScale();
	}
	
	private void OnDisable()
	{
		if( localizable )
		{
			LocalizationManager.getInstance().onLanguageChanged -= OnLanguageChanged;
		}
	}

	#endregion MonoBehaviour

	#region Abstract methods
	protected abstract void SetTextWithoutUpdateScale ( string _newText );
	
	public abstract string GetText ();
	protected abstract Vector2 GetSize ();
	protected abstract Vector2 GetOffset ();

	public abstract void SetMultiLine ( bool _isMultiline );

	protected abstract void SetScale ( float _xscale , float _yscale);
	public abstract Vector2 GetScale ();
	protected abstract void ResetScale ();

	protected abstract void ApplyColor ();
	#endregion Abstract methods

	#region Virtual methods

	#region Publish Methods

	public void SetText ( string _newText )
	{
		SetTextWithoutUpdateScale ( _newText );
		CommonActions ();
	}
	
	public void SetText ( int _int )
	{
		SetTextWithoutUpdateScale ( _int.ToString() );
		CommonActions ();
	}
	
	public void SetText ( float _float )
	{
		SetTextWithoutUpdateScale( _float.ToString() );
		CommonActions ();
	}

	/// <summary>
	/// Multiline text must be rewrapped on every change, so the freeze flag is cleared before
	/// UpdateScale.
	/// </summary>
	private void CommonActions ()
	{
		if ( multiline )
		{
			boundsCalculated = false;
		}
		UpdateScale ();
	}
	
	//Metodo que recibe un mensajem del observer.
	public void OnLanguageChanged()
	{
		// Texts set with tags are retranslated with the same tags and values on a language change.
		if( tags == null )
		{
			TranslateText ();
		}
		else
		{
			TranslateText ( tags, values );
		}
	}
	
	//Traduce los textos sin tags
	private void TranslateText()
	{
		if ( LocalizationManager.getInstance().hasLanguageLoaded() )
		{
			SetText( LocalizationManager.getInstance().GetText( originalText )) ;
		}
		else
		{
			Debug.LogWarning("LocalizableFixedText.hasLanguageLoaded(): text '"+originalText+"' couldn't be find. Localization manager has no Language loaded");
		}
	}
	
	//Traduce los widgets con tags
	private void TranslateText( string[] _tags, string[] _values )
	{
		if ( LocalizationManager.getInstance().hasLanguageLoaded() )
		{
			SetText( LocalizationManager.getInstance().GetText( originalText, _tags, _values)) ;
		}
		else
		{
			Debug.LogWarning("LocalizableFixedText.hasLanguageLoaded(): text '"+originalText+"' couldn't be find. Localization manager has no Language loaded");
		}
	}
	
	//Establece una key y la traduce.
	public void SetKey( string _newKey )
	{		
		originalText = _newKey;
		tags = null;
		values = null;
		TranslateText();
	}
	
	//Establece una key con tags y la traduce.
	public void SetKey( string _newKey, string[] _tags, string[] _values ) 
	{
		originalText = _newKey;
		tags = _tags;
		values = _values;
		TranslateText ( _tags, _values );
	}
	
	//Devuelve la key
	public string GetKey()
	{
		return originalText;
	}
	
	public void ToggleFixedText( bool _isFixed )
	{
		fixedText = _isFixed;
		// A zero dimension disables fitting in UpdateScale, so the current text size is taken as
		// the box.
		if ( dimensions.x == 0 || dimensions.y == 0 )
		{
			Vector2 size = GetSize();
			dimensions = size;
		}
	}
	

	
	//Devuelve el centro de un textMesh en coordenadas locales
	public Vector3 GetLocalCenter ()
	{
		Vector2 offset = GetOffset ();
		
		float x = 0;
		float y = 0;
		
		float xSign = Mathf.Sign ( offset.x );
		float ySign = Mathf.Sign ( offset.y );
		
		float xBound = dimensions.x;
		float yBound = dimensions.y;
		
		// Offsets inside half the box snap to the box edge; e.g. box width 10 and offset 3 give x
		// = -5.
		if( Mathf.Abs( offset.x ) < xBound / 2 && offset.x != 0)
		{
			x = ( xBound / 2 * xSign ) * -1;
		}
		else
		{
			x = offset.x * -1;
		}
		
		if( Mathf.Abs( offset.y ) < yBound / 2 && offset.y != 0)
		{
			y = ( yBound / 2 * ySign );
		}
		else
		{
			y = offset.y;
		}

		return Vector3.zero + ( Vector3.right * x ) + ( Vector3.up * y );
	}

	/// <summary>
	/// Measures by temporarily swapping the displayed text and restoring it, so it must not run
	/// while the text is expected to stay unchanged.
	/// </summary>
	private float GetWordLength ( string _word )
	{
		float width = 0;
		string originalText = GetText();
		
		SetTextWithoutUpdateScale ( _word );
		
		width = GetSize().x;
		
		SetTextWithoutUpdateScale ( originalText );
		
		return width;
	}

	//Forzar la actualización del tamaño del mesh.
	public void UpdateScale ()
	{		
		// With freezeBounds, fitting happens only once per play session until a multiline SetText
		// clears the flag.
		if( freezeBounds && boundsCalculated && Application.isPlaying )
			return;
		
		boundsCalculated = true;

		if( dimensions.x != 0 && dimensions.y != 0 && transform.localScale != Vector3.zero )
		{
			if( fixedText && !multiline )//Texto dimensionado y de una sola linea
			{
				// Scale is reset first so the measured size is the unscaled text size.
				ResetScale();
				Vector2 textBounds = GetSize ();
				float xScale = 1;
				float yScale = 1;
				
				float maxWidth = (dimensions.x) * transform.localScale.x;
				float maxHeight = (dimensions.y) * transform.localScale.y;
				
				xScale = maxWidth / textBounds.x;
				yScale = maxHeight / textBounds.y;
				
				// E.g. box 200x40 and text 100x10 give 2 and 4; keeping the ratio uses 2 for both.
				if ( keepAspectRatio && (xScale != yScale) )
				{
					yScale = xScale = Mathf.Min ( xScale, yScale );
				}

				// Limitamos el máximo de scalado para el texto.
				xScale = Mathf.Clamp ( xScale, 0, maxScale.x );
				yScale = Mathf.Clamp ( yScale, 0, maxScale.y );
				
				SetScale( xScale, yScale );
			}
			else if( fixedText && multiline ) //Texto dimensionado y de varias lineas... heredando su escala.
			{
				string textToCheck = string.Empty;
				string[] words = null;
				string space = null;
				
				// Existing line breaks are flattened so the text is rewrapped from scratch each
				// time.
				textToCheck = GetText().Replace (System.Environment.NewLine, " ").Replace ("\n", " ");
				words = textToCheck.Split ( new char[] {' '});
				space = " ";
				
				string newText = string.Empty;
				string line = string.Empty;
				
				if( words.Length > 0 )
				{
					
					foreach ( string word in words )
					{
						float textSize = GetWordLength ( line + space + word );
						
						// A single word wider than the box still takes a line of its own; it is
						// never split.
						if( textSize > dimensions.x )
						{
							newText = newText + line + "\n";
							line = word;
						}
						else if ( string.IsNullOrEmpty( line ) )
						{
							line = word;
						}
						else
						{
							line = line + space+word;							
						}
						
					}
					
					if ( !string.IsNullOrEmpty( line ) )
					{
						newText += line;
					}	

					// Removes the leading break produced when the first word already overflows.
					newText = newText.Trim("\n".ToCharArray());

					SetTextWithoutUpdateScale( newText );
				}
				else
				{
					SetTextWithoutUpdateScale ( GetText () );
				}
				
				if ( dimensions.x != 0 )
				{
					if ( GetSize ().y != 0 )
					{
						// Box height follows the wrapped text so later layout uses the real
						// height.
						dimensions = new Vector2( dimensions.x, GetSize ().y );
					}
				}
				
			}
			
			if( anchor != null )
			{
				// Places the anchor at the text's right edge, level with its offset.
				anchor.position = new Vector3( transform.position.x + ( -1 * GetOffset ().x ) + ( GetSize ().x / 2 ),
				                              transform.position.y + GetOffset ().y, 
				                              transform.position.z );
			}
		}
	}
	#endregion Publish Methods
	
	//Visor de colores para el inspector.
	public void SetColor ( Color _color )
	{
		textColor = _color;
		if( Application.isPlaying )
		{
			ApplyColor ();		
		}
	}

	public Color GetColor()
	{
		return textColor;
	}
	
	//Agregar texto al texto actual
	public void AppendText ( string _textToAppend )
	{
		SetText ( GetText () + _textToAppend );
	}

	public bool IsInTestMode()
	{
		return !string.IsNullOrEmpty( noManipulableText );
	}

	#endregion Virtual methods

}
