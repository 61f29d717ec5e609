/*
 * Holds one UI control's links to its neighbouring controls plus its drag and scale settings, and
 * picks the neighbour to move to from a direction vector.
 */
using UnityEngine;

public class UINavigableControl : MonoBehaviour
{
    public UINavigableControl OnLeftControl;

    public UINavigableControl OnRightControl;

    public UINavigableControl OnUpControl;

    public UINavigableControl OnDownControl;

    public GameObject scaleReference;

    [HideInInspector]
    public bool DragHorz = true;

    [HideInInspector]
    public UIDraggablePanel DraggableRef;

    [HideInInspector]
    public float normalizedDragPos;

    public AbilityIcon Owner;

    private void Awake()
    {
        if (scaleReference == null)
        {
            scaleReference = gameObject;
        }
    }

    /// <summary>
    /// A null scaleRef keeps the current scaleReference, while the other three values are always
    /// overwritten; a reference still null afterwards falls back to this object.
    /// </summary>
    public void Initialize(GameObject scaleRef, UIDraggablePanel draggable, bool draghorz, float normalDragPos)
    {
        if (scaleRef != null)
        {
            scaleReference = scaleRef;
        }
        DraggableRef = draggable;
        DragHorz = draghorz;
        normalizedDragPos = normalDragPos;

        if (scaleReference == null)
        {
            scaleReference = gameObject;
        }
    }

    /// <summary>
    /// Positive x picks OnLeftControl and negative x picks OnRightControl; z picks OnUpControl
    /// (negative) or OnDownControl (positive) only when |x| is at most 0.1, so (0.05, 0, -1) gives
    /// OnUpControl.
    /// </summary>
    public UINavigableControl GetControlInDirection(Vector3 dir)
    {
        UINavigableControl retVal = null;
        if (dir.x > 0.1f && OnLeftControl != null)
        {
            retVal = OnLeftControl;
        }
        if (dir.x < -0.1f && OnRightControl != null)
        {
            retVal = OnRightControl;
        }
        if (dir.z < -0.1f && Mathf.Abs(dir.x) <= 0.1f && OnUpControl != null)
        {
            retVal = OnUpControl;
        }
        if (dir.z > 0.1f && Mathf.Abs(dir.x) <= 0.1f && OnDownControl != null)
        {
            retVal = OnDownControl;
        }
        // With no matching linked neighbour, including for a zero vector, the control returns
        // itself.
        if (retVal == null)
        {
            retVal = this;
        }
        return retVal;
    }
}
