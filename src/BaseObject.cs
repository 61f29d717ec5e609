/*
 * Gives objects an Activate hook that does nothing unless overridden.
 */
using UnityEngine;

public class BaseObject : MonoBehaviour
{
    public virtual void Activate()
    {
    }
}
