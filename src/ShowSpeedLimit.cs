using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

/// <summary>
/// Draws the speed limit sign on entering a zone.
/// </summary>
public class ShowSpeedLimit : MonoBehaviour
{
    float oldSpeedLimit;
    Image speedLimitSignIcon;
    public GameObject speedLimitGO;
    Text speedLimitText;

    void Start()
    {
        speedLimitSignIcon = GetComponent<Image>();
        speedLimitText = speedLimitGO.GetComponent<Text>();
    }

    void Update()
    {
        // The sign shows whenever the limit changes. That includes the first frame, because
        // oldSpeedLimit starts at 0.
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
        // Adding 1 to alpha makes the sign fully opaque again before the fade, even if an earlier
        // fade was cut short. Color components clamp on display.
        speedLimitSignIcon.color += new Color(0, 0, 0, 1);
        speedLimitSignIcon.DOFade(0, 6.2f).SetEase(Ease.InSine);
        speedLimitText.color += new Color(0, 0, 0, 1);
        // The text object is hidden only after the text fade ends; the icon simply stays at alpha
        // 0.
        speedLimitText.DOFade(0, 6.2f).SetEase(Ease.InSine).OnComplete(DisableSpeedLimitText);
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
