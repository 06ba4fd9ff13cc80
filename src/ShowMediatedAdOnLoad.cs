/*
 * Shows one ad from whichever network AdsHandler picks and reports the end through close and fail
 * events, with a timeout as a backstop. Show starts the timer, records the AdType that LoadAd
 * returns and, for some types, hooks the handler's continue and failure delegates. The ad then
 * ends through OnClose, through OnError by way of OnFail, or through Timeout once timeoutLength
 * seconds pass, and each of these paths stops the timer. Close listeners run unless the ad failed.
 */
using UnityEngine;
using System;

public class ShowMediatedAdOnLoad : MonoBehaviour, IShowAd
{

    public event Action OnFailCallBack;
    public event Action OnCloseCallBack;

    private bool refFound;

    private bool error;

    private bool isPreLoad;

    private AdType adType;

    private bool timeoutRunning;
    private float timeoutTimer;
    public float timeoutLength;

    private bool firstRun = true;



    void Update()
    {
        if (!timeoutRunning)
        {
            return;
        }

        // Unscaled time keeps the timer counting even while Time.timeScale is 0.
        timeoutTimer += Time.unscaledDeltaTime;

        // Example: with timeoutLength 5 and frames of 0.5 s, the check fails at 5.0 and first
        // passes on the eleventh frame, at 5.5.
        if (timeoutTimer > timeoutLength)
        {

            Timeout();
            // Timeout's call to OnClose has already stopped and reset the timer, so these lines
            // only restate that state.
            timeoutRunning = false;
            timeoutTimer = 0;
        }

    }


    void DebugLog(string message)
    {
        Debug.Log(string.Format("{0} : {1}", this, message));
    }

    public void Show()
    {
        timeoutRunning = true;
        timeoutTimer = 0;

        error = false;

        // LoadAd starts the ad and also says which network serves it; the type is kept so that
        // OnClose and Timeout can act on it.
        adType = AdsHandler.Instance.LoadAd();

        DebugLog("Show - AdType : " + adType);

        switch (adType)
        {
            case AdType.AdMob:
             
                        AdsHandler.Instance.onContinue = OnClose;
           
                        AdsHandler.Instance.handleFailed = OnFail;
            
                break;


            case AdType.UnityAds:

                    AdsHandler.Instance.onContinue = OnClose;
                
                        AdsHandler.Instance.handleFailed = OnFail;
                
                break;

            case AdType.InHouse:

                AdsHandler.Instance.onContinue = OnClose;

                AdsHandler.Instance.handleFailed = OnFail;

                break;

            // FaceBook, PageAd, None and any type not listed hook no delegates, so for them only
            // the timeout ends the ad.
            case AdType.FaceBook:
                break;

            case AdType.PageAd:
                break;

            case AdType.None:
                break;

            case AdType.Hezap:

                AdsHandler.Instance.onContinue = OnClose;

                AdsHandler.Instance.handleFailed = OnFail;
   

                break;
      
        }


    }

    private void OnFail()
    {
        OnError();
    }

    private void OnError(string err = "")
    {

        error = true;

        // Fail listeners (if any) run first; OnClose then stops the timeout.
        if (OnFailCallBack != null)
        {
            OnFailCallBack();
        }
        OnClose();
    }

    private void OnClose()
    {

        timeoutRunning = false;
        timeoutTimer = 0;

        // Only AdMob unhooks the handler's delegates here; for the other hooked types they stay
        // set until a later Show replaces them.
        switch (adType)
        {
            case AdType.AdMob:
            
                        AdsHandler.Instance.onContinue = null;
            
                        AdsHandler.Instance.handleFailed = null;
            
                break;

            case AdType.UnityAds:
              
                break;

            case AdType.InHouse:

                break;

            case AdType.FaceBook:
       

                break;

            case AdType.PageAd:
    

                break;

            case AdType.None:
                break;
        }

        if (!error && OnCloseCallBack != null)
        {
            OnCloseCallBack();
        }
    }


    public void Timeout()
    {


        // Only InHouse gets extra work, which sets the time scale back to 1. Each type then closes
        // normally, which raises the close listeners unless the ad failed.
        switch (adType)
        {
            case AdType.AdMob:
       
                break;


            case AdType.UnityAds:

                break;

            case AdType.InHouse:
               Time.timeScale = 1;
                break;

            case AdType.FaceBook:


                break;

            case AdType.PageAd:



                break;

            case AdType.None:
                break;

        }

        OnClose();
    }


    public void Preload()
    {
    }

    private void OnReceive()
    {
    }

    public void ClearFailCallBack()
    {
        OnFailCallBack = null;
    }

    public void ClearCloseCallBack()
    {
        OnCloseCallBack = null;
    }

    /// <summary>
    /// Unlike OnClose, this raises the close listeners whatever error holds, and it leaves the
    /// timer running.
    /// </summary>
    public void InvokeClose()
    {
        if (OnCloseCallBack != null)
        {
            OnCloseCallBack();
        }
    }
}
