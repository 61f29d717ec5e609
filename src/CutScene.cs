/*
 * A scripted sequence that runs its list of segments one after another. Play localizes dialogue
 * segments and sets up the cut-scene HUD, the borders and enemy hiding. Tick, called from outside,
 * then begins, ticks and ends each segment in turn until none remain. Stop undoes what Play set
 * up, using the same flags. Kill either destroys a one-shot scene together with its segments, or
 * rewinds a repeatable one.
 */
using UnityEngine;
using System.Collections.Generic;

[ExecuteInEditMode]
[System.Serializable]
public class CutScene : MonoBehaviour {
	
	public string id;
	public bool useBottomBorder;
	public bool useTopBorder;
	public bool hideActiveEnemies;
	public bool isRepeatable;
	
	[HideInInspector]
	public bool isFinished;
	
	private CutSceneSegment _currentSegment;
	private int _currentSegmentIndex;	
	
	public List<CutSceneSegment> segments = new List<CutSceneSegment>();
	
	public void Play() {
		
		for (int i = 0; i < segments.Count; i++) {
			if (segments[i] is CutSceneSegment_ShowDialogue) {
				((CutSceneSegment_ShowDialogue)segments[i]).Localize();
			}
		}
		
		InterfaceManager.GetInstance().cutSceneHUD.Show();
		if (useBottomBorder || useTopBorder) {
			InterfaceManager.GetInstance().cutSceneHUD.SlideInBorders(useBottomBorder, useTopBorder, 0.2f);
		}
		
		if (hideActiveEnemies) {
			ActorManager.GetInstance().HideAllActiveEnemies();
		}
	}
	
	public void Stop() {
		InterfaceManager.GetInstance().cutSceneHUD.Hide();
		if (useBottomBorder || useTopBorder) {
			InterfaceManager.GetInstance().cutSceneHUD.SlideOutBorders(0.2f);
		}
		
		InterfaceManager.GetInstance().cutSceneHUD.DisableInputBlocker();
		InterfaceManager.GetInstance().cutSceneHUD.HideDialogue();
		
		if (hideActiveEnemies) {
			ActorManager.GetInstance().ShowAllActiveEnemies();
		}
		
		InterfaceManager.GetInstance().HUD.ResetAbilityInput();
	}	
	
	public void Tick(float deltaTime) {
		if (isFinished) {
			return;
		}
		
		if (_currentSegment != null) {
			if (_currentSegment.isFinished) {
				_currentSegment.OnEnd();
				_currentSegment = null;
				_currentSegmentIndex++;
				// Recursing with zero time starts the next segment in the same call. Example with
				// two segments: A reports finished and gets OnEnd, the index becomes 1, and the
				// recursion calls B.OnBegin and then B.Tick(0).
				Tick(0);
			}
			else {
				_currentSegment.Tick(deltaTime);
			}
		}
		else if (segments.Count > _currentSegmentIndex) {
			_currentSegment = segments[_currentSegmentIndex];
			_currentSegment.OnBegin();
			Tick(0);
		}
		else {
			// With an empty segment list, this branch is reached on the very first Tick.
			InterfaceManager.GetInstance().HUD.ResetAbilityInput();
			isFinished = true;
		}
	}
	
	public void Kill() {
		if (!isRepeatable) {
			if (segments.Count > 0) {
				for (int i = 0; i < segments.Count; i++) {
					Destroy(segments[i]);
				}
				
				segments.Clear();
			}
		
			Destroy(gameObject);
		}
		
		else {
			isFinished = false;
			_currentSegment = null;
			_currentSegmentIndex = 0;
			
			if (segments.Count > 0) {
				for (int i = 0; i < segments.Count; i++) {
					// Clearing each segment's finished flag lets the same segments run again on
					// the next play.
					segments[i].Reset();
				}
			}
		}
		
		InterfaceManager.GetInstance().HUD.ResetAbilityInput();
	}	
}
