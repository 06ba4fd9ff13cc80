/*
 * Shows one ad through the shared AdsHandler and reports how it ended through two events. Show
 * hooks the handler's continue and failure delegates and then asks it to load; the handler later
 * calls OnClose or OnError. A failure raises the fail event and then closes without raising the
 * close event, and a normal close raises only the close event. When the handler reports NoAds,
 * Show closes at once without loading anything.
 */
using UnityEngine;
using System;
using System.Net;
using System.IO;

public class ShowAdWhenLoaded : MonoBehaviour, IShowAd
{

    public event Action OnFailCallBack;
    public event Action OnCloseCallBack;

    private bool refFound;

    private bool error;

    private bool isPreLoad;

    private bool firstRun = true;



    void Awake()
    {


    }

    // Use this for initialization
    void Start()
    {

        if (firstRun)
        {
            firstRun = false;
        }
    }

    public void Show()
    {
        // error is not reset before this early close, so after a failed run the close listeners
        // are still skipped here.
        if (AdsHandler.Instance != null && AdsHandler.Instance.NoAds)
        {
            OnClose();
            return;
        }


        // Reset before wiring, so a failure from an earlier ad does not suppress this ad's close
        // event.
        error = false;

        AdsHandler.Instance.onContinue = OnClose;

        AdsHandler.Instance.handleFailed = OnError;

        AdsHandler.Instance.LoadAd();

        isPreLoad = false;
    }

    private void OnError()
    {

        error = true;

        // Fail listeners (if any) run first, then OnClose clears the handlers; with error set,
        // close listeners are skipped.
        if (OnFailCallBack != null)
        {
            OnFailCallBack();
        }
        OnClose();
    }

    private void OnClose()
    {

        // Unhooked before any listener runs, so the handler holds no delegate back into this
        // component afterwards.
        AdsHandler.Instance.onContinue = null;
        AdsHandler.Instance.handleFailed = null;
        

        if (!error && OnCloseCallBack != null)
        {
            OnCloseCallBack();
        }
    }


    /// <summary>
    /// Returns true when a stream to a fixed web address opens and false on a WebException; the
    /// client and the stream are disposed either way, and other exceptions pass through.
    /// </summary>
    private bool HasInternetConnection()
    {
        WebClient webClient = null;
        Stream stream = null;
        try
        {
            webClient = new WebClient();
            stream = webClient.OpenRead("http://www.google.com");
            Debug.Log("Internet Available");
            return true;
        }
        catch (WebException e)
        {
            Debug.Log(e);
            return false;
        }
        finally
        {
            if (webClient != null)
            {
                webClient.Dispose();
            }
            if (stream != null)
            {
                stream.Dispose();
            }
        }


    }

    public void Preload()
    {
    }

    private void OnReceive()
    {
        isPreLoad = true;
    }

    public void ClearFailCallBack()
    {
        OnFailCallBack = null;
    }

    public void ClearCloseCallBack()
    {
        OnCloseCallBack = null;
    }

    public void InvokeClose()
    {
    }
}
