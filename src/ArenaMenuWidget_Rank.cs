/*
 * Empty component with no fields or behaviour.
 */
using UnityEngine;

public class ArenaMenuWidget_Rank : MonoBehaviour
{
}
