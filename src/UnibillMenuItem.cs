/*
 * Fills a shop entry's UI from its UnibillPack each time it is enabled, and starts that pack's
 * purchase when clicked. Each UI field is optional and skipped when unassigned.
 */
using UnityEngine;

public class UnibillMenuItem : MonoBehaviour
{
    public UnibillPack myPack;
    public UnityEngine.UI.Text Price;
    public UnityEngine.UI.Text Reward;
    public UnityEngine.UI.Image Icon;
    public GameObject PromotionalContainer;
    public UnityEngine.UI.Text PromotionalText;
    public UnityEngine.UI.Text CallToActionText;
    public UnityEngine.UI.Text Description;
    public GameObject Purchased;
    void OnEnable()
    {
        SetPack();
    }
    public void SetPack()
    {
        if (Price != null)
            Price.text = myPack.Price.ToString();

        if(Reward != null)
            Reward.text = MenuManager.instance.ConvertToMoney(myPack.Reward);

        // A reward of 0 hides the reward label.
        if(Reward != null)
            Reward.gameObject.SetActive(!(myPack.Reward == 0));

        if (Icon != null)
            Icon.sprite = myPack.sprite;

        // An empty call-to-action hides the promotional container; otherwise the call-to-action
        // text is shown.
        if (myPack.CallToActionText == string.Empty && PromotionalContainer != null)
        {
            PromotionalContainer.SetActive(false);
        }
        else if(CallToActionText != null)
        {
            CallToActionText.text = myPack.CallToActionText;
        }

        if(PromotionalText != null)
            PromotionalText.text = myPack.PromotionalText;

        if (Description != null)
        {
            string desc = myPack.DescriptionText;
            // The literal token NEWLINE in the description text becomes a line break.
            desc = desc.Replace("NEWLINE", "\n");
            Description.text = desc;
        }

        if (myPack.NonConsumable)
        {
            // CompletePurchase stores 1 under the pack ID. An owned non-consumable shows its
            // Purchased marker, or hides the whole entry when it has no marker.
            bool isPurchased = PlayerPrefs.GetInt(myPack.ID, 0) == 1;
            if (Purchased != null)
            {
                Purchased.SetActive(isPurchased);
            }
            else
            {
                this.gameObject.SetActive(!isPurchased);
            }
        }
    }
    public void OnClick()
    {
        myPack.InitiatePurchase();
    }
}
