/*
 * Offers a daily rewarded video worth 10 hard currency. The first launch only records a counter in
 * PlayerPrefs. On later launches the popup shows when the stored day of the year differs from
 * today. Show stores today's day straight away, so the popup appears at most once per day whether
 * or not the video is watched.
 */
using UnityEngine;

public class FreeGoldPopup : MonoBehaviour {

    public GameObject Canvas;

	// Use this for initialization
	void Start () {

        int counter = PlayerPrefs.GetInt("FreeGoldCounter", 0);

        if (counter == 1)
        {
            int today = System.DateTime.Now.DayOfYear;
          
            if(today != PlayerPrefs.GetInt("FreeGoldDay", -1))
            {
              Show();
              
            }
        }
        else
        {
            // First run: records that the game has started once, without showing the popup.
            PlayerPrefs.SetInt("FreeGoldCounter", 1);
        }
	}

    void Show()
    {
        PlayerPrefs.SetInt("FreeGoldDay", System.DateTime.Now.DayOfYear);
        Canvas.SetActive(true);
    }
    public void ShowVideo()
    {
        // OnComplete is passed as the rewarded video's callback.
        WelbeVel.Ads.VideoAdHandler.ShowRewardVideo(OnComplete);
    }

    public void OnComplete()
    {
        Account.instance.HardCurrency += 10;
        Account.instance.Save();
        MenuManager.instance.topBar.UpdateTopBar();

        AnalyticsManager.instance.CreateEvent("Video Reward", "Free Gold Popup");

        Close();
    }

    public void Close()
    {
        Canvas.SetActive(false);
    }

}
