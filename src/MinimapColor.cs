using UnityEngine;

/// <summary>
/// Swaps the road and grass materials while the GPS camera renders, so the map view gets its own
/// colours.
/// </summary>
public class MinimapColor : MonoBehaviour {

    public Renderer myRenderer;

    Material origMat;
    Material origMat2;

    Material mat;
	
    void Awake()
    {
        // Renderer.material makes an instance copy, so these saved copies are the ones restored
        // later.
        origMat = myRenderer.material;

        origMat2 = myRenderer.materials[1];
    }

    void OnWillRenderObject()
    {

        // Checked for every camera each frame, so the swap has to be undone for every other
        // camera.
        if(Camera.current.name == "Camera GPS")
        {
            myRenderer.material = GameManager.instance.gpsRoadsMaterial;

            // The materials array is a copy; it must be written back for the slot 1 change to
            // apply.
            Material[] gpsMats = myRenderer.materials;
            gpsMats[1] = GameManager.instance.gpsGrassMaterial;
            myRenderer.materials = gpsMats;
        }
        else
        {
            myRenderer.material = origMat;

            Material[] origMats = myRenderer.materials;
            origMats[1] = origMat2;
            myRenderer.materials = origMats;

        }

    }

}
