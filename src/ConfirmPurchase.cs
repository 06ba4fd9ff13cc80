/*
 * Runs a purchase dialog for soft or hard currency. HandlePayment stores the price, the currency
 * and a completion callback, picks the enough or not-enough panel, and fades the dialog in.
 * ProcessPayment deducts the stored price, runs the callback, saves and fades the dialog out.
 * These stored values are shared between the two calls, so each HandlePayment replaces the
 * purchase that ProcessPayment will settle.
 */
using UnityEngine;
using UnityEngine.UI;

public class ConfirmPurchase : MonoBehaviour {

    public static ConfirmPurchase instance;

    

    /// <summary>
    /// Supplied by the caller of HandlePayment and run by ProcessPayment after the currency is
    /// taken.
    /// </summary>
    private System.Action onPurchaseComplete;

    //Fill in when showing screen
    private int Amount;
    private bool withSoft = true;


    public GameObject ConfirmPurchaseScreen;
    public GameObject EnoughCurrencyScreen;
    public Text AmountLabel;
    public GameObject SoftIcon;
    public GameObject HardIcon;


    public GameObject NotEnoughCurrencyScreen;



    #region Container Functions

    public void Init()
    {
        instance = this;
        // The dialog starts hidden until HandlePayment fades it in.
        ConfirmPurchaseScreen.SetActive(false);
            
    }

    public void HandlePayment(int amount, bool soft, System.Action onComplete)
    {
        Amount = amount;
        withSoft = soft;
        onPurchaseComplete = onComplete;

        if (soft)
        {
            // A balance equal to the price counts as enough: 50 - 50 is 0, which is not below 0.
            if (Account.instance.SoftCurrency - amount < 0)
                NotEnoughCurrency();
            else
                EnoughCurrency();
        }
        else
        {
            if (Account.instance.HardCurrency - amount < 0)
                NotEnoughCurrency();
            else
                EnoughCurrency();
        }

        // The panel is chosen before the fade starts, so the dialog appears with the right
        // content.
        FadeManager.instance.DoFade(null, ConfirmPurchaseScreen.GetComponent<CanvasGroup>());

    }
#endregion
    private void EnoughCurrency()
    {
        string displayedAmount = MenuManager.instance.ConvertToMoney(Amount);
        AmountLabel.text = displayedAmount;

        SoftIcon.SetActive(withSoft);
        HardIcon.SetActive(!withSoft);

        NotEnoughCurrencyScreen.SetActive(false);
        EnoughCurrencyScreen.SetActive(true);
    }

    public void CloseEnoughCurrency()
    {
        FadeManager.instance.DoFade(ConfirmPurchaseScreen.GetComponent<CanvasGroup>(), null);
    }

    private void NotEnoughCurrency()
    {
        NotEnoughCurrencyScreen.SetActive(true);
        EnoughCurrencyScreen.SetActive(false);
    }
    public void CloseNotEnoughCurrency()
    {
        FadeManager.instance.DoFade(ConfirmPurchaseScreen.GetComponent<CanvasGroup>(), null);
    }

    public void ProcessPayment()
    {
        // Presses during any fade are ignored, so a confirm cannot go through while a screen is
        // still appearing or closing.
        if (FadeManager.instance.inTransition)
            return;

        if (withSoft)
        {
            Account.instance.SoftCurrency -= Amount;
        }
        else
        {
            Account.instance.HardCurrency -= Amount;
            // Each hard-currency purchase counts once toward SpendGold, whatever its price.
            AchievementManager.instance.IncrementAchievement(AchievementManager.AchievementType.SpendGold, 1);
        }

        // The callback runs before the save below, so any account changes it makes are saved
        // together with the payment.
        onPurchaseComplete.Invoke();

        MenuManager.instance.topBar.UpdateTopBar();

        Account.instance.Save();

        MenuManager.instance.AskToRate = true;

        FadeManager.instance.DoFade(ConfirmPurchaseScreen.GetComponent<CanvasGroup>(), null);
    }
}
