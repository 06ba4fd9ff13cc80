/*
 * ItemPool reuses GameObjects from a stack and instantiates Prefab only when the stack is empty.
 * Batcher statically batches its own object's hierarchy once at Start. BatcherRuntime shows a GUI
 * button that switches between its first child and a statically batched copy of that child.
 */
using UnityEngine;

using System.Collections.Generic;

public class ItemPool{
    public GameObject Prefab;
    Stack<GameObject> pool = new Stack<GameObject>();
    /// <summary>
    /// The most recently returned object comes back first, in whatever state it was handed back.
    /// </summary>
    public GameObject Get(){
        if(pool.Count > 0){
            return pool.Pop();
        }else
            return GameObject.Instantiate(Prefab) as GameObject;
    }
    /// <summary>
    /// Nothing is checked or deactivated here; pushing the same object twice makes Get hand it out
    /// twice.
    /// </summary>
    public void Set(GameObject obj){
        pool.Push(obj);
    }
}

public class Batcher : MonoBehaviour{
	// Use this for initialization
	void Start () {
		StaticBatchingUtility.Combine(this.gameObject);
	}
}

public class BatcherRuntime : MonoBehaviour{

	public Texture testingbuttonTexture;
	private	GameObject IndustrialParent;
	private	GameObject IndustrialCopy;
	private	bool onOff;
	// Use this for initialization
	void Start () {
		IndustrialParent = transform.GetChild(0).gameObject;
		if (IndustrialParent == null) {
			Debug.LogError("nothing assigned for batching");
			return;
		}

	}
	
	void OnGUI () {
		if (testingbuttonTexture == null) {
			Debug.LogError("assign a texture on testing button");
			return;
		}

		// Each press flips onOff: the first makes a batched copy and hides the original, the next
		// destroys the copy and shows the original again.
		if (GUI.Button (new Rect (250,250,50,50), testingbuttonTexture)) {
		
			if (onOff == false)
			{
					CreateStaticCopy();
					IndustrialParent.SetActive (false);
					Debug.Log("Batched ON");
					onOff = true;
			}else{
					RemoveStaticCopy();
					Debug.Log("Batched OFF");
					onOff = false;
			}
		
		}
	
	}

	void CreateStaticCopy(){
		
		// The copy gets the original's position, rotation and parent, so it takes the hidden
		// original's place.
		IndustrialCopy = Instantiate (IndustrialParent , IndustrialParent.transform.position, IndustrialParent.transform.rotation  ) as GameObject; 
		IndustrialCopy.name = IndustrialParent.name + "_Batched";
		IndustrialCopy.transform.parent = IndustrialParent.transform.parent;
		StaticBatchingUtility.Combine(IndustrialCopy);

	}
	
	void RemoveStaticCopy(){
		Destroy (IndustrialCopy);
		IndustrialParent.SetActive (true);
		IndustrialCopy = null;
	}

}
