/*
 * Each frame copies the progress of the LoadingScreen on the same object into a fill image and a
 * percentage label; either one may be left unset.
 */
using UnityEngine;
using WelbeVel.LoadingScreen;
using UnityEngine.UI;

public class ProgressBar : MonoBehaviour {

    public Image Bar;

    public Text Text;

    private LoadingScreen ls;

    // Use this for initialization
    void Start()
    {
        ls = GetComponent<LoadingScreen>();
    }

    // Update is called once per frame
    void Update()
    {
        if (Bar != null)
        {
            Bar.fillAmount = ls.Progress;
        }

        if (Text != null)
        {
            // The cast truncates, so a progress of 0.899 shows 89%.
            Text.text = (int)(ls.Progress*100)+"%";
        }

    }

}
