/*
 * Finds the object tagged main_control, gets its MainController's main player character, and plays
 * the level_up effect through its AnimationHandler with 3.0 and true.
 */
using UnityEngine;

public class Testing
{
	public static void PlayLevelUp() {
		GameObject myMainControl = GameObject.FindGameObjectWithTag("main_control");
        MainController mc = null;

        if (myMainControl)
        {
            mc = myMainControl.GetComponent<MainController>();
        }

        AnimationHandler ah = mc.GetMainPC().GetComponent<AnimationHandler>();
        ah.PlayMySFX("level_up", 3.0f, true);

	}


}
