using UnityEngine;

/// <summary>
/// On click, pauses or resets the linked target dummy's parse, chosen by actionToTake.
/// </summary>
public class TargetDummyStopParse : MonoBehaviour {

	public enum DummyAction {
		PAUSE,
		RESET
	}
	public TargetDummy dummy;
	public DummyAction actionToTake;
	
	void OnClick() {
		// Does nothing when no dummy is assigned.
		if(dummy) {
			if(actionToTake == DummyAction.PAUSE)
				dummy.PauseParse();
			else
				dummy.ResetParse();
		}
	}
}
