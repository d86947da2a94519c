/*
 * Draws the flag and a "country, continent" label at the top left through ScreenCtrl's scaled GUI
 * matrix, and shows a spinning indicator while CountryDetection is still running. Tapping the flag
 * switches to a two-character text entry. Return or closing the touch keyboard restarts detection
 * with the typed code.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class DisplayCountry : MonoBehaviour
{
	public SingleGUIStyle labelStyle;
	public SingleGUIStyle inputfieldStyle;
	
	public CountryDetection countryDetection;
	
	public LoadingIndicator loadingIndicator;
	
	public Texture2D vignette;
	
	private bool inputManually = false;
	public TouchScreenKeyboard keyboard;
	private string inputCC = string.Empty;
	
	public Vector2 offset = new Vector2(10,10);

	void Awake()
	{
		// The indicator is centred on the flag area: with the default offset and a 56×42 flag that
		// is (10+28, 10+21) = (38, 31).
		loadingIndicator.Show(new Vector2(offset.x+0.5f*countryDetection.flagDimensions.x, offset.y+0.5f*countryDetection.flagDimensions.y));

		StartCoroutine(countryDetection.Locate());
	}

	void Start () 
	{
		// get styles
		labelStyle = Resources.Load(ScreenCtrl.instance.ResourcePath+labelStyle.name, typeof(SingleGUIStyle)) as SingleGUIStyle;
		// Each style is replaced by the asset of the same name under the resolution folder, so
		// ScreenCtrl and both inspector references must exist by Start.
		inputfieldStyle = Resources.Load(ScreenCtrl.instance.ResourcePath+inputfieldStyle.name, typeof(SingleGUIStyle)) as SingleGUIStyle;
	}

	void ProcessManualInput()
	{
		Debug.Log("ProcessManualInput");
		
		loadingIndicator.Show(new Vector2(offset.x+0.5f*countryDetection.flagDimensions.x, offset.y+0.5f*countryDetection.flagDimensions.y));
		
		// Locate(string) ignores saved data. Input shorter than two characters passes "XX", which
		// Locate treats as unknown, so it falls back to the IP lookup.
		if(inputCC.Length >=2)
		{
			StartCoroutine(countryDetection.Locate(inputCC.Substring(0,2).ToUpper()));
		}
		else
		{
			StartCoroutine(countryDetection.Locate("XX"));
		}
		
		// StartCoroutine runs Locate up to its first yield at once, so done is already false and
		// the next OnGUI shows the indicator, not the old result.
		inputManually = false;
	}

	void OnGUI()
	{
		GUI.matrix = ScreenCtrl.instance.matrix;
		GUI.DrawTexture(ScreenCtrl.instance.FullScreenRect(), vignette);
		
		if(countryDetection.done)
		{
			if(loadingIndicator.on)
			{
				loadingIndicator.Hide();
			}

			if(inputManually==false)
			{
				if(countryDetection.flagTexture != null)
				{
					GUI.DrawTexture(ScreenCtrl.instance.ScaledRectTopLeft(offset.x,offset.y,countryDetection.flagDimensions.x,countryDetection.flagDimensions.y), countryDetection.flagTexture);
				}
				
				if(countryDetection.countryName!=string.Empty)
				{
					GUI.Label(ScreenCtrl.instance.ScaledRectTopLeft(offset.x+countryDetection.flagDimensions.x+5,offset.y,400,countryDetection.flagDimensions.y), countryDetection.countryName+", "+countryDetection.continentName, labelStyle.style);
				}
				else
				{
					GUI.Label(ScreenCtrl.instance.ScaledRectTopLeft(offset.x+countryDetection.flagDimensions.x+5,offset.y,400,countryDetection.flagDimensions.y), countryDetection.statusMessage, labelStyle.style);
				}
								
				if(GUI.Button(ScreenCtrl.instance.ScaledRectTopLeft(offset.x,offset.y,countryDetection.flagDimensions.x,countryDetection.flagDimensions.y), GUIContent.none, GUIStyle.none))
				{
					inputManually = true;
					inputCC = string.Empty;
					keyboard = TouchScreenKeyboard.Open(string.Empty, TouchScreenKeyboardType.Default, false, false);
				}
			}
			else
			{
				if(keyboard!=null)
				{
					inputCC = keyboard.text;
					
					if(keyboard.done)
					{
						inputCC = keyboard.text;
						keyboard = null;
						
						ProcessManualInput();
					}
				}
				
				// Return confirms from a hardware keyboard, and the text field is not drawn for
				// that event.
				if(Event.current.keyCode == KeyCode.Return)
				{
					ProcessManualInput();
				}
				else
				{
					GUI.SetNextControlName ("CCField");
					inputCC = GUI.TextField(ScreenCtrl.instance.ScaledRectTopLeft(offset.x,offset.y,countryDetection.flagDimensions.x,countryDetection.flagDimensions.y), inputCC, inputfieldStyle.style);
					
					if(inputCC.Length>2)
					{
						inputCC = inputCC.Substring(0,2);
					}
					
					// Focus is forced on every GUI pass so typing goes straight into the field.
					GUI.FocusControl ("CCField");
					
					GUI.Label(ScreenCtrl.instance.ScaledRectTopLeft(offset.x+countryDetection.flagDimensions.x+5,offset.y,400,countryDetection.flagDimensions.y), "Enter Country Code", labelStyle.style);
				}
			}
		}
		else
		{
			// Detection may be running while the indicator is hidden; it is then shown again, here
			// near the screen centre.
			if(loadingIndicator.on==false)
			{
				loadingIndicator.Show(new Vector2(0, -20));
			}
		}
	}
}
