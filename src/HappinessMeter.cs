/*
 * Each frame copies the current player's global passenger happiness into the shared Happiness
 * slider, then picks the mood sprites and fill color from that slider value in OnValueChanged.
 */
using UnityEngine;
using UnityEngine.UI;

public class HappinessMeter : MonoBehaviour {

    public GameObject MoodIcon;

    public Sprite[] MoodFill;
    public Sprite[] MoodEmpty;

    public Image spriteFull;
    public Image spriteEmpty;

    float oldHappiness;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
        InterfaceManager.instance.Happiness.value = GameData.instance.curPlayer.GetComponent<PassengerManager>().GlobalPassengerHappiness;

        // Must run after the slider is set, because OnValueChanged reads the slider rather than
        // the passenger data.
        OnValueChanged();
        oldHappiness = GameData.instance.curPlayer.GetComponent<PassengerManager>().GlobalPassengerHappiness;

        
	}

    public void OnValueChanged()
    {
        float h = InterfaceManager.instance.Happiness.value;
        // Bands: below 25 is red with index 0, 25 to under 65 is yellow with index 1, and 65 to
        // 100 is green with index 2; values outside 0 to 100 leave the sprites unchanged. For
        // example, 64.9 gives index 1 and 65 gives index 2.
        if (h >= 0f && h < 25)
        {
            spriteFull.sprite = MoodFill[0];
            spriteEmpty.sprite = MoodEmpty[0];
            spriteFull.color = Color.red;
        }
        else if(h >= 25 && h < 65)
        {
            spriteFull.sprite = MoodFill[1];
            spriteEmpty.sprite = MoodEmpty[1];
            spriteFull.color = Color.yellow;
        }
        else if(h >= 65 && h <= 100)
        {
            spriteFull.sprite = MoodFill[2];
            spriteEmpty.sprite = MoodEmpty[2];
            spriteFull.color = Color.green;
        }
    }
}
