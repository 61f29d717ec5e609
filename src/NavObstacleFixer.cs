/*
 * If the object has a NavMeshObstacle, disables it for 0.2 seconds of scaled time, enables it
 * again and then removes this component. Without an obstacle the component removes itself at once.
 */
using UnityEngine;
using System.Collections;

public class NavObstacleFixer : MonoBehaviour
{
    void Start ()
    {
        if (!GetComponent<NavMeshObstacle>())
        {
            Destroy(this);
            return;
        }
        
        StartCoroutine(FixRoutine());
    }

    IEnumerator FixRoutine()
    {
        GetComponent<NavMeshObstacle>().enabled = false;
        yield return new WaitForSeconds(0.2f);
        GetComponent<NavMeshObstacle>().enabled = true;

        Destroy(this);
    }
}
