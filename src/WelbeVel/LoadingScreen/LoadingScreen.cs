/*
 * Runs scene loading behind an overlay and fits an ad in before the new scene is shown. Load
 * starts an additive async load held back from activation; Update watches its progress and near
 * the end either shows the IShowAd on the same object or activates the scene directly. The ad's
 * close or fail event calls ShowScene after SceneDelay, and once the load is done SafetyClose
 * hides the overlays. LoadFake runs a pretend load with random progress that ends in an ad and
 * then goes through the same closing steps.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.Events;
using System;
using UnityEngine.UI;


namespace WelbeVel.LoadingScreen
{


    public class LoadingScreen : Singleton<LoadingScreen>
    {
        /// <summary>
        /// Found in Awake on the same GameObject; when it is null, every path runs without an ad.
        /// </summary>
        IShowAd ad;

        [Header("Canvas overlay to show when loading")]
        public GameObject OverLay;
        public GameObject BlackOverLay;

        public bool PreloadAfterSceneLoad;

        public UnityEvent OnAdClosedEvent;
        public UnityEvent OnSafetyCloseEvent;

        [Header("Amount of seconds before showing the scene")]
        public float SceneDelay;

        /// <summary>
        /// Set once the 0.9 mark has been handled, so the ad or the activation happens once per
        /// load.
        /// </summary>
        private bool isVirtuallyDone;
        [Header("Shows the ad when scene is loaded")]
        public bool EnableAd = true;

        protected override void Awake()
        {
            base.Awake();

            ad = (IShowAd)GetComponent(typeof(IShowAd));
        }

        private float fakeProgress;
        private bool isFakeLoading;
        // LoadFake's callback, run by ShowAdInvoked when there is no ad to call it.
        private Action fakeLoadCallBack;

        [Header("Loading bar")]
        public Image loadingBar;

        private AsyncOperation async = null;

        public float Progress
        {
            get
            {
                // Reads 0 when no load is running; because async is cleared when a load finishes,
                // the value drops back to 0 then.
                return async == null ? 0f : async.progress;
            }
        }


        public void ShowLoadingScreen()
        {
            OverLay.SetActive(true);
            HeyzapHandler.Instance.ShowBannerAd(HeyzapHandler.BannerPosition.Top, null);
        }

        public void HideLoadingScreen()
        {
            OverLay.SetActive(false);
            HeyzapHandler.Instance.HideBannerAd();
        }
        public void Load(string levelName)
        {
            // A second call while a load is running is ignored and leaves the ad events untouched.
            if (async != null && !async.isDone)
            {
                return;
            }
            isVirtuallyDone = false;

            if (ad != null)
            {
                // Subscribed on each Load and removed in ShowScene; SafetyClose also clears every
                // listener.
                ad.OnCloseCallBack += OnAdClosed;
                ad.OnFailCallBack += OnAdFailClosed;

            }

            OverLay.SetActive(true);
            StartCoroutine(LoadScene(levelName));
        }

        public void Load(int index)
        {
            if (async != null && !async.isDone)
            {
                return;
            }
            isVirtuallyDone = false;

            if (ad != null)
            {
                ad.OnCloseCallBack += OnAdClosed;
                ad.OnFailCallBack += OnAdFailClosed;

            }

            OverLay.SetActive(true);
            StartCoroutine(LoadSceneByIndex(index));
        }

        private IEnumerator LoadSceneByIndex(int index)
        {
            async = Application.LoadLevelAdditiveAsync(index);
            // With activation off, Unity holds progress at 0.9 until allowSceneActivation is set,
            // which is why Update checks for 0.9.
            async.allowSceneActivation = false;
            yield return async;
        }


        private IEnumerator LoadScene(string levelName)
        {
            async = Application.LoadLevelAdditiveAsync(levelName);
            async.allowSceneActivation = false;
            yield return async;
        }

        /// <summary>
        /// if the ad close event is invoked, you want to shortly wait, so there is a small delay before showing the next scene
        /// </summary>
        private void OnAdFailClosed()
        {
            Debug.Log(this + " - OnAdFailClosed");

            // Invoke runs in scaled time, so while Time.timeScale is 0 the scene waits until time
            // runs again.
            Invoke("ShowScene",SceneDelay);
        }


        private void OnAdClosed()
        {
            Debug.Log(this + " - OnAdClosed");
            Invoke("ShowScene",SceneDelay);
        }

        private void ShowScene()
        {
            Debug.Log("Showing Next Scene");
            // async must still be set at this point; once activation is allowed the load finishes,
            // and Update then schedules SafetyClose.
            async.allowSceneActivation = true;

            if (ad != null)
            {
                ad.OnCloseCallBack -= OnAdClosed;
                ad.OnFailCallBack -= OnAdFailClosed;
            }
        }

        private void ShowAdInvoked()
        {
            if (ad != null)
            {
                ad.Show();
            }
            else
            {
                // No ad will close, so the fake load ends here as a closed ad would end it.
                if (fakeLoadCallBack != null)
                    fakeLoadCallBack();
                OnFakeLoadClose();
            }
        }

        void Update()
        {
            
            if (isFakeLoading)
            {
                // Each frame adds between 0 and 20, so reaching 100 takes at least 5 frames and
                // about 10 on average.
                fakeProgress += UnityEngine.Random.value * 20f;
                if (fakeProgress >= 100f)
                {
                    Debug.Log("Show black overlay!"); 
                    isFakeLoading = false;

                    BlackOverLay.SetActive(true);
   
                    // The black overlay appears first, and the ad follows 0.2 s later in scaled
                    // time.
                    Invoke("ShowAdInvoked", 0.2f);
                }
            }
            else
            {
                // loadingBar must be assigned whenever a real load is running.
                if(async!=null)
                loadingBar.fillAmount = async.progress;

                if (!isVirtuallyDone && async != null && async.progress >= 0.9f)
                {

                    // With EnableAd off, the ad is skipped and the scene activates right away.
                    if (ad != null && EnableAd)
                    {
                        Debug.Log("Show black overlay!");
                        BlackOverLay.SetActive(true);
                        ad.Show();
                    }
                    else
                    {
                        ShowScene();
                    }


                    isVirtuallyDone = true;
                }


                if (async != null && async.isDone)
                {

                    // async is set to null below, so this is scheduled only once per load.
                    Invoke("SafetyClose", 0.4f);

                    if (PreloadAfterSceneLoad && ad != null)
                    {
                        ad.Preload();
                    }
                    async = null;
                }
            }


        }

        public void LoadFake(Action cb, bool forceAd = false)
        {
            fakeProgress = 0;
            fakeLoadCallBack = cb;

            if (ad != null)
            {
                if (cb != null)
                {
                    // The caller's callback and OnFakeLoadClose run on either close or failure;
                    // SafetyClose later removes them together.
                    ad.OnCloseCallBack += cb;
                    ad.OnFailCallBack += cb;
                }

            
                ad.OnCloseCallBack += OnFakeLoadClose;
                ad.OnFailCallBack += OnFakeLoadClose;

            }

            OverLay.SetActive(true);
            // forceAd skips the fake progress and shows the ad at once; when there is no ad, it
            // falls back to fake progress.
            if (forceAd)
            {   
                if (ad != null)
                {
                    ad.Show();
                }
                else
                {
                    isFakeLoading = true;
                }
            }
            else
            {
                isFakeLoading = true;
            }
        }


        /// <summary>
        /// Requires ad to be set. Ends a fake load as failed: it clears the ad listeners and stops
        /// fake progress at once, raises OnAdClosedEvent, and runs SafetyClose after SceneDelay of
        /// real time.
        /// </summary>
        private void OnFakeLoadAndFailed()
        {
            Debug.Log("FAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAIL");
            UnscaledInvoke("SafetyClose", SceneDelay);

            ad.ClearCloseCallBack();
            ad.ClearFailCallBack();
            isFakeLoading = false;

            if (OnAdClosedEvent != null)
                OnAdClosedEvent.Invoke();
        }

        private void OnFakeLoadClose()
        {
            isFakeLoading = false;
            
            if (OnAdClosedEvent != null)
                OnAdClosedEvent.Invoke();
            
            // The delay uses real time, so closing still happens while Time.timeScale is 0.
            UnscaledInvoke("SafetyClose",0.1f);
           
        }

        public void SafetyClose()        {
            Debug.Log("SafetyClose");
            OverLay.SetActive(false);
            BlackOverLay.SetActive(false);

            // Sets the time scale back to 1 whatever it was before.
            Time.timeScale =1 ;

            if (ad != null)
            {
                // This clears every listener on the ad events, including ones that other objects
                // added.
                ad.ClearCloseCallBack();
                ad.ClearFailCallBack();
            }
            fakeLoadCallBack = null;

            if(OnSafetyCloseEvent!=null)
                OnSafetyCloseEvent.Invoke();
        }


        public void UnscaledInvoke(string functionName, float delay)
        {
            StartCoroutine(InvokeRealTimeHelper(functionName, delay));
        }

        IEnumerator InvokeRealTimeHelper(string functionName, float delay)
        {
            float timeElapsed = 0;
            // Adds unscaled frame time until the delay is reached, so the call fires on the first
            // frame at or past the delay even while Time.timeScale is 0.
            while (timeElapsed < delay)
            {
                timeElapsed += Time.unscaledDeltaTime;
                yield return null;
            }
            // SendMessage finds the method by name on every component of this GameObject, so a
            // renamed method is no longer called.
            SendMessage(functionName);
        }
    }




}
