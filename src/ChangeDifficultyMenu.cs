/*
 * Lets the player start a new game at a chosen difficulty. On open it reads the highest difficulty
 * from saved stats, treating missing stats as NORMAL, and unlocks the Hard and Very Hard entries
 * to match outside trial builds. Each button handler opens a confirmation only when that
 * difficulty is reached. Confirming clears the audio pool, sets the global difficulty and loads
 * the town level. Cancel closes the menu unless a generic confirm or inform menu is showing, and
 * closing shows the start screen's tap label again.
 */
using UnityEngine;

public class ChangeDifficultyMenu : BaseMenu
{
    public UILabel hardTitleLabel;
    public UILabel hardSubTitleLabel;
    public UISprite hardLockIcon;
    public UILabel veryHardTitleLabel;
    public UILabel veryHardSubTitleLabel;
    public UISprite veryHardLockIcon;
    public UINavigableControl normalButton;
    public UINavigableControl hardButton;
    public UINavigableControl veryHardButton;

    private GameObject _prevSelected;
    /// <summary>
    /// Cached on every Open and read by Hard and VeryHard to gate their confirmations.
    /// </summary>
    private Constants.Difficulty _highestDifficulty;

    public override void Initialize()
    {
        SoldaTia.UpdateUIHooks(gameObject);
    }

    public override void Open()
    {
        SoldaTia.UpdateUIHooks(gameObject);

        base.Open();

        if (InputManager.hasInstance)
        {
            // InputManager is optional; the open is reported only when an instance exists.
            InputManager.Instance.PostMenuOpened(InterfaceManager.MenuType.Difficulty);
        }

        DataPack_Stats stats = SaveData.statsData;
        _highestDifficulty = stats != null ? stats.highestDifficulty : Constants.Difficulty.NORMAL;
        // NORMAL locks both higher entries. In a trial build with HARD or VERY_HARD saved, no
        // branch matches and the lock icons stay as they were.
        if (_highestDifficulty == Constants.Difficulty.NORMAL)
        {
            hardLockIcon.enabled = true;
            veryHardLockIcon.enabled = true;
        }
        else if (_highestDifficulty == Constants.Difficulty.HARD && !Constants.isTrial)
        {
            // An unlocked entry has its title moved to the centre and its subtitle hidden.
            hardTitleLabel.transform.localPosition = Vector3.zero;
            hardSubTitleLabel.enabled = false;
            hardLockIcon.enabled = false;
            veryHardLockIcon.enabled = true;
        }
        else if (_highestDifficulty == Constants.Difficulty.VERY_HARD && !Constants.isTrial)
        {
            veryHardTitleLabel.transform.localPosition = Vector3.zero;
            veryHardSubTitleLabel.enabled = false;
            veryHardLockIcon.enabled = false;
            hardTitleLabel.transform.localPosition = Vector3.zero;
            hardSubTitleLabel.enabled = false;
            hardLockIcon.enabled = false;
        }

    }

    public override void Close()
    {
        base.Close();
        // Any exception while reaching the start menu's label is swallowed, so Close still
        // finishes where that label is unavailable.
        try
        {
            GameStartMenu.Instance.tapToStartLabel.gameObject.SetActive(true);
        }
        catch { }
    }

    private void Normal()
    {
        InterfaceManager.GetInstance().ShowConfirmationMenu(Localization.instance.Get("confirmation7"), ConfirmNormal);
    }
    private void ConfirmNormal()
    {
        AudioManager.GetInstance().ClearAudioPool();
        Constants.gameDifficulty = Constants.Difficulty.NORMAL;
        LevelLoader.LoadLevel("town_01_01",true);
        if (InputManager.hasInstance)
        {
            InputManager.Instance.ClearPreviousButton();
        }
    }

    private void Hard()
    {
        // HARD is reached by a saved HARD or VERY_HARD. This check does not consult
        // Constants.isTrial, unlike the lock icons set in Open.
        if (_highestDifficulty == Constants.Difficulty.HARD || _highestDifficulty == Constants.Difficulty.VERY_HARD)
        {
            InterfaceManager.GetInstance().ShowConfirmationMenu(Localization.instance.Get("confirmation8"), ConfirmHard);
        }
    }
    private void ConfirmHard()
    {
        AudioManager.GetInstance().ClearAudioPool();
        Constants.gameDifficulty = Constants.Difficulty.HARD;
        LevelLoader.LoadLevel("town_01_01",true);
        if (InputManager.hasInstance)
        {
            InputManager.Instance.ClearPreviousButton();
        }
    }

    private void VeryHard()
    {
        // Very Hard needs VERY_HARD saved; otherwise the press does nothing.
        if (_highestDifficulty == Constants.Difficulty.VERY_HARD)
        {
            InterfaceManager.GetInstance().ShowConfirmationMenu(Localization.instance.Get("confirmation9"), ConfirmVeryHard);
        }
    }
    private void ConfirmVeryHard()
    {
        AudioManager.GetInstance().ClearAudioPool();
        Constants.gameDifficulty = Constants.Difficulty.VERY_HARD;
        LevelLoader.LoadLevel("town_01_01",true);
        if (InputManager.hasInstance)
        {
            InputManager.Instance.ClearPreviousButton();
        }
    }

    // CANCEL BUTTON HANDLING
    private void OnCancel()
    {
        if (!InterfaceManager.genericMenuIsOpen)  //dont close if there is a confirm/inform up
        {
            Close();
        }
    }
}
