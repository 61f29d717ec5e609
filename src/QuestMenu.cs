/*
 * Menu whose Open runs the base opening and then Initialize, and whose Close empties the quest
 * text.
 */
using UnityEngine;

[AddComponentMenu("Pylon/UI/Menus/Quests/QuestMenu")]
public class QuestMenu : BaseMenu 
{
	public UILabel questTextLabel;
	
	public override void Open()
	{
		base.Open();
		
		Initialize();
	}
	
	public override void Close()
	{
		base.Close();
		
		questTextLabel.text = string.Empty;
	}
}
