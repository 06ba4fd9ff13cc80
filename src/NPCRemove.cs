/*
 * Despawns the NPC once this renderer is no longer seen by any camera. If myNPC is unassigned, the
 * NPC on the same object is used.
 */
using UnityEngine;

public class NPCRemove : MonoBehaviour {

	public NPC myNPC;

    void OnBecameInvisible()
    {

        if (myNPC == null)
        {
            myNPC = GetComponent<NPC>();
        }

		myNPC.Despawn();

    }
}
