/*
 * Draws a blank-captioned 200x200 button near the top-right corner that loads the MainPage scene.
 */
using UnityEngine;

public class ArenaMenuController : MonoBehaviour {

	public GUISkin skin;
	private Rect rect;
	
	void OnGUI(){
		GUI.skin = skin;
		rect.width = 200;
		rect.height = 200;
		rect.x = Screen.width - rect.width - 5;
		rect.y = 25;
		if(GUI.Button(rect,"")){
			CommonData.LoadScene("MainPage");
		}
	}
	
}
