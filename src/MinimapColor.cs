using UnityEngine;

/// <summary>
/// Swaps the road and grass materials while the GPS camera renders, so the map view gets its own
/// colours.
/// </summary>
public class MinimapColor : MonoBehaviour {

    public Renderer myRenderer;

    Material origRoadMat;
    Material origGrassMat;

    Material mat;
	
    void Awake()
    {
        // Renderer.material makes an instance copy, so these saved copies are the ones restored
        // later.
        origRoadMat = myRenderer.material;

        origGrassMat = myRenderer.materials[1];
    }

    void OnWillRenderObject()
    {

        // Checked for every camera each frame, so the swap has to be undone for every other
        // camera.
        if(Camera.current.name == "Camera GPS")
        {
            myRenderer.material = GameManager.instance.gpsRoadsMaterial;

            // The shared materials array is a copy; it must be written back for the slot 1 change
            // to apply. Unlike materials, it makes no new material copies each frame.
            Material[] gpsMats = myRenderer.sharedMaterials;
            gpsMats[1] = GameManager.instance.gpsGrassMaterial;
            myRenderer.sharedMaterials = gpsMats;
        }
        else
        {
            myRenderer.material = origRoadMat;

            Material[] origMats = myRenderer.sharedMaterials;
            origMats[1] = origGrassMat;
            myRenderer.sharedMaterials = origMats;

        }

    }

}
