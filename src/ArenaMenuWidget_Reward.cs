/*
 * Shows one chest the player can buy with arena points. Initialize maps the chest quality to
 * colours, sprites, title and cost, hides the gem slots a chest does not show and marks the cost
 * red when the player cannot afford it. Buy confirms only when the player has enough points.
 * ConfirmBuy hands the quality and cost to the arena menu's BuyReward, which does the spending and
 * grants the gem. A mystery chest instead passes a quality picked at random.
 */
using UnityEngine;
using AI;

public class ArenaMenuWidget_Reward : MonoBehaviour
{
    public UIPanel mainPanel;
    public UIHook mainHook;

    public UISprite chestIcon;
    public UISprite chestBorder;
    public UISprite gem1_icon;
    public UISprite gem1_border;
    public UISprite gem1_bg;
    public UISprite gem2_icon;
    public UISprite gem2_border;
    public UISprite gem2_bg;
    public UISprite gem3_icon;
    public UISprite gem3_border;
    public UISprite gem3_bg;
    public UILabel titleLabel;
    public UILabel questionMarkLabel;
    public UILabel pointsLabel;
    public UISprite trophyIcon;

    /// <summary>
    /// Kept for ConfirmBuy, where None marks the mystery chest.
    /// </summary>
    private LootManager.ItemQuality _quality;
    /// <summary>
    /// Arena points charged; it is set only inside the switch below.
    /// </summary>
    private uint _cost;

    public void Initialize(LootManager.ItemQuality chestQuality)
    {
        _quality = chestQuality;
        // Costs are Magic 10, Rare 50, Epic 100, Legendary 200 and None (mystery) 25. Any other
        // quality matches no case, leaving the prefab's sprites as they are and _cost at 0.
        switch (chestQuality)
        {
            case LootManager.ItemQuality.Magic:
                questionMarkLabel.enabled = false;
                chestBorder.color = ColorBank.LightBlue;
                chestIcon.spriteName = "GUI_ArenasChest_Icon_04";
                titleLabel.color = ColorBank.LightBlue;
                titleLabel.text = "Magic Chest";
                gem1_border.color = ColorBank.LightBlue;
                gem1_icon.spriteName = "icon_gem_blue_02";
                gem2_border.color = ColorBank.LightBlue;
                gem2_icon.spriteName = "icon_gem_red_02";
                gem3_border.color = ColorBank.LightBlue;
                gem3_icon.spriteName = "icon_gem_green_02";
                _cost = 10;
                pointsLabel.text = _cost.ToString("N0");
                break;
            case LootManager.ItemQuality.Rare:
                questionMarkLabel.enabled = false;
                chestBorder.color = ColorBank.Gold;
                chestIcon.spriteName = "GUI_ArenasChest_Icon_02";
                titleLabel.color = ColorBank.Gold;
                titleLabel.text = "Rare Chest";
                gem1_border.color = ColorBank.Gold;
                gem1_icon.spriteName = "icon_gem_blue_03";
                gem2_border.color = ColorBank.Gold;
                gem2_icon.spriteName = "icon_gem_red_03";
                gem3_border.color = ColorBank.Gold;
                gem3_icon.spriteName = "icon_gem_green_03";
                _cost = 50;
                pointsLabel.text = _cost.ToString("N0");
                break;
            case LootManager.ItemQuality.Epic:
                questionMarkLabel.enabled = false;
                chestBorder.color = ColorBank.LightPurple;
                chestIcon.spriteName = "GUI_ArenasChest_Icon_01";
                titleLabel.color = ColorBank.LightPurple;
                titleLabel.text = "Epic Chest";
                gem1_border.color = ColorBank.LightPurple;
                gem1_icon.spriteName = "icon_gem_blue_03";
                gem2_border.color = ColorBank.LightPurple;
                gem2_icon.spriteName = "icon_gem_red_03";
                gem3_border.color = ColorBank.LightPurple;
                gem3_icon.spriteName = "icon_gem_green_03";
                _cost = 100;
                pointsLabel.text = _cost.ToString("N0");
                break;
            case LootManager.ItemQuality.Legendary:
                questionMarkLabel.enabled = false;
                chestBorder.color = ColorBank.Orange;
                chestIcon.spriteName = "GUI_ArenasChest_Icon_03";
                titleLabel.color = ColorBank.Orange;
                titleLabel.text = "Legendary Chest";
                gem1_border.color = ColorBank.Orange;
                // Legendary shows a single prismatic gem and hides the second and third gem slots
                // entirely.
                gem1_icon.spriteName = "icon_gem_prismatic";
                gem2_border.enabled = false;
                gem2_icon.enabled = false;
                gem2_bg.enabled = false;
                gem3_border.enabled = false;
                gem3_icon.enabled = false;
                gem3_bg.enabled = false;
                _cost = 200;
                pointsLabel.text = _cost.ToString("N0");
                break;
            case LootManager.ItemQuality.None:
                // The mystery chest shows the question mark and hides every gem icon, but keeps
                // the first slot's border and background in white.
                questionMarkLabel.enabled = true;
                chestBorder.color = Color.white;
                chestIcon.spriteName = "GUI_ArenasChest_Icon_04";
                titleLabel.color = Color.white;
                titleLabel.text = "Mystery Chest";
                gem1_border.color = Color.white;
                gem1_icon.enabled = false;
                gem2_border.enabled = false;
                gem2_icon.enabled = false;
                gem2_bg.enabled = false;
                gem3_border.enabled = false;
                gem3_icon.enabled = false;
                gem3_bg.enabled = false;
                _cost = 25;
                pointsLabel.text = _cost.ToString("N0");
                break;
        }
        // Affordability is checked once, at initialization, against the points held then.
        if (_cost > ActorManager.Player.GetArenaPoints())
        {
            pointsLabel.color = Color.red;
        }
    }

    private void Buy()
    {
        if (ActorManager.Player.HasEnoughArenaPoints(_cost))
        {
            // The confirmation text reuses the displayed title and the already formatted cost.
            InterfaceManager.GetInstance().ShowConfirmationMenu(string.Format(Localization.instance.Get("confirmation6"), titleLabel.text, pointsLabel.text), ConfirmBuy);
        }
        else
        {
            InterfaceManager.GetInstance().ShowInformativeMenu(Localization.instance.Get("informative5"));
        }
    }
    private void ConfirmBuy()
    {
        // Mystery chest: ChooseState picks among four states using the four weights, and the
        // returned index is cast straight to ItemQuality. The charge is still this chest's 25
        // points.
        if (_quality == LootManager.ItemQuality.None)
        {
            //roll random gem
            float[] weights = new float[] { 0.5f, 0.1f, 0.01f, 0.001f };
            InterfaceManager.GetInstance().arenaMenu.BuyReward((LootManager.ItemQuality)FuzzyLogic.ChooseState(weights.Length, weights, true), _cost);
        }
        else
        {
            InterfaceManager.GetInstance().arenaMenu.BuyReward(_quality, _cost);
        }
    }
}
