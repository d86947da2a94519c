/*
 * Scene-wide singleton for resolution-independent GUI layout. Awake picks a level from the screen
 * dpi, which indexes the parallel dpi, screenWidth, resourcePath and scaleFactor arrays. Update
 * keeps matrixCenter at the screen middle and rebuilds matrix (translate to matrixCenter, rotate
 * by matrixAngle, then scale) only when an input changes. The ScaledRect helpers turn base-unit
 * rectangles into coordinates relative to matrixCenter, so they land correctly only when callers
 * first set GUI.matrix to matrix.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class ScreenCtrl : MonoBehaviour 
{	
	public int currentLevel = 0;

	static ScreenCtrl s_Instance = null;
	/// <summary>
	/// Found and cached on first access; returns null with a warning when no object exists.
	/// </summary>
	public static ScreenCtrl instance
	{
		get
		{
			if(s_Instance == null)
			{
				s_Instance = FindObjectOfType(typeof (ScreenCtrl)) as ScreenCtrl;
				if (s_Instance == null)
				{
		            Debug.LogWarning("Could not locate an ScreenCtrl object. You have to have exactly one ScreenCtrl in the scene.");
		        }
			}
			return s_Instance;
		}
	}
	
	/// <summary>
	/// All four arrays are read with the same index. The dpi thresholds must ascend so that Awake
	/// picks the highest one exceeded.
	/// </summary>
	public float[] dpi = new float[]{
		0,
		210
	};
	public int[] screenWidth = new int[]{
		480,
		960
	};
	public string[] resourcePath = new string[]{
		"100percent/",
		"200percent/"
	};
	public float[] scaleFactor = new float[]{
		1,
		2
	};

	public bool centerMatrixOnScreen = true;
	
	public float matrixAngle = 0;
	
	public Matrix4x4 matrix = Matrix4x4.identity;
	
	public Vector3 matrixCenter = Vector3.zero;
	public Vector3 matrixCenterOffset = Vector3.zero;
	public Vector3 matrixScale = Vector3.one;
	
	private Quaternion quat = Quaternion.identity;
	
	private float prevMatrixAngle = -1;
			
	private Vector3 prevMatrixCenter;
	private Vector3 prevMatrixCenterOffset;
	private Vector3 prevMatrixScale;
	private Vector3 matpos;
	
	public bool showDebugInfo = false;

	public void Awake()
	{
		Debug.Log("ScreenCtrl: "+ Screen.width +"x"+ Screen.height +" @ "+ Screen.dpi +" dpi");
		
		// Takes the last threshold the dpi exceeds: 326 dpi passes 0 and 210, which gives level 1,
		// and 160 dpi gives level 0. A dpi of 1 or less keeps the inspector level.
		if(Screen.dpi>1)
		{
			for(int i=0;i<dpi.Length;i++)
			{
				if(Screen.dpi>dpi[i])
				{
					currentLevel = i;
				}
			}
		}
		else if(Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.Android){
		}
	}
	
	public float ScaleFactor
	{
		get
		{
			return scaleFactor[currentLevel];
		}
	}
	
	public string ResourcePath
	{
		get
		{
			return resourcePath[currentLevel];
		}
	}
	
	public Rect ScaledRect(float x, float y, float width, float height)
	{
		return ScaledRect(new Rect(x,y,width,height));
	}
	
	public Rect ScaledRect(Rect baseRect)
	{
		baseRect.x *= ScaleFactor;
		baseRect.y *= ScaleFactor;
		baseRect.width *= ScaleFactor;
		baseRect.height *= ScaleFactor;
		
		return baseRect;
	}
	
	public Rect ScaledRectTopLeft(float xDistanceFromCorner, float yDistanceFromCorner, float width, float height)
	{
		return ScaledRectTopLeft(new Rect(xDistanceFromCorner,yDistanceFromCorner,width,height));
	}
	
	public Rect ScaledRectTopLeft(Rect baseRect)
	{
		// Subtracting matrixCenter cancels the matrix translation. On a 960×640 screen with centre
		// (480,320) and scale 2, the rect (10,10,56,42) becomes (-460,-300,112,84) and is drawn at
		// (20,20).
		baseRect.x = -matrixCenter.x + baseRect.x*ScaleFactor;
		baseRect.y = -matrixCenter.y + baseRect.y*ScaleFactor;
		baseRect.width *= ScaleFactor;
		baseRect.height *= ScaleFactor;
		
		return baseRect;
	}
	
	public Rect ScaledRectTopRight(float xDistanceFromCorner, float yDistanceFromCorner, float width, float height)
	{
		return ScaledRectTopRight(new Rect(xDistanceFromCorner,yDistanceFromCorner,width,height));
	}
	
	public Rect ScaledRectTopRight(Rect baseRect)
	{
		// Measures from the right edge. With width 960, centre 480 and scale 2, the rect
		// (5,_,200,_) gives 960-480-410 = 70, so after the translation its right side lies 10 px
		// inside the edge.
		baseRect.x = Screen.width - matrixCenter.x - (baseRect.x+baseRect.width)*ScaleFactor;
		baseRect.y = -matrixCenter.y + baseRect.y*ScaleFactor;
		baseRect.width *= ScaleFactor;
		baseRect.height *= ScaleFactor;
		
		return baseRect;
	}
	
	public Rect ScaledRectBottomLeft(float xDistanceFromCorner, float yDistanceFromCorner, float width, float height)
	{
		return ScaledRectBottomLeft(new Rect(xDistanceFromCorner,yDistanceFromCorner,width,height));
	}
	
	public Rect ScaledRectBottomLeft(Rect baseRect)
	{
		baseRect.x = -matrixCenter.x + baseRect.x*ScaleFactor;
		// The same mirroring, applied vertically from the bottom edge.
		baseRect.y = Screen.height - matrixCenter.y - (baseRect.y+baseRect.height)*ScaleFactor;
		baseRect.width *= ScaleFactor;
		baseRect.height *= ScaleFactor;
		
		return baseRect;
	}
	
	public Rect ScaledRectBottomRight(float xDistanceFromCorner, float yDistanceFromCorner, float width, float height)
	{
		return ScaledRectBottomRight(new Rect(xDistanceFromCorner,yDistanceFromCorner,width,height));
	}
	
	public Rect ScaledRectBottomRight(Rect baseRect)
	{
		baseRect.x = Screen.width - matrixCenter.x - (baseRect.x+baseRect.width)*ScaleFactor;
		baseRect.y = Screen.height - matrixCenter.y - (baseRect.y+baseRect.height)*ScaleFactor;
		baseRect.width *= ScaleFactor;
		baseRect.height *= ScaleFactor;
		
		return baseRect;
	}
	
	public Rect ScaledRectCenter(float xDistanceFromCorner, float yDistanceFromCorner, float width, float height)
	{
		return ScaledRectCenter(new Rect(xDistanceFromCorner,yDistanceFromCorner,width,height));
	}
	
	public Rect ScaledRectCenter(Rect baseRect)
	{
		// The x and y values offset the rect's centre from the screen middle. Half sizes are
		// rounded so whole-pixel positions stay whole.
		baseRect.x = -matrixCenter.x + Mathf.Round(Screen.width*0.5f) + (baseRect.x - Mathf.Round(baseRect.width*0.5f))*ScaleFactor;
		baseRect.y = -matrixCenter.y + Mathf.Round(Screen.height*0.5f) + (baseRect.y - Mathf.Round(baseRect.height*0.5f))*ScaleFactor;
		baseRect.width *= ScaleFactor;
		baseRect.height *= ScaleFactor;
		
		return baseRect;
	}
	
	public Rect FullScreenRect()
	{
		// Unscaled, so it always covers the full screen under the standard matrix.
		return new Rect(-matrixCenter.x, -matrixCenter.y, Screen.width, Screen.height);
	}

	public Vector2 ScaledVector2(float x, float y)
	{
		return ScaledVector2(new Vector2(x,y));
	}
	
	public Vector2 ScaledVector2(Vector2 baseVector2)
	{
		return baseVector2 * ScaleFactor;
	}
		
	public Vector2 AlignInput(Vector2 input)
	{
		// Screen input counts y up from the bottom and GUI space counts y down, so y is flipped
		// before the matrix is undone.
		var inputPos = new Vector3(input.x,Screen.height - input.y,0);
		var alignedInput = matrix.inverse.MultiplyPoint3x4(inputPos);
		
		return new Vector2(alignedInput.x,alignedInput.y);
	}
	
	private int savedScreenWidth;
	private int savedScreenHeight;
	
	/**
	 * this ensures, that the game world stays aligned when the phone changes orientation (has effect on the matrixCenter)
	 */
	private void CheckScreenDimensions()
	{
		if (Screen.width != savedScreenWidth || Screen.height != savedScreenHeight || matrixCenterOffset!=prevMatrixCenterOffset)
		{
			if(centerMatrixOnScreen)
			{
				// A 960×640 screen with zero offset gives (480,320). When centerMatrixOnScreen is
				// false, only the saved sizes are updated.
				matrixCenter.x = Mathf.Round(Screen.width*0.5f) + matrixCenterOffset.x;
				matrixCenter.y = Mathf.Round(Screen.height*0.5f) + matrixCenterOffset.y;
			}
			
			savedScreenWidth = Screen.width;
			savedScreenHeight = Screen.height;
			
			prevMatrixCenterOffset = matrixCenterOffset;
		}
	}
	
	void Update()
	{	
		// first of all correct screen width/height to align on screen correctly
		CheckScreenDimensions();
		
		// check scene specific rotation settings
		if(matrixAngle!=prevMatrixAngle)
		{
			// quat is kept between frames and rebuilt only when the angle changes.
			quat.eulerAngles = new Vector3(0f,0f,matrixAngle);
		}
		
		// prevMatrixAngle starts at -1, so the first Update always builds the matrix even when
		// matrixAngle is 0.
		if(matrixAngle!=prevMatrixAngle || matrixCenter!=prevMatrixCenter || matrixScale!=prevMatrixScale)
		{
			matrix = Matrix4x4.TRS(matrixCenter, quat, matrixScale);
			
			prevMatrixAngle = matrixAngle;
			
			prevMatrixCenter = matrixCenter;
			prevMatrixScale = matrixScale;
		}
	}
	
	void OnGUI()
	{
		if(showDebugInfo)
		{
			GUI.matrix = matrix;
			GUI.Label(ScreenCtrl.instance.ScaledRectBottomRight(5f,5f,200,40f),Screen.width+"x"+Screen.height+"px @ "+Screen.dpi.ToString("0.00")+" dpi");
		}
	}
}
