/*
 * Runs a timed daily check-in. After the game clock syncs with the server, the player picks one
 * chest once the stored next-reward time has passed. Claim rolls a reward for every chest, grants
 * only the picked one and turns the others into previews, then raises the claim count, sets the
 * next reward time and starts the reveal. TickRoutine counts down on the timer label and resets
 * the chests when it reaches zero. The claim count also sets a tier that fixes reward amounts,
 * sprites and item quality.
 */
using UnityEngine;
using System;
using System.Collections;

public class DailyRewardMenu : BaseMenu
{
	#region Various Tier Requirements
	/// <summary>
	/// The rewards will only have a chance to return a magic item if you claim this many daily rewards. Before this, all rewards return common items.
	/// </summary>
	private const int MAGIC_TIER_REQUIREMENT = 4;

	/// <summary>
	/// The rewards will only have a chance to return a rare item if you claim this many daily rewards. Before this, all rewards return common items or magic items.
	/// </summary>
	private const int RARE_TIER_REQUIREMENT = 24;

	/// <summary>
	/// The rewards will only have a chance to return an epic item if you claim this many daily rewards. Before this, all rewards return common items, magic items, or rare items.
	/// </summary>
	private const int EPIC_TIER_REQUIREMENT = 59;

	/// <summary>
	/// The rewards will only have a chance to return a legendary item if you claim this many daily rewards. Before this, all rewards return common items, magic items, rare items, or epic items.
	/// </summary>
	private const int LEGENDARY_TIER_REQUIREMENT = 119;
    #endregion

    #region Fields

    public GameObject disablePanel;
    public GameObject errorPanel;
    public GameObject rewardPanel;
    
    public UILabel timerLabel;
	public UILabel currentTierLabel;
	public UILabel nextTierLabel;
	public UILabel instructionLabel;
    public UILabel syncingMessage;
    public UILabel syncErrorMessage;
    public GameObject syncButton;

    public CurrentlyEquippedWidget equipmentInfo;
    public InventoryGemWidget gemInfo;
    public UILabel currencyLabel;
    public UISprite rewardIcon;

    /// <summary>
    /// Filled once in Initialize; every loop in this class skips null entries.
    /// </summary>
    private DailyRewardChest[] _treasureChests;
    /// <summary>
    /// Non-null while the reveal animation runs; Claim accepts no new claim until
    /// OnRewardRoutineFinished clears it.
    /// </summary>
    private ManagedCoroutine _rewardRoutine = null;
    /// <summary>
    /// Non-null while the countdown runs; CreateTickRoutine starts one only when this is null.
    /// </summary>
    private ManagedCoroutine _tickRoutine = null;
	private ReuseableParticle _rewardParticle = null;
	/// <summary>
	/// Reward from the last claim, kept for RevealReward; GetReward fills only one of these three.
	/// </summary>
	private InvAffixItem _itemReward;
    private uint _goldReward;
    private uint _royalCoinReward;
    /// <summary>
    /// Set by SyncWithServer and consumed in LateUpdate, which makes the retry.
    /// </summary>
    private bool _attemptSync = false;

    #endregion

    #region Callbacks
    public DailyRewardMenu()
        : base()
    {
    }

    public override void Initialize()
    {
        base.Initialize();

        // GetComponentsInChildren without an argument skips inactive objects, so only chests that
        // are active at this point are collected.
        _treasureChests = gameObject.GetComponentsInChildren<DailyRewardChest>();

        SoldaTia.UpdateUIHooks(gameObject);
    }

    /// <summary>
    /// Rebuilds the tier, next-tier and instruction labels from the current claim count and reward
    /// time; Common gets no color markup, and each higher tier is prefixed with its NGUI color
    /// code.
    /// </summary>
    private void InitializeLabels()
    {
        currentTierLabel.text = "Reward Tier: ";
        LootManager.ItemQuality tier = GetRewardTier();

        switch (tier)
        {
            case LootManager.ItemQuality.Common:
                currentTierLabel.text += "Common";
                break;
            case LootManager.ItemQuality.Magic:
			currentTierLabel.text += "[" + NGUITools.EncodeColor(ColorBank.LightBlue) + "]Magic";
                break;
            case LootManager.ItemQuality.Rare:
			currentTierLabel.text += "[" + NGUITools.EncodeColor(ColorBank.Gold) + "]Rare";
                break;
            case LootManager.ItemQuality.Epic:
			currentTierLabel.text += "[" + NGUITools.EncodeColor(ColorBank.LightPurple) + "]Epic";
                break;
            case LootManager.ItemQuality.Legendary:
			currentTierLabel.text += "[" + NGUITools.EncodeColor(ColorBank.Orange) + "]Legendary";
                break;
        }

		int checkinsLeft = GetCheckinsToNextTier();
		// -1 comes only from the Legendary tier, which has no next tier, so the label is cleared.
		if (checkinsLeft == -1) {
			nextTierLabel.text = string.Empty;
		}
		else {
			nextTierLabel.text = "Check-Ins To Next Tier: " + checkinsLeft.ToString("N0");
		}

        TimeSpan timeLeft = ActorManager.Player.PlayerStats.NextDailyReward.Subtract(TimeManager.currentTime);
        // The reward counts as due once the wait is within a millisecond of zero; only then is the
        // player told to pick.
        if (timeLeft.TotalSeconds <= 0.001f)
        {
            instructionLabel.text = "PICK A TREASURE CHEST!";
        }
        else
        {
            instructionLabel.text = string.Empty;
        }
    }

    /// <summary>
    /// Builds the reward view only after a successful sync. In both cases the reward panel is
    /// hidden and base.Open runs, so a failed sync still opens the menu, showing the error panel.
    /// </summary>
    public override void Open()
    {
		// first check to see if we successfully synced with the server
		TimeManager.SyncTimeWithServer(true);

		if(!TimeManager.successfullySyncedWithServer) {
			// if we didn't successfully sync with the server
			// go straight to the servler error panel

			errorPanel.SetActive(true);
			syncingMessage.gameObject.SetActive(false);
			syncErrorMessage.gameObject.SetActive(true);
			syncButton.SetActive(true);
		}
		else {
			// otherwise, do normal daily reward stuff.

			errorPanel.SetActive(false);
			InitializeLabels();
			// The chests are restyled for the current tier and the countdown is started before
			// deciding whether the chests are open or covered by the timer.
			ResetChestSprites(GetRewardTier());
			CreateTickRoutine();

			TimeSpan timeLeft = ActorManager.Player.PlayerStats.NextDailyReward.Subtract(TimeManager.currentTime);
			if(timeLeft.TotalSeconds <= 0.001f) { 
				ShowRewards();
			}
			else {
				ShowTimer(timeLeft);
			};
		}

        rewardPanel.SetActive(false);
        base.Open();
    }

    public override void Close()
    {
        // Stops the countdown and any running reveal animation when the menu closes.
        base.Close();

        if (_tickRoutine != null)
        {
            _tickRoutine.Kill();
        }

        if (_rewardRoutine != null)
        {
            _rewardRoutine.Kill();
        }
    }

    private void CloseMenu()
    {
        InterfaceManager.GetInstance().PopMenu();
    }

	private void LateUpdate() {
		// attempting to sync has to be done in here
		// otherwise it will deadlock the main thread
		if(_attemptSync) {
			// Cleared first, so a failed retry runs once and then waits for another SyncWithServer
			// call; on success Open rebuilds the whole view.
			_attemptSync = false;

			TimeManager.SyncTimeWithServer(true);
			if(TimeManager.successfullySyncedWithServer) {
				Open();
			}
			else {
				syncingMessage.gameObject.SetActive(false);
				syncErrorMessage.gameObject.SetActive(true);
				syncButton.SetActive(true);
			}
		}
	}

	/// <summary>
	/// Shows the syncing message, hides the retry button and refreshes the panel so the change is
	/// drawn. The sync itself is left to LateUpdate through _attemptSync.
	/// </summary>
	private void SyncWithServer() {
		syncingMessage.gameObject.SetActive(true);
		syncErrorMessage.gameObject.SetActive(false);
		syncButton.SetActive(false);
		errorPanel.GetComponent<UIPanel>().Refresh();

		_attemptSync = true;
	}

    #endregion

    #region Private Functions

    /// <summary>
    /// disablePanel covers the chests while no reward is due; hiding it exposes them.
    /// </summary>
    private void ShowRewards()
    {
        disablePanel.SetActive(false);
    }

    private void ShowTimer(TimeSpan timeLeft)
    {
        disablePanel.SetActive(true);
        // Only the hours, minutes and seconds are shown; the wait that Claim sets is capped at 600
        // minutes (10 hours), so it has no days part.
        timerLabel.text = "Next Reward In:\n" + string.Format("{0:D2}:{1:D2}:{2:D2}", timeLeft.Hours, timeLeft.Minutes, timeLeft.Seconds);
    }

    /// <summary>
    /// Goes ahead only when the reward is due (within 0.01 s) and no reveal routine is running, so
    /// taps during the animation do nothing.
    /// </summary>
    public void Claim(int chestId)
    {
        TimeSpan timeLeft = ActorManager.Player.PlayerStats.NextDailyReward.Subtract(TimeManager.currentTime);
        if (timeLeft.TotalSeconds <= 0.01f && _rewardRoutine == null)
        {
            if(_treasureChests != null && _treasureChests.Length > 0)
            {
                for (int i = 0; i < _treasureChests.Length; i++)
                {
                    if(_treasureChests[i] != null)
                    {
                        InvAffixItem itemReward;
                        uint royalCoinReward;
                        uint goldReward;
                        // Every chest rolls its own reward: the picked chest's roll is granted,
                        // and each other chest shows what it would have given.
                        GetReward(out itemReward, out goldReward, out royalCoinReward);

                        if (_treasureChests[i].id == chestId)
                        {
                            _treasureChests[i].Hide(true);
                            _itemReward = itemReward;
                            _royalCoinReward = royalCoinReward;
                            _goldReward = goldReward;

                            // GetReward leaves only the chosen reward type set, so at most one of
                            // these three grants happens.
                            if (itemReward != null)
                            {
                                ActorManager.Player.storage.AddItem(_itemReward, false);
                            }

                            if (royalCoinReward > 0)
                            {
                                ActorManager.Player.storage.AddRoyalCoins(_royalCoinReward);
                            }

                            if(goldReward > 0)
                            {
                                ActorManager.Player.storage.AddGold(_goldReward);
                            }
                        }
                        else
                        {
                            if(itemReward != null)
                            {
                                // Gem icons are drawn 1.5 times larger; royal coins and gold use a
                                // transparent quality circle and an amount label instead.
                                float scale = (itemReward is InvGem) ? 1.5f : 1.0f;
                                _treasureChests[i].SetSprite(itemReward.iconName, scale);
                                _treasureChests[i].SetQualityCircleColor(itemReward.color);
                            }
                            else if(royalCoinReward > 0)
                            {
                                _treasureChests[i].SetQualityCircleColor(new Color(1f, 1f, 1f, 0f));
                                _treasureChests[i].SetSprite("GUI_royalCoin", 2.0f);
                                _treasureChests[i].EnableLabel("+" + royalCoinReward.ToString("N0"));
                            }
                            else if(goldReward > 0)
                            {
                                _treasureChests[i].SetQualityCircleColor(new Color(1f, 1f, 1f, 0f));
                                _treasureChests[i].SetSprite(GetGoldSpriteName(GetRewardTier()), 1.0f);
                                _treasureChests[i].EnableLabel("+" + goldReward.ToString("N0"));
                            }
                        }
                    }
                }
            }

            ActorManager.Player.PlayerStats.TotalDailyRewardsClaimed++;
			// The wait grows by 5 minutes per total claim, capped at 600: on the 10th claim it is
			// 50 minutes, and from the 120th claim on it stays at 10 hours.
			ActorManager.Player.PlayerStats.NextDailyReward = TimeManager.currentTime.Add(new TimeSpan(0, Mathf.Min(ActorManager.Player.PlayerStats.TotalDailyRewardsClaimed * 5, 600), 0));

            // Starts the countdown toward the new reward time if none is running yet.
            CreateTickRoutine();
            _rewardRoutine = ManagedCoroutine.Create(RewardRoutine());
            _rewardRoutine.onFinished += OnRewardRoutineFinished;

            RevealReward();
        }
    }

    /// <summary>
    /// Returns each chest to its closed state for the tier. Common and Magic share the magic chest
    /// sprite through the default case, the quality circle is made fully transparent, and the
    /// amount label is hidden.
    /// </summary>
    private void ResetChestSprites(LootManager.ItemQuality tier)
    {
        if (_treasureChests == null || _treasureChests.Length < 1)
        {
            return;
        }

        string chestSpriteName;

        switch (tier)
        {
            case LootManager.ItemQuality.Rare:
                chestSpriteName = "revealChest_rare";
                break;

            case LootManager.ItemQuality.Epic:
                chestSpriteName = "revealChest_epic";
                break;

            case LootManager.ItemQuality.Legendary:
                chestSpriteName = "revealChest_legendary";
                break;

            default:
                chestSpriteName = "revealChest_magic";
                break;
        }

        for (int i = 0; i < _treasureChests.Length; i++)
        {
            if (_treasureChests[i] != null)
            {
                _treasureChests[i].Show();
                _treasureChests[i].SetSprite(chestSpriteName);
                _treasureChests[i].SetQualityCircleColor(new Color(1f, 1f, 1f, 0f));
                _treasureChests[i].DisableLabel();
            }
        }
    }

    /// <summary>
    /// Prevents two countdowns from running at once; relies on OnTickRoutineFinished setting
    /// _tickRoutine back to null.
    /// </summary>
    private void CreateTickRoutine()
    {
        if (_tickRoutine == null)
        {
            _tickRoutine = ManagedCoroutine.Create(TickRoutine());
            _tickRoutine.onFinished += OnTickRoutineFinished;
        }
    }

    /// <summary>
    /// updateTime starts at 1, so the label is written on the first frame and then about once per
    /// real second, measured with realtimeSinceStartup. The loop ends right after writing a label
    /// whose remaining time is within a millisecond of zero.
    /// </summary>
    private IEnumerator TickRoutine()
    {
        float previousTickTime = Time.realtimeSinceStartup;
        float updateTime = 1f;

        while (true)
        {
            updateTime += (Time.realtimeSinceStartup - previousTickTime);
            previousTickTime = Time.realtimeSinceStartup;

            if (updateTime >= 1f)
            {
                TimeSpan ts = ActorManager.Player.PlayerStats.NextDailyReward.Subtract(TimeManager.currentTime);

                timerLabel.text = "Next Reward In:\n" + string.Format("{0:D2}:{1:D2}:{2:D2}", ts.Hours, ts.Minutes, ts.Seconds);

                updateTime = 0f;

                if (ts.TotalSeconds <= 0.001f)
                {
                    break;
                }
            }

            yield return null;
        }
    }

    /// <summary>
    /// A countdown that ran out by itself opens the chests and refreshes them and the labels for a
    /// tier that may have changed; a killed countdown only clears the field.
    /// </summary>
    private void OnTickRoutineFinished(bool killed)
    {
        _tickRoutine = null;
        if (!killed)
        {
            ShowRewards();
            ResetChestSprites(GetRewardTier());
            InitializeLabels();
        }
    }

    /// <summary>
    /// Passes weights 0.25, 0.05 and 0.7, which sum to 1, to ChooseState. Index 0 gives gold, 1
    /// gives royal coins and any other index an item; the outputs not chosen are set to 0 or null.
    /// </summary>
    private void GetReward(out InvAffixItem item, out uint gold, out uint royalCoins)
    {
        LootManager.ItemQuality tier = GetRewardTier();

        float goldChance = GetGoldChance(tier);
        float royalChance = GetRoyalCoinChance(tier);
        float itemChance = GetItemChance(tier);

        int rewardIndex = AI.FuzzyLogic.ChooseState(3, new float[] { goldChance, royalChance, itemChance }, true);

        // gold
        if (rewardIndex == 0)
        {
            gold = GetGoldAmount(tier);
            royalCoins = 0;
            item = null;
        }
        // royal coins
        else if (rewardIndex == 1)
        {
            gold = 0;
            royalCoins = GetRoyalCoinAmount(tier);
            item = null;
        }
        // item
        else
        {
            gold = 0;
            royalCoins = 0;
            item = GetItem(tier);
        }
    }

    /// <summary>
    /// The highest threshold reached wins: with 30 claims, 30 ≥ 24 but &lt; 59, so the tier is
    /// Rare, while exactly 4 claims already counts as Magic.
    /// </summary>
    private LootManager.ItemQuality GetRewardTier()
    {
        int totalRewards = ActorManager.Player.PlayerStats.TotalDailyRewardsClaimed;

        if (totalRewards >= LEGENDARY_TIER_REQUIREMENT)
        {
            return LootManager.ItemQuality.Legendary;
        }
        else if (totalRewards >= EPIC_TIER_REQUIREMENT)
        {
            return LootManager.ItemQuality.Epic;
        }
        else if (totalRewards >= RARE_TIER_REQUIREMENT)
        {
            return LootManager.ItemQuality.Rare;
        }
        else if (totalRewards >= MAGIC_TIER_REQUIREMENT)
        {
            return LootManager.ItemQuality.Magic;
        }
        else
        {
            return LootManager.ItemQuality.Common;
        }
    }

	/// <summary>
	/// Returns the claims left before the next threshold: with 30 claims (Rare) that is 59 − 30 =
	/// 29. Legendary returns -1.
	/// </summary>
	private int GetCheckinsToNextTier() {
		LootManager.ItemQuality tier = GetRewardTier();

		int totalRewards = ActorManager.Player.PlayerStats.TotalDailyRewardsClaimed;
		switch(tier) {
			case LootManager.ItemQuality.Common:
				return MAGIC_TIER_REQUIREMENT - totalRewards;

			case LootManager.ItemQuality.Magic:
				return RARE_TIER_REQUIREMENT - totalRewards;

			case LootManager.ItemQuality.Rare:
				return EPIC_TIER_REQUIREMENT - totalRewards;

			case LootManager.ItemQuality.Epic:
				return LEGENDARY_TIER_REQUIREMENT - totalRewards;

			case LootManager.ItemQuality.Legendary:
			default:
				return -1;
		}
	}

    /// <summary>
    /// The same for every tier, as are GetRoyalCoinChance and GetItemChance.
    /// </summary>
    private static float GetGoldChance(LootManager.ItemQuality tier)
    {
        return 0.25f;
    }

    /// <summary>
    /// The gold range grows with tier, e.g. Rare draws from RandomRange(1000, 5000); any tier
    /// outside the five listed, such as None, gives 1.
    /// </summary>
    private static uint GetGoldAmount(LootManager.ItemQuality tier)
    {
        switch (tier)
        {
            case LootManager.ItemQuality.Common:
                return (uint)NGUITools.RandomRange(100, 500);

            case LootManager.ItemQuality.Magic:
                return (uint)NGUITools.RandomRange(500, 1000);

            case LootManager.ItemQuality.Rare:
                return (uint)NGUITools.RandomRange(1000, 5000);

            case LootManager.ItemQuality.Epic:
                return (uint)NGUITools.RandomRange(5000, 10000);

            case LootManager.ItemQuality.Legendary:
                return (uint)NGUITools.RandomRange(10000, 50000);

            default:
                return 1;
        }
    }

    /// <summary>
    /// Picks a larger gold icon for each higher tier; any other tier falls back to the pile.
    /// </summary>
    private static string GetGoldSpriteName(LootManager.ItemQuality tier)
    {
        switch (tier)
        {
            case LootManager.ItemQuality.Common:
                return "GUI_goldPile";

            case LootManager.ItemQuality.Magic:
                return "GUI_goldBag";

            case LootManager.ItemQuality.Rare:
                return "GUI_goldSack";

            case LootManager.ItemQuality.Epic:
                return "GUI_goldBox";

            case LootManager.ItemQuality.Legendary:
                return "GUI_goldChest";

            default:
                return "GUI_goldPile";
        }
    }

    private static float GetRoyalCoinChance(LootManager.ItemQuality tier)
    {
        return 0.05f;
    }

    /// <summary>
    /// Royal coin amounts stay small: a fixed 1 at Common and 5 at Legendary, with random ranges in
    /// between.
    /// </summary>
    private static uint GetRoyalCoinAmount(LootManager.ItemQuality tier)
    {
        switch (tier)
        {
            case LootManager.ItemQuality.Common:
                return 1;

            case LootManager.ItemQuality.Magic:
                return (uint)NGUITools.RandomRange(1, 2);

            case LootManager.ItemQuality.Rare:
                return (uint)NGUITools.RandomRange(2, 5);

            case LootManager.ItemQuality.Epic:
                return (uint)NGUITools.RandomRange(2, 5);

            case LootManager.ItemQuality.Legendary:
                return 5;

            default:
                return 1;
        }
    }

    /// <summary>
    /// Draws an item type and a quality from weight arrays, then rolls an item at the player's
    /// current level.
    /// </summary>
    private static InvAffixItem GetItem(LootManager.ItemQuality tier)
    {
        // The weights follow the index order that is cast to ItemType; the third entry is 0.
        float[] typeChances = new float[] { GetArmorChance(), GetGemChance(), 0f, GetWeaponChance() };
        LootManager.ItemType type = (LootManager.ItemType)AI.FuzzyLogic.ChooseState(4, typeChances, true);
        // Each tier weight function returns 1 only for its own tier, so the array has a single
        // nonzero entry, at the player's tier position.
        float[] tierChances = new float[] { GetCommonItemChance(tier), GetMagicItemChance(tier), GetRareItemChance(tier), GetEpicItemChance(tier), GetLegendaryItemChance(tier) };
        LootManager.ItemQuality rollTier = (LootManager.ItemQuality)(AI.FuzzyLogic.ChooseState(5, tierChances, true) - 1); // ItemQuality counts from Common = -1, so subtract 1

        // Maps a None result back to Common so the roll always has a real quality.
        if (rollTier == LootManager.ItemQuality.None)
        {
            rollTier = LootManager.ItemQuality.Common;
        }

        switch (type)
        {
            case LootManager.ItemType.Armor:
                // The armor slot is a random value from RandomRange(3, 9), cast to ItemSlot.
                return LootManager.RollNewArmorItem(ActorManager.Player.PlayerStats.CurrentLevel, rollTier, (LootManager.ItemSlot)NGUITools.RandomRange(3, 9));

            case LootManager.ItemType.Gem:
                return LootManager.RollNewGem(ActorManager.Player.PlayerStats.CurrentLevel, rollTier, LootManager.SocketType.None);

            case LootManager.ItemType.HeldItem:
                return LootManager.RollNewHeldItem(ActorManager.Player.PlayerStats.CurrentLevel, rollTier);

            // Any type not listed above falls back to a gem roll.
            default:
                return LootManager.RollNewGem(ActorManager.Player.PlayerStats.CurrentLevel, rollTier, LootManager.SocketType.None);
        }
    }

    private static float GetItemChance(LootManager.ItemQuality tier)
    {
        return 0.7f;
    }

    /// <summary>
    /// Like the four functions below, returns 1 for its own tier and 0 for every other tier.
    /// </summary>
    private static float GetCommonItemChance(LootManager.ItemQuality tier)
    {
        if (tier == LootManager.ItemQuality.Common)
        {
            return 1f;
        }

        return 0f;
    }

    private static float GetMagicItemChance(LootManager.ItemQuality tier)
    {
        if (tier == LootManager.ItemQuality.Magic)
        {
            return 1f;
        }
        return 0f;
    }

    private static float GetRareItemChance(LootManager.ItemQuality tier)
    {
        if (tier == LootManager.ItemQuality.Rare)
        {
            return 1f;
        }
        return 0f;
    }

    private static float GetEpicItemChance(LootManager.ItemQuality tier)
    {
        if (tier == LootManager.ItemQuality.Epic)
        {
            return 1f;
        }
        return 0f;
    }

    private static float GetLegendaryItemChance(LootManager.ItemQuality tier)
    {
        if (tier == LootManager.ItemQuality.Legendary)
        {
            return 1f;
        }

        return 0f;
    }

    /// <summary>
    /// Armor, weapon and gem weights are all 1, so their three entries are weighted the same.
    /// </summary>
    private static float GetArmorChance()
    {
        return 1f;
    }

    private static float GetWeaponChance()
    {
        return 1f;
    }

    private static float GetGemChance()
    {
        return 1f;
    }

    /// <summary>
    /// A tap during the reveal kills the routine; a tap after it has finished hides the panel and
    /// refreshes the labels.
    /// </summary>
    private void RewardInput(bool pressed)
    {
        if(pressed)
        {
            if (_rewardRoutine != null)
            {
                _rewardRoutine.Kill();
            }
            else
            {
                rewardPanel.SetActive(false);
                InitializeLabels();
            }
        }
    }

    /// <summary>
    /// A killed RewardRoutine never reaches its own cleanup, so the particle is stopped here.
    /// </summary>
    private void OnRewardRoutineFinished(bool killed)
    {
        _rewardRoutine = null;
        if(killed && _rewardParticle != null)
        {
            _rewardParticle.Stop();
            _rewardParticle = null;
        }
    }

    /// <summary>
    /// Checks the item first, then royal coins, then gold, matching the single type GetReward
    /// chose; each branch shows only the widget or label for that type.
    /// </summary>
    private void RevealReward()
    {
        rewardPanel.SetActive(true);

        if(_itemReward != null)
        {
			
            rewardIcon.spriteName = _itemReward.iconName;
            rewardIcon.MakePixelPerfect();

            if(_itemReward is InvGem)
            {
                gemInfo.gameObject.SetActive(true);
                gemInfo.Initialize((InvGem)_itemReward);
                equipmentInfo.gameObject.SetActive(false);
                currencyLabel.gameObject.SetActive(false);
            }
            else if(_itemReward is InvEquipmentItem)
            {
                equipmentInfo.gameObject.SetActive(true);
                equipmentInfo.UpdateDisplay((InvEquipmentItem)_itemReward);
                gemInfo.gameObject.SetActive(false);
                currencyLabel.gameObject.SetActive(false);
            }
        }
        else if(_royalCoinReward > 0)
        {
            rewardIcon.spriteName = "GUI_royalCoin";
            rewardIcon.MakePixelPerfect();
            currencyLabel.gameObject.SetActive(true);
            currencyLabel.text = "+" + _royalCoinReward.ToString("N0") + " Royal Coin!";
            equipmentInfo.gameObject.SetActive(false);
            gemInfo.gameObject.SetActive(false);
        }
        else if(_goldReward > 0)
        {
            rewardIcon.spriteName = GetGoldSpriteName(GetRewardTier());
            rewardIcon.MakePixelPerfect();
            currencyLabel.gameObject.SetActive(true);
            currencyLabel.text = "+" + _goldReward.ToString("N0") + " Gold!";
            equipmentInfo.gameObject.SetActive(false);
            gemInfo.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Plays the reveal particle and sound, then simulates the particle by hand for 1 s of real
    /// time using realtimeSinceStartup deltas before stopping it. The loop also ends early if
    /// _rewardParticle is cleared.
    /// </summary>
    private IEnumerator RewardRoutine()
    {
        float deltaTime = 0f;
        float delay = 1f;
        float previousTickTime = Time.realtimeSinceStartup;

        _rewardParticle = ParticleManager.GetInstance().SpawnParticle("Particles/identifyParticle", transform.position, Quaternion.identity, transform, null, true).GetComponent<ReuseableParticle>();
        _rewardParticle.Play(transform, new Vector3(0, 0, -50f));

        // reveal sound
        AudioManager.GetInstance().PlaySound(ActorManager.Player.transform, (AudioClip)ResourceManager.GetResource("Sounds/DimensionalRift/Boss/dimensional_rift_boss_sfx_teleport"), 1f, 1f, 0f);

        while(delay > 0f)
        {
            deltaTime = Time.realtimeSinceStartup - previousTickTime;
            previousTickTime = Time.realtimeSinceStartup;

            delay -= deltaTime;

            if(_rewardParticle != null)
            {
                _rewardParticle.Simulate(deltaTime, false, false);
            }
            else
            {
                break;
            }

            yield return null;
        }

        if(_rewardParticle != null)
        {
            _rewardParticle.Stop();
            _rewardParticle = null;
        }
    }
    #endregion
}
