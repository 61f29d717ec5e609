/*
 * Controls one selectable chest in the daily reward grid: it toggles the sprite, quality circle
 * and labels between unclaimed, claimed and hidden, and restyles the chest to preview a rolled
 * reward.
 */
using UnityEngine;

public class DailyRewardChest : MonoBehaviour
{
    public int id;
    public UISprite sprite;
    public UISprite qualityCircle;
    public UILabel label;
    public UILabel claimedLabel;

    #region Callbacks

    /// <summary>
    /// Passes this chest's id to the daily reward menu, which compares it with every chest's id to
    /// find the one that was picked.
    /// </summary>
    private void Claim()
    {
        InterfaceManager.GetInstance().dailyRewardMenu.Claim(id);
    }

    #endregion

    #region Public Functions

    public void Show()
    {
        sprite.enabled = true;
        qualityCircle.enabled = true;
        label.enabled = true;
        claimedLabel.enabled = false;

    }

    public void Hide(bool claimed)
    {
        if (claimed)
        {
            sprite.enabled = false;
            qualityCircle.enabled = false;
            label.enabled = false;
            claimedLabel.enabled = true;
        }
        else
        {
            sprite.enabled = false;
            qualityCircle.enabled = false;
            label.enabled = false;
            claimedLabel.enabled = false;
        }
    }

    public void SetSprite(string spriteName, float scale = 1.0f)
    {
        sprite.spriteName = spriteName;
        sprite.MakePixelPerfect();
        // Multiplies the x and y scale left by MakePixelPerfect by scale and sets z to 1.
        sprite.transform.localScale = new Vector3(sprite.transform.localScale.x * scale, sprite.transform.localScale.y * scale, 1f);
    }

    public void SetQualityCircleColor(Color color)
    {
        qualityCircle.color = color;
    }

    public void EnableLabel(string text)
    {
        label.enabled = true;
        label.text = text;
    }

    public void DisableLabel()
    {
        label.enabled = false;
    }

    #endregion
}
