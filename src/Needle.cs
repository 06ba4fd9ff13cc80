/*
 * Turns a UI needle toward an angle that follows either speed or RPM from GameData. The angle is
 * proportional to the value. It is eased each physics step rather than set at once.
 */
using UnityEngine;

public class Needle : MonoBehaviour {
    public RectTransform targetGraphic;
    public enum NeedleType
    {
        Speed,
        RPM
    }
    public NeedleType myNeedleType;

    [Header("Minimum and Maximum rotation angle")]
    public float minRotation;
    public float maxRotation;
    private float rotationDif;

    [Header("Minimum and Maximum of the value it's looking at")]
    public float minValue;
    public float maxValue;
    private float valueDif;

	// Use this for initialization
	void Start () {
        // These spans are computed once, so inspector changes made after Start have no effect on
        // them.
        valueDif = maxValue - minValue;
        rotationDif = maxRotation - minRotation;
        targetGraphic.localEulerAngles = new Vector3(0, 0, minRotation);
	}

    private void FixedUpdate()
    {
        float val = 0;
        switch (myNeedleType)
        {
            case NeedleType.RPM:
                val = GameData.instance.GetRPM();
                break;
            case NeedleType.Speed:
                val = GameData.instance.GetSpeed();
                break;
        }

        UpdateNeedle(val);
    }

    void UpdateNeedle(float value)
    {
        // This equals minRotation + rotationDif * value / valueDif. For example, with rotation 0
        // to -270 and values 0 to 180, a value of 90 gives -135. A value of 0 makes valueDif / 0
        // infinite, so the result is minRotation.
        float angle = minRotation + rotationDif / (valueDif / value);
        // LerpAngle moves along the shorter arc and covers a fraction of deltaTime × 5 of the gap
        // each step, so the needle eases toward the target.
        float angleAccordingToTime = Mathf.LerpAngle(targetGraphic.localEulerAngles.z, angle, Time.deltaTime * 5);

        targetGraphic.localEulerAngles = new Vector3(0, 0, angleAccordingToTime);
    }
}
