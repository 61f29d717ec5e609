// Replaces NGUI's UICenterOnChild for this project (NGUI itself is not here): put on the table inside a
// draggable panel, it scrolls the panel so that a chosen child sits in the middle of the view. This
// project's copy adds Recenter(GameObject), used when keyboard or controller selection moves.
using UnityEngine;

public class UICenterOnChild : MonoBehaviour
{
	public void Recenter(GameObject target)
	{
		UIDraggablePanel panel = NGUITools.FindInParents<UIDraggablePanel>(gameObject);
		if (panel != null && target != null) panel.CenterOn(target.transform);
	}
}
