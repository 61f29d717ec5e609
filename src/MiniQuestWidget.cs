/*
 * Shows one mini-quest as a navigable card: its name, description, gold reward and progress, with
 * a claim prompt once the quest is complete but its reward has not been claimed yet. Claiming goes
 * through the quest and then rebuilds the card from the quest's new state, and clicks on the card
 * are passed on to its Border control.
 */
using UnityEngine;

public class MiniQuestWidget : UINavigableControl
{
	public UIPanel mainPanel;
	public UIHook mainHook;
	public UILabel titleLabel;
	public UILabel descriptionLabel;
	public UILabel goldLabel;
	public UILabel completedLabel;
	public UILabel progressLabel;
	public UILabel instructionLabel;
	public UISlider progressSlider;
	public GameObject goldIcon;
	public UINavigableControl Border;
	
	private MiniQuest _attachedMiniQuest;

	/// <summary>
	/// The card shows one of three states. A complete but unclaimed quest hides the slider and
	/// shows a claim prompt. An incomplete quest shows the slider. A claimed quest shows the
	/// completed label. Progress reads as current/target, for example 3/10, while the slider uses
	/// the quest's normalized progress.
	/// </summary>
	public void Initialize(MiniQuest quest)
	{
		_attachedMiniQuest = quest;
		
		titleLabel.text = quest.Name;
		descriptionLabel.text = quest.Description;
		goldLabel.text = quest.RewardAmount.ToString("N0");
		progressLabel.text = quest.CurrentProgress + "/" + quest.TargetGoal;
		progressSlider.sliderValue = quest.NormalizedProgress;
		
		if(quest.IsComplete && quest.WasClaimed == false)
		{
			SoldaTia.SetActiveRecursively(progressSlider.gameObject, false);

			completedLabel.enabled = false;

			instructionLabel.text = SoldaTia.PlatformSupportsKeyboard() ? Localization.instance.Get("claimLabelClick") : Localization.instance.Get("claimLabelTap");
			instructionLabel.color = ColorBank.LightBlue;
			instructionLabel.enabled = true;
		}
		else
		{
			instructionLabel.enabled = false;
			
			if(!quest.IsComplete)
			{
				SoldaTia.SetActiveRecursively(progressSlider.gameObject, true);
				
				completedLabel.enabled = false;
			}
			else
			{
				SoldaTia.SetActiveRecursively(progressSlider.gameObject, false);
				
				completedLabel.enabled = true;
			}
		}
	}
	
	/// <summary>
	/// Passing true forces the claim prompt whatever the quest's state; passing false goes back to
	/// the same three-state display that Initialize picks.
	/// </summary>
	public void ShowClaimButton(bool tf)
	{
		if(tf == true)
		{
			SoldaTia.SetActiveRecursively(progressSlider.gameObject, false);
			
			completedLabel.enabled = false;
			
			instructionLabel.text = SoldaTia.PlatformSupportsKeyboard() ? "Click To Claim" : "Tap To Claim";
			instructionLabel.color = ColorBank.LightBlue;
			instructionLabel.enabled = true;
		}
		else
		{
			if(_attachedMiniQuest.IsComplete && _attachedMiniQuest.WasClaimed == false)
			{
				SoldaTia.SetActiveRecursively(progressSlider.gameObject, false);

				completedLabel.enabled = false;
				
				instructionLabel.text = SoldaTia.PlatformSupportsKeyboard() ? "Click To Claim" : "Tap To Claim";
				instructionLabel.color = ColorBank.LightBlue;
				instructionLabel.enabled = true;
			}
			else
			{
				instructionLabel.enabled = false;
				
				if(!_attachedMiniQuest.IsComplete)
				{
					SoldaTia.SetActiveRecursively(progressSlider.gameObject, true);
					
					completedLabel.enabled = false;
				}
				else
				{
					SoldaTia.SetActiveRecursively(progressSlider.gameObject, false);
					
					completedLabel.enabled = true;
				}
			}
		}
	}
	
	private void Claim()
	{
		// Claiming only happens once per quest; afterwards WasClaimed makes later clicks do
		// nothing, and re-running Initialize switches the card to the completed view.
		if(_attachedMiniQuest.IsComplete && _attachedMiniQuest.WasClaimed == false)
		{
			_attachedMiniQuest.ClaimReward();
			
			Initialize(_attachedMiniQuest);
		}
	}
	
	// this is used to route the on click event down through to the default widget
	public void OnClick()
	{
		Border.SendMessage("OnClick");
	}
}
