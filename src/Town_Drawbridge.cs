/*
 * On Start, sets the drawbridge's Open animation to its open or closed end depending on the
 * current quest objective, then plays it.
 */
using UnityEngine;

using Renronex;

public class Town_Drawbridge : MonoBehaviour
{
	#region Vars and Properties =======================================================================================
	#endregion
	#region Init & Update =============================================================================================
	public Town_Drawbridge()
	{
	}

    #region Unity Functions
    void Start()
    {
        // The enum values are compared as ints. Only objectives strictly between the two
        // drawbridge steps start the clip at its end playing forward, which leaves the bridge
        // open. Every other objective starts at time 0 playing in reverse, which leaves it closed.
        if ((int)QuestManager.currentQuestObjective > (int)QuestManager.QuestObjective.APPROACH_DRAWBRIDGE_01 && (int)QuestManager.currentQuestObjective < (int)QuestManager.QuestObjective.APPROACH_DRAWBRIDGE_02)
        {
            animation["Open"].normalizedTime = 1;
            animation["Open"].speed = 1;
        }
        else
        {
            animation["Open"].normalizedTime = 0;
            animation["Open"].speed = -1;
        }
        animation.Play();
    }
    #endregion
	#endregion
	#region Helper Functions ==========================================================================================
	#endregion
	#region Serialization Helpers =====================================================================================
	#endregion
}
