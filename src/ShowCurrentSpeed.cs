/*
 * Writes the speed from GameData to this object's Text every frame, rounded to a whole number, and
 * colors it against the current block's speed limit.
 */
using UnityEngine;
using UnityEngine.UI;

public class ShowCurrentSpeed : MonoBehaviour {

    Text currentSpeedText;
    Color BoardComputerBlue = new Color32(104, 230, 202, 255);

	// Use this for initialization
	void Start () {
        currentSpeedText = GetComponent<Text>();
	}
	
	// Update is called once per frame
	void Update () {

        ShowSpeed();


	}

    void ShowSpeed()
    {
        currentSpeedText.text = string.Format("{0:0}", GameData.instance.GetSpeed());

        if (GameData.instance.curBlock != null)
        {
            // A negative speed keeps the previous color.
            if (GameData.instance != null && GameData.instance.GetSpeed() >= 0)
            {
                // With a limit of 50, a speed above 50 is red, below 45 is blue, and 45 through 50
                // is yellow.
                if (GameData.instance.GetSpeed() > GameData.instance.curBlock.SpeedLimit)
                {
                    currentSpeedText.color = Color.red;
                }
                else if (GameData.instance.GetSpeed() < GameData.instance.curBlock.SpeedLimit - 5)
                {
                    currentSpeedText.color = BoardComputerBlue;
                }
                else
                {
                    currentSpeedText.color = Color.yellow;
                }
            }
        }
        else
        {
            // Without a current block there is no limit to compare against, so the default blue is
            // used.
            currentSpeedText.color = BoardComputerBlue;
        }
    }
}
