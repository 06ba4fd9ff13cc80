/*
 * Gates an unlockable button on player level, empire stage or a payment. unlock hides buttons
 * already used and fires onUnlock once either threshold is reached. A payment goes through
 * ConfirmPurchase; its callback hides this button and its counterpart, re-runs the empire unlock
 * pass and saves.
 */
using UnityEngine;
using UnityEngine.Events;

public class UnlockButton : MonoBehaviour 
{
    public int UnlockLevel = 9999;
    public int price;
    public bool softBuy;
    public int UnlockEmpireStage = 99;

    public bool isGone;

    public UnlockButton counterpart;

    public GameObject LOCK;

    public UnityEvent onUnlock;

    public UnityEvent callbackEvent;

    // hides used buttons and fires unlock event when level or empire stage is reached
    public void unlock()
    {
        if (isGone)
        {
            SetUsed();
        }

        // Either threshold is enough; for example, level 10 with UnlockLevel 10 unlocks the button
        // whatever the stage.
        if (Account.instance.PlayerLevel >= UnlockLevel || Account.instance.EmpireStage >= UnlockEmpireStage)
        {
            onUnlock.Invoke();
        }
    }

    public void SetUsed()
    {
        gameObject.SetActive(false);
        isGone = true;
        if (LOCK)
        {
             LOCK.SetActive(false);
        }
       
    }

    public void BuyEmpireLvl()
    {
        if (FadeManager.instance.inTransition) return;
        // Payment is ignored during a fade. On success, ConfirmPurchase runs MyCallBack.
        ConfirmPurchase.instance.HandlePayment(price, softBuy, MyCallBack);
    }
    public void buyEmployeeSlot()
    {
        if (FadeManager.instance.inTransition) return;
        ConfirmPurchase.instance.HandlePayment(price, softBuy, MyCallBack);

    }

    void MyCallBack()
    {
        callbackEvent.Invoke();
        SetUsed();
        if (counterpart)
        {
            counterpart.SetUsed();
        }

        EmpireManager.instance.UnlockButtons();
        EmpireManager.instance.Save();
    }
}
