using UnityEngine;

// Monster 007's controller, read by NPC007Animation: the same movement state as NPCController.
public class NPC007Controller : NPCController {
}
