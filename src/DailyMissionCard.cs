/*
 * Refreshes a daily mission card each time it is enabled. It sets the day markers, shows the
 * cooldown timer while a cooldown is running, shows the next day's reward, and adds a lock overlay
 * when the account's License is below the mission's requirement.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class DailyMissionCard : MonoBehaviour {

    public GameObject Locked;
    public Text Timer;
    public List<Image> DayButtons = new List<Image>();
    public Sprite DayCompletedSprite, DayNormalSprite; 
    public DailyMission curMission;

    public Text RewardText, RewardAmount;

    void OnEnable()
    {
        for (int i = 0; i < DayButtons.Count; i++)
        {
            // Days before CurrentDay count as done. CurrentDay 2 marks buttons 0 and 1, labels the
            // reward "DAY 3" and reads Rewards[2].
            if (i < curMission.CurrentDay)
                DayButtons[i].sprite = DayCompletedSprite;
            else
                DayButtons[i].sprite = DayNormalSprite;
        }

        if (curMission.cooldownStarted)
            Timer.gameObject.SetActive(true);
        else
            Timer.gameObject.SetActive(false);

        RewardText.text = "DAY " + (curMission.CurrentDay + 1) + " REWARD";
        RewardAmount.text = MenuManager.instance.ConvertToMoney(curMission.Rewards[curMission.CurrentDay]);

        if (Account.instance.License < curMission.licenseRequired)
            Locked.SetActive(true);
        else
            Locked.SetActive(false);

    }
}
