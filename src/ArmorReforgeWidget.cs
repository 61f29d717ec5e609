/*
 * A ReforgeWidget that also keeps a reference to another reforge widget.
 */
using UnityEngine;

public class ArmorReforgeWidget : ReforgeWidget
{
    [HideInInspector]
    public ReforgeWidget reportWidget;
}
