/*
 * Fills one achievement card from an AchievementManager.Achievement and lets the player cash in a
 * finished stage. SetAchievementCard lights the stars and picks either the stage waiting to be
 * claimed or the current stage. It then writes that stage's title, goal text, progress bar and
 * reward. Claim pays the waiting stage's reward into soft currency, saves the account and the
 * achievements, and reopens AchievementMenu, which calls SetAchievementCard again on every card so
 * the display follows the new state. Claim acts on whichever achievement SetAchievementCard last
 * received.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class AchievementCard : MonoBehaviour {

    /// <summary>
    /// Set by SetAchievementCard. Claim changes the claim fields of this same achievement object
    /// before saving.
    /// </summary>
    private AchievementManager.Achievement myAchievement;

    public Text Title;
    public Text Goal;
    public Slider GoalSlider;
    public Text Amount;
    public Text Reward;
    public GameObject ClaimButton;
    public List<GameObject> Stars = new List<GameObject>();

    public void SetAchievementCard(AchievementManager.Achievement ach)
    {
        myAchievement = ach;

        for(int i = 0; i < Stars.Count; i++)
        {
            if(i < myAchievement.Stages)
            {
                // && binds before ||. With a claim waiting, stars below UnclaimedStage light;
                // otherwise stars below curStage light. For example, Stages 3 with no claim and
                // curStage 2 lights stars 0 and 1 and leaves star 2 dark.
                if(myAchievement.UnclaimedReward && i < myAchievement.UnclaimedStage || !myAchievement.UnclaimedReward && i < myAchievement.curStage)
                {
                    Stars[i].gameObject.SetActive(true);
                }
                else
                {
                    Stars[i].gameObject.SetActive(false);
                }
            }
            else
            {
                // Star slots past the achievement's stage count hide their parent object, so
                // unused slots disappear instead of showing dark.
                Stars[i].transform.parent.gameObject.SetActive(false);
            }
        }

        // A fully finished achievement whose reward was claimed keeps only its title and stars;
        // all progress and reward elements and the claim button are hidden.
        if(myAchievement.Completed && !myAchievement.UnclaimedReward)
        {
            Reward.gameObject.SetActive(false);
            Goal.gameObject.SetActive(false);
            GoalSlider.gameObject.SetActive(false);
            Reward.transform.parent.gameObject.SetActive(false);
            Amount.gameObject.SetActive(false);
            ClaimButton.gameObject.SetActive(false);
            gameObject.SetActive(true);
            return;
        }

        Reward.gameObject.SetActive(true);
        Goal.gameObject.SetActive(true);
        GoalSlider.gameObject.SetActive(true);
        Reward.transform.parent.gameObject.SetActive(true);
        Amount.gameObject.SetActive(true);


        // A waiting claim shows the stage it belongs to, with a full bar (1 of 1) because its goal
        // was reached, and turns on the claim button.
        if (myAchievement.UnclaimedReward)
        {
            Title.text = myAchievement.Titles[myAchievement.UnclaimedStage];

            string description = myAchievement.Description;
            // The percent sign in the description is replaced by this stage's goal in money
            // format.
            description = description.Replace("%", MenuManager.instance.ConvertToMoney(myAchievement.Goals[myAchievement.UnclaimedStage]));
            Goal.text = description;



            GoalSlider.maxValue = 1;
            GoalSlider.value = 1;

            Amount.text = MenuManager.instance.ConvertToMoney(myAchievement.curAmount) + "/" + MenuManager.instance.ConvertToMoney(myAchievement.Goals[myAchievement.UnclaimedStage]);
            Reward.text = MenuManager.instance.ConvertToMoney(myAchievement.Rewards[myAchievement.UnclaimedStage]);

            ClaimButton.SetActive(true);
        }
        else
        {
            Title.text = myAchievement.Titles[myAchievement.curStage];

            string description = myAchievement.Description;
            description = description.Replace("%", MenuManager.instance.ConvertToMoney(myAchievement.Goals[myAchievement.curStage]));
            Goal.text = description;



            // The bar's range is the current stage's goal, so curAmount 30 against a goal of 120
            // fills a quarter of it.
            GoalSlider.maxValue = myAchievement.Goals[myAchievement.curStage];
            GoalSlider.value = myAchievement.curAmount;

            Amount.text = MenuManager.instance.ConvertToMoney(myAchievement.curAmount) + "/" + MenuManager.instance.ConvertToMoney(myAchievement.Goals[myAchievement.curStage]);
            Reward.text = MenuManager.instance.ConvertToMoney(myAchievement.Rewards[myAchievement.curStage]);

            ClaimButton.SetActive(false);
        }

        gameObject.SetActive(true);
    }

    public void Claim()
    {
        // Stops a second payout once the reward has already been paid.
        if (!myAchievement.UnclaimedReward)
            return;

        // UnclaimedStage is read for the reward here, before it is reset to -1 below.
        Account.instance.SoftCurrency += myAchievement.Rewards[myAchievement.UnclaimedStage];
        Account.instance.Save();

        MenuManager.instance.topBar.UpdateTopBar();

        myAchievement.UnclaimedStage = -1;
        myAchievement.UnclaimedReward = false;

        AchievementManager.instance.Save();
        AchievementManager.instance.IncrementAchievement(myAchievement, 0);

        // Rebuilding the whole menu refreshes this card and the others from the updated data.
        AchievementMenu.instance.OpenAchievementMenu();

        AnalyticsManager.instance.CreateEvent("Achievement", "Claim: " + myAchievement.Name);


    }
}
