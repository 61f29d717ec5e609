/*
 * Initialize shows or hides activeParent according to the global foliage setting. If no parent is
 * assigned, it removes only this component.
 */
using UnityEngine;

public class FoliageParent : MonoBehaviour
{
	public GameObject activeParent;
    public void Initialize()
    {
        if (activeParent)
        {
            activeParent.SetActive(Constants.ENABLE_FOLIAGE);
        }
        else
        {
            Destroy(this);
        }
    }
}
