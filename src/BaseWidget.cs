/*
 * Abstract base holding shared panel, hook and label references; subclasses name their default
 * navigable control.
 */
using UnityEngine;

public abstract class BaseWidget : MonoBehaviour
{
    public UIPanel mainPanel;
    public UIHook mainHook;
    public UILabel titleLabel;
    public UILabel descriptionLabel;

    public abstract UINavigableControl GetDefaultControl();
}
