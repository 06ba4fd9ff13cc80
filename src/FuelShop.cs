/*
 * Sells a fuel refill during a running game, priced from the missing fuel, for soft currency, hard
 * currency or a rewarded video. Paid refills go through ConfirmPurchase with Refuel as the
 * completion callback, so fuel is added only once the payment is processed. The video path refuels
 * in VideoComplete instead. Both paths refresh the fuel line and close the shop, which stops the
 * video button's pulse.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class FuelShop : MonoBehaviour {

    public static FuelShop instance;

    public void Init()
    {
        instance = this;
        gameObject.SetActive(false);
    }


    /// <summary>
    /// Calculated in OpenFuelShop and read by BuyFuel, so the prices follow the fuel level at the
    /// moment the shop opened.
    /// </summary>
    int softCost, hardCost;
    public Text SoftPrice, HardPrice, MissingFuel;
    public GameObject TutorialLayer;

    public RectTransform VideoRewardButton;

    // The video button's pulse, stored so that closing the shop can stop it.
    private Tween sizeTween, opacityTween;

    /// <summary>
    /// Emergency doubles both prices and is passed to Refuel on the video path.
    /// </summary>
    bool emergency;



    public void OpenFuelShop(bool isEmergency = false)
    {
        // Does nothing outside a game or when the shop is already open; the second check also
        // keeps a second pulse tween from starting.
        if (!GameData.instance.GameStarted)
            return;

        if (gameObject.activeSelf)
            return;

        TutorialLayer.SetActive(GameData.instance.IsTutorial);


        // Fuel is shown at twice its stored value. With MaxFuel 50 and Fuel 20, 60 units are
        // missing, costing round(60 × 2.72) = 163 soft, or 326 in an emergency; the hard cost is
        // 2, or 4 in an emergency.
        float shownMissingFuel = (GameData.instance.MaxFuel - GameData.instance.Fuel) * 2;
        softCost = Mathf.RoundToInt(shownMissingFuel * 2.72f);
        softCost = softCost * (isEmergency ? 2 : 1);
        hardCost = (isEmergency ? 4 : 2);

        SoftPrice.text = MenuManager.instance.ConvertToMoney(softCost);
        HardPrice.text = MenuManager.instance.ConvertToMoney(hardCost);
        MissingFuel.text = "Current Fuel = <color=red>" + Mathf.RoundToInt(GameData.instance.Fuel * 2) + "</color> / " + GameData.instance.MaxFuel * 2;


        sizeTween = VideoRewardButton.DOSizeDelta(new Vector2(VideoRewardButton.sizeDelta.x * 1.2f, VideoRewardButton.sizeDelta.y * 1.5f), 1.5f).SetLoops(-1);
        opacityTween = VideoRewardButton.GetComponent<Image>().DOFade(0f, 1.5f).SetLoops(-1);

        emergency = isEmergency;

        FadeManager.instance.DoFade(null, gameObject.GetComponent<CanvasGroup>());

    }

    public void CloseFuelShop()
    {
        // The pulse goes back to the button's own size and colour and stops, so the next opening
        // grows it from that size again.
        sizeTween.Rewind();
        opacityTween.Rewind();
        sizeTween.Kill();
        opacityTween.Kill();
        FadeManager.instance.DoFade(gameObject.GetComponent<CanvasGroup>(), null);
    }

    public void BuyFuel(bool withSoft)
    {
        int val = withSoft ? softCost : hardCost;

        ConfirmPurchase.instance.HandlePayment(val, withSoft, Refuel);


    }

    void Refuel()
    {
        // A bought refill always passes false here, while the video refill passes the emergency
        // flag.
        GameData.instance.curPlayer.Refuel(false);
        MissingFuel.text = "Current Fuel = <color=red>" + Mathf.RoundToInt(GameData.instance.Fuel * 2) + "</color> / " + GameData.instance.MaxFuel * 2;



        CloseFuelShop();

        AnalyticsManager.instance.CreateEvent("Fuel", "Buy Fuel");
    }

    #region NewStuff

    public void WatchVideo()
    {
        WelbeVel.Ads.VideoAdHandler.ShowRewardVideo(VideoComplete);
    }

    public void VideoComplete()
    {
        GameData.instance.curPlayer.Refuel(emergency);
        MissingFuel.text = "Current Fuel = <color=red>" + Mathf.RoundToInt(GameData.instance.Fuel * 2) + "</color> / " + GameData.instance.MaxFuel * 2;

        AnalyticsManager.instance.CreateEvent("Video Reward", "Refuel");


        CloseFuelShop();

    }
    #endregion
}
