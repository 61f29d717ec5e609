/// <summary>
/// Shows an equipment item's icon and its colored name, marking it "(Equipped)" and appending its
/// description in green. It keeps the item and a selection callback, and Reforge passes this
/// widget's transform to that callback when one exists. GetDefaultControl lazily finds the first
/// child navigable control and caches it.
/// </summary>
public class VendorWidget_Blacksmith : BaseWidget
{
	public UISprite iconSprite;

	public UINavigableControl button;

	private InvEquipmentItem _attachedItem;

	private DelegateBank.Void_Transform _onSelected;

	public void Initialize(InvEquipmentItem item, DelegateBank.Void_Transform onSelected)
	{
		_attachedItem = item;
		_onSelected = onSelected;
		iconSprite.spriteName = item.iconName;
		iconSprite.MakePixelPerfect();
		descriptionLabel.text = "[" + NGUITools.EncodeColor(item.color) + "]" + item.name + "[-]";
		if (item.equipped)
		{
			descriptionLabel.text += " (Equipped)";
		}
		descriptionLabel.text += "\n[00FF00]" + item.Description + "[-]";
	}

	private void Reforge()
	{
		if (_onSelected != null)
		{
			_onSelected(base.transform);
		}
	}

	public InvEquipmentItem GetAttachedItem()
	{
		return _attachedItem;
	}

	public override UINavigableControl GetDefaultControl()
	{
		if (button == null)
		{
			button = GetComponentInChildren<UINavigableControl>();
		}
		return button;
	}
}
