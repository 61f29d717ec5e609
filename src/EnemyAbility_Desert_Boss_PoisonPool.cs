/*
 * Declares an empty component for the desert boss poison pool.
 */
using UnityEngine;
public class EnemyAbility_Desert_Boss_PoisonPool : MonoBehaviour
{
}
