/*
 * Shows the level-up panel with the new level and reward. Closing it fades the panel out, passes
 * the experience required for the current level to Account.CheckExperience unless the player is at
 * the maximum level, and refreshes the top bar.
 */
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.UI;

public class LevelUpScreen : MonoBehaviour
{
    #region Variables
    
    public Text LevelText;
    public Text RewardText;

    #endregion

    #region Helper Functions

    public void ShowLevelUp(int level, int reward)
    {
        gameObject.SetActive(true);

        LevelText.text = "Level " + level;
        // The reward is shown with a leading plus, so 250 reads "+250".
        RewardText.text = "+"+reward;
    }

    public void CloseLevelUp()
    {
        FadeManager.instance.DoFade(GetComponent<CanvasGroup>(), null, null);

        if (Account.instance.PlayerLevel < Account.instance.MaxLevel)
        {
            // ExperienceRequired is indexed by level, as in MenuManager.CheckLevelUp and the top bar.
            int maxExpNextLevel = Constants.instance.ExperienceRequired[Account.instance.PlayerLevel];
            Account.instance.CheckExperience(maxExpNextLevel);
        }
        MenuManager.instance.topBar.UpdateTopBar();
    }
    #endregion
}
