/*
 * Pause settings panel: on Start the mute toggle mirrors Account.SoundMuted, and changes are
 * forwarded to GameManager. Three toggles pick the control scheme. SetControlType stores the
 * choice on Account, saves it, has InterfaceManager apply it and redraws the toggles.
 */
using UnityEngine;
using UnityEngine.UI;

public class Pause : MonoBehaviour
{

    public Toggle MuteMusic;

    public Toggle Tilt;
    public Toggle Steering;
    public Toggle Arrows;

    void Start()
    {
        if (MuteMusic != null)
            MuteMusic.isOn = Account.instance.SoundMuted == 1;
        SetToggles();
    }

    public void MutePressed(bool state)
    {
        GameManager.instance.DisableSounds(state);
    }

    public void SetControlType(int type)
    {
        // type is cast straight to ControlType, so buttons pass the enum's integer value.
        Account.instance.myControlType = (Account.ControlType)type;
        Account.instance.Save();
        InterfaceManager.instance.SetControlType();
        Debug.Log(((Account.ControlType)type).ToString());

        // Analytics
        AnalyticsManager.instance.CreateEvent("Controltype", ((Account.ControlType)type).ToString());

        SetToggles();
    }

    /// <summary>
    /// The toggle matching the stored scheme is switched on and made non-interactive, so tapping it
    /// can't switch the active scheme off; the other toggles stay clickable.
    /// </summary>
    void SetToggles()
    {
        Tilt.isOn = Account.instance.myControlType == Account.ControlType.Tilt;
        Tilt.interactable = !Tilt.isOn;

        Steering.isOn = Account.instance.myControlType == Account.ControlType.SteeringWheel;
        Steering.interactable = !Steering.isOn;

        Arrows.isOn = Account.instance.myControlType == Account.ControlType.Arrows;
        Arrows.interactable = !Arrows.isOn;
    }
}
