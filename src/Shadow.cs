/*
 * Each frame, casts a ray 10 units straight down against layer 22 only. On a hit, it turns to face
 * the surface normal and keeps itself at least 0.05 above the hit point.
 */
using UnityEngine;

public class Shadow : MonoBehaviour
{
	#region Vars and Properties =======================================================================================
    private Vector3 _down;
    private RaycastHit _hitInfo;
	#endregion
	#region Init & Update =============================================================================================
	public Shadow()
	{
	}

    #region Unity Functions
    void Start()
    {
        _down = new Vector3(0, -1, 0);
    }

    void Update()
    {
        // The mask 1 << 22 selects layer 22 alone. If nothing is hit, the transform is left
        // unchanged.
        if (Physics.Raycast(transform.position, _down, out _hitInfo, 10f, 1 << 22))
        {
            transform.rotation = Quaternion.LookRotation(_hitInfo.normal);
            Vector3 temp = transform.position;
            // This only ever raises the object. For example, at y 1.02 with a hit at 1.0, it moves
            // to 1.05.
            temp.y = Mathf.Max(temp.y, _hitInfo.point.y + 0.05f);
            transform.position = temp;
        }
    }
    #endregion
	#endregion
	#region Helper Functions ==========================================================================================
	#endregion
	#region Serialization Helpers =====================================================================================
	#endregion
}
