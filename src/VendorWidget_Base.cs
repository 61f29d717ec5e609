/*
 * Base class for vendor widgets. It holds the icon, the price label with its coin icon, and the
 * button used for navigation, and gives subclasses ResetGoldLabel to write a price and place the
 * coin icon left of the text.
 */
using UnityEngine;

public abstract class VendorWidget_Base : BaseWidget
{
  public UISprite iconSprite;

  public UILabel goldLabel;
  public UISprite goldIcon;

  public UINavigableControl button;
  private const float GOLD_ICON_OFFSET = 2f;

  /// <summary>
  /// Uses the same placement rule as the in-app coin label: a left pivot uses only half the icon
  /// width plus GOLD_ICON_OFFSET, a right pivot first subtracts the full scaled label width, and
  /// any other pivot subtracts half of it.
  /// </summary>
  protected void ResetGoldLabel(uint cost)
  {
    goldLabel.text = cost.ToString("N0");

    Vector3 iconPosition = goldLabel.transform.localPosition;
    switch (goldLabel.pivot)
    {
      case UIWidget.Pivot.Left:
      {
        iconPosition.x = goldLabel.transform.localPosition.x - goldIcon.transform.localScale.x / 2f - GOLD_ICON_OFFSET;
        break;
      }
      case UIWidget.Pivot.Right:
      {
        float x = goldLabel.transform.localPosition.x - goldLabel.relativeSize.x * goldLabel.transform.localScale.x;
        iconPosition.x = x - goldIcon.transform.localScale.x / 2f - GOLD_ICON_OFFSET;
        break;
      }
      default:
      {
        iconPosition.x = goldLabel.transform.localPosition.x - goldLabel.relativeSize.x * goldLabel.transform.localScale.x / 2f - goldIcon.transform.localScale.x / 2f - GOLD_ICON_OFFSET;
        break;
      }
    }

    goldIcon.transform.localPosition = iconPosition;
  }

  public override UINavigableControl GetDefaultControl()
  {
    // When no button is assigned, falls back to the first UINavigableControl among the children
    // and caches it in button for later calls.
    if (button == null)
      button = GetComponentInChildren<UINavigableControl>();

    return button;
  }
}
