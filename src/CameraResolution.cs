/*
 * Letterboxes the camera to a 9:16 portrait aspect. It also clears the full screen to black before
 * culling, so the unused bands show black.
 */
using UnityEngine;

public class CameraResolution : MonoBehaviour
{
	int ScreenSizeX = 0;
	int ScreenSizeY = 0;

	void RescaleCamera()
	{
		// Runs every frame, but only recomputes when the screen size has changed.
		if(Screen.width == ScreenSizeX && Screen.height == ScreenSizeY)
			return;

		float targetaspect = 9.0f / 16.0f;
		float windowaspect = (float)Screen.width / Screen.height;
		float scaleheight = windowaspect / targetaspect;
		Camera camera = GetComponent<Camera>();

		// For example, a 1080x2340 screen gives a window aspect of 0.4615 and a scale of 0.82. The
		// viewport is then 82% high and starts about 9% up. Screens at 9:16 or wider keep their
		// rect.
		if (scaleheight < 1.0f)
		{  
			Rect rect = camera.rect;
			rect.width = 1.0f;
			rect.height = scaleheight;
			rect.x = 0;
			rect.y = (1.0f - scaleheight) / 2.0f;
			
			camera.rect = rect; 
		}
		ScreenSizeX = Screen.width;
		ScreenSizeY = Screen.height;
	}
	 void OnPreCull()
	{
		if(Application.isEditor) return;
		Rect viewport = Camera.main.rect;
		
		Camera.main.rect = new Rect(0, 0, 1, 1);
		GL.Clear(true, true, Color.black);
		
		Camera.main.rect = viewport;
		
	}


	// Use this for initialization
	void Start ()
	{
		RescaleCamera();
	}
	
	// Update is called once per frame
	void Update ()
	{
		RescaleCamera();
	}
}
