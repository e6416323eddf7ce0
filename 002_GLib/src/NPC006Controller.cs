using UnityEngine;

// Monster 006's controller, read by NPC006Animation: the same movement state as NPCController.
public class NPC006Controller : NPCController {
}
