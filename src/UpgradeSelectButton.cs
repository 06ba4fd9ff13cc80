/*
 * Shows a one-based level label on an upgrade button and toggles its selection marker, so level 0
 * reads LEVEL 1.
 */
using UnityEngine;

public class UpgradeSelectButton : MonoBehaviour
{
    public UnityEngine.UI.Text Level;
    public GameObject Selection;


    public void SetButton(int level)
    {
        Level.text = "LEVEL " + (level + 1);
    }

    public void SetSelection(bool state)
    {
        Selection.SetActive(state);
    }
}
