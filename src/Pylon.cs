/*
 * Registers a level waypoint on the player whenever any collider enters this object's trigger.
 */
using UnityEngine;

public class Pylon : MonoBehaviour
{
	#region Vars and Properties =======================================================================================
	#endregion
	#region Init & Update =============================================================================================
	public Pylon()
	{
	}

    #region Trigger
    /// <summary>
    /// The parameterless form fires for every entering collider without checking what it is, so
    /// AddLevelWaypoint can be called many times.
    /// </summary>
    void OnTriggerEnter()
    {
        ActorManager.Player.AddLevelWaypoint();
    }
    #endregion
    #endregion
	#region Helper Functions ==========================================================================================
	#endregion
	#region Serialization Helpers =====================================================================================
	#endregion
}
