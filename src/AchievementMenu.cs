/*
 * Shows one AchievementCard per achievement held by AchievementManager, matched by list index.
 * Every card is hidden first, so cards left without an achievement stay hidden.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class AchievementMenu : MonoBehaviour
{

    public static AchievementMenu instance;

    public List<AchievementCard> AchievementCards = new List<AchievementCard>();



    public void Init()
    {
        instance = this;
    }

    public void OpenAchievementMenu()
    {
        foreach(AchievementCard card in AchievementCards)
        {
            card.gameObject.SetActive(false);
        }


        for (int i = 0; i < AchievementManager.instance.Achievements.Count; i++)
        {
            // If there are more achievements than cards, this logs an error and stops, and the
            // remaining achievements are not shown.
            if(i == AchievementCards.Count)
            {
                Debug.LogError("There are not enough AchievementCards for each Achievement!");
                return;
            }
            AchievementCards[i].SetAchievementCard(AchievementManager.instance.Achievements[i]);
        }
    }
}
