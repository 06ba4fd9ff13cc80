/*
 * Each frame, compares the current block's speed limit with the last one shown; on a change it
 * writes the new limit into the text, makes the sign icon and text visible, and fades both out
 * over 6.2 seconds, hiding the text object once its fade ends. Start must run first, as it fetches
 * the Image and Text these steps use.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

/// <summary>
/// Draws the speed limit sign on entering a zone.
/// </summary>
public class ShowSpeedLimit : MonoBehaviour
{
    /// <summary>
    /// Starts at 0, so the first Update shows the sign unless the limit is 0.
    /// </summary>
    float oldSpeedLimit;
    Image speedLimitSignIcon;
    public GameObject speedLimitGO;
    Text speedLimitText;
    Tween iconFade, textFade;

    void Start()
    {
        speedLimitSignIcon = GetComponent<Image>();
        speedLimitText = speedLimitGO.GetComponent<Text>();
    }

    void Update()
    {
        if (oldSpeedLimit != GameData.instance.curBlock.SpeedLimit)
        {
            ShowSpeedLimitSign();
            oldSpeedLimit = GameData.instance.curBlock.SpeedLimit;
        }
    }

    void ShowSpeedLimitSign()
    {
        EnableSpeedLimitText();

        speedLimitText.text = GameData.instance.curBlock.SpeedLimit.ToString();
        // The fades of an earlier sign stop, so their end cannot hide this one early.
        iconFade.Kill();
        textFade.Kill();
        // Adding 1 to alpha makes a faded-out icon visible again before the new fade starts.
        speedLimitSignIcon.color += new Color(0, 0, 0, 1);
        iconFade = speedLimitSignIcon.DOFade(0, 6.2f).SetEase(Ease.InSine);
        speedLimitText.color += new Color(0, 0, 0, 1);
        textFade = speedLimitText.DOFade(0, 6.2f).SetEase(Ease.InSine).OnComplete(DisableSpeedLimitText);
    }

    void EnableSpeedLimitText()
    {
        speedLimitGO.SetActive(true);
    }

    void DisableSpeedLimitText()
    {
        speedLimitGO.SetActive(false);
    }
}
