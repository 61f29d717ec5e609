/*
 * Holds one UILabel field, detailsLabel, that is set in the inspector.
 */
using UnityEngine;

public class Arena_WaveCompleteMessage : MonoBehaviour {
	public UILabel detailsLabel;
}
