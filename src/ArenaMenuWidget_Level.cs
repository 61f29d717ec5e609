/*
 * Shows one arena start entry with its wave number, the level range it suits and its gold cost.
 * Buy opens a confirmation only when the player can afford the cost. ConfirmBuy spends the gold,
 * sets the arena's wave counter, clears the menu stack and loads the arena level.
 */
using UnityEngine;

public class ArenaMenuWidget_Level : MonoBehaviour
{
    public UIPanel mainPanel;
    public UIHook mainHook;

    public UISprite iconSprite;
    public UILabel titleLabel;
    public UILabel descriptionLabel;
    public UILabel costLabel;
    public UISprite coinSprite;

    private int _waveNum;
    private int _cost;

    public void Initialize(int startingWave)
    {
        _waveNum = startingWave;
        titleLabel.text = "Wave " + _waveNum.ToString("N0");
        // Example: wave 20 gives "For Levels 20-29". Every wave from 40 up shows the fixed "For
        // Levels 40+" text.
        if (startingWave == 1)
        {
            descriptionLabel.text = "For Levels 1-9";
        }
        else if (_waveNum <= 30)
        {
            descriptionLabel.text = "For Levels " + _waveNum.ToString("N0") + "-" + (_waveNum + 9).ToString("N0");
        }
        else
        {
            descriptionLabel.text = "For Levels 40+";
        }
        _cost = GetCost();
        ResetGoldLabel();
    }

    /// <summary>
    /// Fixed gold cost per starting wave; any wave not listed costs 100.
    /// </summary>
    private int GetCost()
    {
        switch(_waveNum)
        {
            case 1: return 100;
            case 10: return 500;
            case 20: return 1000;
            case 30: return 5000;
            case 40: return 10000;
            case 50: return 50000;
            case 60: return 100000;
            case 70: return 200000;
            case 80: return 300000;
            case 90: return 400000;
            default: return 100;
        }
    }

    private void Buy()
    {
        if (ActorManager.Player.HasEnoughGold((uint)_cost))
        {
            InterfaceManager.GetInstance().ShowConfirmationMenu(string.Format(Localization.instance.Get("confirmation5"), _waveNum, _cost), ConfirmBuy);
        }
        else
        {
            InterfaceManager.GetInstance().ShowInformativeMenu(Localization.instance.Get("informative4"));
        }
    }
    private void ConfirmBuy()
    {
        ActorManager.Player.RemoveGold((uint)_cost);
        // Stores one less than the chosen wave, e.g. choosing wave 10 sets 9.
        ArenaManager.waveNum = _waveNum - 1;
        InterfaceManager.GetInstance().ClearMenuStack();
        LevelLoader.LoadLevel("arenaTest", false);
    }

    private void ResetGoldLabel()
    {
        costLabel.text = _cost.ToString("N0");
        // The cost turns red when the player's gold at initialization is below it.
        if (!ActorManager.Player.HasEnoughGold((uint)_cost))
        {
            costLabel.color = Color.red;
        }
        Vector3 newLocalPos = costLabel.transform.localPosition;
        // Centres the coin on the left edge of the centre-pivot cost text: half the text width
        // plus half the coin width, with no extra gap.
        newLocalPos.x = costLabel.transform.localPosition.x - (costLabel.relativeSize.x * costLabel.transform.localScale.x / 2) - coinSprite.transform.localScale.x / 2;
        coinSprite.transform.localPosition = newLocalPos;
    }
}
