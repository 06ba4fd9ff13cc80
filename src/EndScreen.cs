/*
 * Shows the outcome of the current mission and settles its money at once. On success,
 * ShowEndScreen pays the truck-multiplied reward less a damage penalty, plus the happiness bonus
 * and XP. On failure it takes the full breach penalty. Either way it saves the account before the
 * player acts. The video buttons add VideoReward or hand back the penalty through the ad callback.
 * Retry and Quit stop the button pulse before restarting or leaving the mission. Daily missions
 * also start their cooldown and move to their next day here.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class EndScreen : MonoBehaviour {

    public static EndScreen instance;

    public GameObject Success;
    public Text Time;
    public Text Fuel;
    public Text CashReward;
    public Text XPReward;
    public GameObject VideoRewardButton;
    public RectTransform VideoRewardTween;
    public Text RewardAddition;

    public GameObject GoldBonus;
    public Text goldTextBonus;

    public GameObject Failed;
    public GameObject VideoPenaltyButton;
    public RectTransform VideoPenaltyTween;

    public MissionCard missionCard;
    public Text DamagePenalty;

    public Text happiness;

    /// <summary>
    /// Created in ShowEndScreen on success and stopped by the video reward, the penalty refund and
    /// CloseEndScreen.
    /// </summary>
    private Tween sizeTween, opacityTween;




    public void Init()
    {
        instance = this;
        // Hidden until ShowEndScreen fades it in.
        gameObject.SetActive(false);

        happiness.gameObject.SetActive(false);
    }



    public void ShowEndScreen()
    {
        FadeManager.instance.DoFade(null, gameObject.GetComponent<CanvasGroup>());
        // The breach penalty is BreachFee percent of the reward: a Reward of 400 with a BreachFee
        // of 25 gives 100.
        int breachPenalty = Mathf.RoundToInt(GameData.instance.curMission.Reward / 100 * GameData.instance.curMission.BreachFee);
        // Only the panel for this outcome shows, with its own video button.
        Success.SetActive(GameData.instance.curMission.Completed);
        Failed.SetActive(!GameData.instance.curMission.Completed);


        if (GameData.instance.curMission.Completed)
        {
            happiness.gameObject.SetActive(true);
            // {0:0} shows the passenger happiness bonus with no decimals.
            happiness.text = "Happiness bonus: <color=orange>" + string.Format("{0:0}", GameData.instance.curPlayer.GetComponent<PassengerManager>().GlobalPassengerHappiness) + ",- </color>";

            // Health as a percent of MaxHealth: 60 out of 80 gives 75.
            float curHealth = (GameData.instance.Health / (GameData.instance.MaxHealth / 100f)); 
            // In free ride the penalty keeps its current value. Otherwise it grows with lost
            // health: a breach penalty of 100 at 75% health gives 25, and Clamp keeps the result
            // between 0 and the breach penalty.
            if (GameData.instance.gameState != GameData.GameState.FreeRide)
                GameData.instance.curMission.Penalty = Mathf.Clamp(Mathf.RoundToInt(breachPenalty / 100f * (100 - curHealth)), 0, breachPenalty );

            VideoRewardButton.SetActive(true);
            VideoRewardTween.gameObject.SetActive(true);
            // Looping size and fade tweens pulse the video button; they are stored so they can be
            // rewound to the button's own size and colour and killed once the bonus is taken or
            // the screen closes.
            sizeTween = VideoRewardTween.DOSizeDelta(new Vector2(VideoRewardTween.sizeDelta.x * 1.2f, VideoRewardTween.sizeDelta.y * 1.5f), 1.5f).SetLoops(-1);
            opacityTween = VideoRewardTween.GetComponent<Image>().DOFade(0f, 1.5f).SetLoops(-1);
            GoldBonus.SetActive(false);
            // A multiplier of 1.25 shows "25% More cash!". At 1 or below, the bonus line stays
            // hidden.
            if(Database.instance.AllTrucks[Account.instance.CurrentTruck].myStats.GoldMultiplier > 1)
            {
                float bonus = Database.instance.AllTrucks[Account.instance.CurrentTruck].myStats.GoldMultiplier;
                bonus -= 1;
                bonus *= 100;
                GoldBonus.SetActive(true);
                goldTextBonus.text = bonus.ToString() + "% More cash!";
                
            }

            CashReward.text = MenuManager.instance.ConvertToMoney((int)(GameData.instance.curMission.Reward * Database.instance.AllTrucks[Account.instance.CurrentTruck].myStats.GoldMultiplier) - GameData.instance.curMission.Penalty) + ",-";
            XPReward.text = MenuManager.instance.ConvertToMoney(GameData.instance.curMission.XPReward) + " XP";

            // This is the same figure as CashReward: a Reward of 400 at multiplier 1.25 with a
            // penalty of 25 adds 475, and the happiness bonus is added on top.
            Account.instance.SoftCurrency += (int)(GameData.instance.curMission.Reward * Database.instance.AllTrucks[Account.instance.CurrentTruck].myStats.GoldMultiplier) - GameData.instance.curMission.Penalty;
            Account.instance.SoftCurrency += (int)GameData.instance.curPlayer.GetComponent<PassengerManager>().GlobalPassengerHappiness;
            Account.instance.Experience += GameData.instance.curMission.XPReward;
            Account.instance.Save();
            if(GameData.instance.curMission.isDaily)
            {
                // The cooldown start is stored as the day of the year and the seconds since
                // midnight; 14:30:05 becomes 52205.
                GameData.instance.curMission.curDaily.cooldownStartDay = DateTime.Now.DayOfYear;
                GameData.instance.curMission.curDaily.cooldownStartTime = DateTime.Now.Hour * 3600 + DateTime.Now.Minute * 60 + DateTime.Now.Second;
                GameData.instance.curMission.curDaily.cooldownStarted = true;
                // CurrentDay goes up by one but never past 5.
                GameData.instance.curMission.curDaily.CurrentDay = Mathf.Clamp(GameData.instance.curMission.curDaily.CurrentDay + 1, 0 , 5);
                Database.instance.SaveDailies();

            }

            AnalyticsManager.instance.CreateEvent("Mission", "Completed: " + (GameData.instance.curMission.isDaily ? "Daily: " + GameData.instance.curMission.curDaily.CurrentDay + ", Class: " + GameData.instance.curMission.curDaily.licenseRequired.ToString() : GameData.instance.curMission.curCategory.ToString()));


        }
        else
        {
            happiness.gameObject.SetActive(false);
            // Shown again after an earlier refund hid it.
            VideoPenaltyButton.SetActive(true);
            VideoPenaltyTween.gameObject.SetActive(true);
            // A failed mission costs the whole breach penalty, taken from soft currency straight
            // away.
            GameData.instance.curMission.Penalty = breachPenalty;
            Account.instance.SoftCurrency -= GameData.instance.curMission.Penalty;
            Account.instance.Save();

            AnalyticsManager.instance.CreateEvent("Mission", "Failed: " + (GameData.instance.curMission.isDaily ? "Daily: " + GameData.instance.curMission.curDaily.CurrentDay + ", Class: " + GameData.instance.curMission.curDaily.licenseRequired.ToString() : GameData.instance.curMission.curCategory.ToString()));

        }

        // The mission card and the damage line show the penalty that was just settled.
        missionCard.SetMission(GameData.instance.curMission);
        DamagePenalty.text = "Damage Penalty: <color=orange>" + MenuManager.instance.ConvertToMoney(GameData.instance.curMission.Penalty) + ",- </color>";

        // Hidden until a video reward is granted.
        RewardAddition.gameObject.SetActive(false);

        MenuManager.instance.topBar.UpdateTopBar();
    }

    public void WatchVideoReward()
    {
        // GiveVideoReward is passed as the callback for the rewarded video.
        WelbeVel.Ads.VideoAdHandler.ShowRewardVideo(GiveVideoReward);
    }

    public void GiveVideoReward()
    {
        // VideoReward comes on top of the payout that ShowEndScreen already saved.
        Account.instance.SoftCurrency += GameData.instance.curMission.VideoReward;
        Account.instance.Save();
        RewardAddition.text = "+" + MenuManager.instance.ConvertToMoney(GameData.instance.curMission.VideoReward);
        RewardAddition.gameObject.SetActive(true);
        sizeTween.Rewind();
        opacityTween.Rewind();
        sizeTween.Kill();
        opacityTween.Kill();

        MenuManager.instance.topBar.UpdateTopBar();
        VideoRewardButton.SetActive(false);
        VideoRewardTween.gameObject.SetActive(false);

        AnalyticsManager.instance.CreateEvent("Video Reward", "End Screen Reward");

    }

    public void WatchVideoPenalty()
    {
        WelbeVel.Ads.VideoAdHandler.ShowRewardVideo(GiveVideoPenalty);
    }

    public void GiveVideoPenalty()
    {
        // Hands back the penalty that ShowEndScreen took for the failed mission.
        Account.instance.SoftCurrency += GameData.instance.curMission.Penalty;
        Account.instance.Save();
        DamagePenalty.text = "0";

        sizeTween.Rewind();
        opacityTween.Rewind();
        sizeTween.Kill();
        opacityTween.Kill();

        VideoPenaltyButton.SetActive(false);
        VideoPenaltyTween.gameObject.SetActive(false);

        AnalyticsManager.instance.CreateEvent("Video Reward", "End Screen Penalty");
    }

    public void CloseEndScreen()
    {
        sizeTween.Rewind();
        opacityTween.Rewind();
        sizeTween.Kill();
        opacityTween.Kill();

    }

    public void Claim()
    {
        // Claim leaves the same way Quit does; the reward was already paid when the screen opened.
        Quit();
    }

    public void Retry()
    {
        CloseEndScreen();
        // The same mission again from its first stop, after the world is cleared as QuitGame clears
        // it. The old bus empties the passenger pool when it is destroyed, so the mission starts
        // once it is gone.
        MissionManager.Mission mission = GameData.instance.curMission;
        GameObject oldBus = GameData.instance.curPlayer.gameObject;
        GameManager.instance.world.SetActive(false);
        GameManager.instance.ResetWorld();
        mission.Completed = false;
        // A destroyed Unity object compares as false, so this loop waits one frame at a time until
        // the old bus is gone.
        System.Collections.IEnumerator StartWhenCleared() { while (oldBus) yield return null; MissionManager.instance.StartMission(mission); }
        // Started on GameManager, so the wait is not tied to this screen's active state.
        GameManager.instance.StartCoroutine(StartWhenCleared());
    }

    public void Quit()
    {
        CloseEndScreen();
        GameManager.instance.QuitGame();
    }




}
