/*
 * Spinning texture drawn while on is true. Show sets an offset from the screen centre in base
 * units, and Hide stops the drawing.
 */
using UnityEngine;

public class LoadingIndicator : MonoBehaviour
{
	public bool on = false;
	
	public Texture2D loadingIndicatorTex;
	
	private Quaternion quat = Quaternion.identity;
	private Matrix4x4 matrix = Matrix4x4.identity;
	public float speedFactor = 200;
	
	private Rect texRect = new Rect(0f,0f,32,32);
	
	private Vector2 offset = Vector2.zero;
			
	void Start()
	{
		// The size is read from the inspector texture before it is swapped for the
		// resolution-specific one, so texRect stays in base units for ScaledRectCenter to scale.
		texRect.width = loadingIndicatorTex.width;
		texRect.height = loadingIndicatorTex.height;
		
		loadingIndicatorTex = Resources.Load(ScreenCtrl.instance.ResourcePath+loadingIndicatorTex.name, typeof(Texture2D)) as Texture2D;
	}
	
	public void Show()
	{
		Show(Vector2.zero);
	}
	
	public void Show(Vector2 pos)
	{
		offset = pos;
		on = true;
	}
	
	public void Hide()
	{
		on = false;
	}

	void OnGUI()
	{		
		if(on)
		{
			// The angle grows with time at speedFactor degrees per second, so 200 turns it 200°
			// each second.
			quat.eulerAngles = new Vector3(0f,0f,Time.time*speedFactor);
			matrix = Matrix4x4.TRS(ScreenCtrl.instance.matrixCenter-new Vector3(Screen.width*0.5f,Screen.height*0.5f,0)+new Vector3(offset.x,offset.y,0)*ScreenCtrl.instance.ScaleFactor, quat, Vector3.one);
			GUI.matrix = matrix;
			
			GUI.DrawTexture(ScreenCtrl.instance.ScaledRectCenter(texRect),loadingIndicatorTex);
		}
	}
}
