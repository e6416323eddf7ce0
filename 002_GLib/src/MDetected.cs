/*
 * Draws an on-screen debug listing of the loaded Unity objects, driven by function keys. Update
 * only records key presses into page, Count and next_count. OnGUI queries all loaded objects again
 * on each call, prints totals per type and lists the names of one category starting at index
 * Count. F9 and F10 cycle through five categories, F5 moves the listing on by 20 entries, and F11
 * loads the "LogoPage" scene.
 */
using UnityEngine;

public class MDetected : MonoBehaviour {

		/// <summary>
		/// page picks the category 0 to 4 and Count is the first listed index; Update changes both,
		/// and OnGUI wraps Count.
		/// </summary>
		int page = 0;
	    int Count = 0;
		bool next_count = false;
	
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {

		if (Input.GetKeyUp (KeyCode.F5)) {	
			next_count = true;
		}
		// Stepping below 0 wraps to 4 and above 4 wraps to 0, and Count is reset so the new list
		// starts at its first entry.
		if (Input.GetKeyUp (KeyCode.F9)) {
			page--;
			if (page < 0)
				page = 4 ;
			Count = 0;
		}
		if (Input.GetKeyUp (KeyCode.F10)) {
			page++;
			if (page > 4)
				page = 0;
			Count = 0;
		}
		if (Input.GetKeyUp (KeyCode.F11)) {
		
			Application.LoadLevel("LogoPage");
		
		}
	
	}

	void OnGUI()
	{
		
			GUI.backgroundColor = Color.black;
		Object[] objs = (Object[])Resources.FindObjectsOfTypeAll(typeof(Object)); 
		GameObject[] objs_game = (GameObject[])Resources.FindObjectsOfTypeAll(typeof(GameObject));
		Texture[] objs_texs =   (Texture[])Resources.FindObjectsOfTypeAll(typeof(Texture));
		Component[] objs_coms = (Component[])Resources.FindObjectsOfTypeAll(typeof(Component));
		AudioClip[] objs_audios = (AudioClip[])Resources.FindObjectsOfTypeAll(typeof(AudioClip));	
		Mesh[] objs_mesh = (Mesh[])Resources.FindObjectsOfTypeAll(typeof(Mesh));;	
		Material[] objs_mat= (Material[])Resources.FindObjectsOfTypeAll(typeof(Material));		

			GUILayout.Label("All Objs = " + objs.Length);
			GUILayout.Label("All GameObjs = " + objs_game.Length);
			GUILayout.Label("All Material = " + objs_mat.Length);
			GUILayout.Label("All Texs = " + objs_texs.Length);
			GUILayout.Label("All Componets = " + objs_coms.Length);
			GUILayout.Label("All Audio Clip = " + objs_audios.Length);
			GUILayout.Label("All Mesh = " + objs_mesh.Length);
			// The F5 flag is cleared on the first OnGUI call after it, so the 20-entry step
			// happens once even though OnGUI can run several times per frame.
			if (next_count) {
			Count = Count+20;
			next_count = false;
			}
		
		// Page 3 lists every Component found; meshes are only counted and have no page.
		switch(page){
			
		// Count at or past the end wraps to 0: with 45 game objects, F5 moves Count through 0, 20
		// and 40, then 60 is reset to 0.
		case 0:
			if (Count >= objs_game.Length)
				Count = 0;
			GUILayout.Label("[ All Game Objs ]");
			for (int i = Count; i < objs_game.Length; i++) {
				GUILayout.Label ("O" + i + ": " + objs_game [i].name); 
			}
			break;
			
			case 1:
			if (Count >= objs_mat.Length)
				Count = 0;
			GUILayout.Label("[ All Materials ]");
			for (int i = Count; i < objs_mat.Length; i++) {
				GUILayout.Label ("O" + i + ": " + objs_mat [i].name); 
			}
			break;
			
		case 2:
			if (Count >= objs_texs.Length)
				Count = 0;
			GUILayout.Label("[ All Textures ]");
			for (int i = Count; i < objs_texs.Length; i++) {
				GUILayout.Label ("O" + i + ": " + objs_texs [i].name); 
			}
			break;
			
		case 3:
			if (Count >= objs_coms.Length)
				Count = 0;
			GUILayout.Label("[ All Scripts ]");
			for (int i = Count; i < objs_coms.Length; i++) {
				GUILayout.Label ("O" + i + ": " + objs_coms [i].name); 
			}
			break;
			
		case 4:
			if (Count >= objs_audios.Length)
				Count = 0;
			GUILayout.Label("[ All Audio Clips ]");
			for (int i = Count; i < objs_audios.Length; i++) {
				GUILayout.Label ("O" + i + ": " + objs_audios [i].name); 
			}
			break;
		}
	}
}
