/*
 * Cut-scene segments that drive quests: starting and completing objectives through QuestManager
 * and showing or hiding the guide wisp.
 */
using UnityEngine;

public class CutSceneSegment_BeginQuestObjective : CutSceneSegment {
    public QuestManager.QuestObjective objectiveToBegin;

    public override void OnBegin() {
        base.OnBegin();

        // The objective begins in OnBegin, and the segment finishes there without waiting for its
        // delay.
        QuestManager.BeginObjective(objectiveToBegin);
        isFinished = true;
    }
}

[System.Serializable]
public class CutSceneSegment_CompleteQuestObjective : CutSceneSegment {
    public QuestManager.QuestObjective objectiveToComplete;

    public override void OnBegin() {
        base.OnBegin();

        // Completion likewise happens in OnBegin, ignoring any delay.
        QuestManager.CompleteMainObjective(objectiveToComplete);
        isFinished = true;
    }
}
    
public class CutSceneSegment_SpawnGuideWisp : CutSceneSegment {
    public Transform destination;

    public override void Tick(float deltaTime) {
        if (_currentDelay > 0) {
            _currentDelay -= deltaTime;
        }
        else {
            // Without a destination no wisp is shown, but the segment still finishes.
            if (destination) {
                QuestManager.ShowGuideWisp(destination);
            }

            isFinished = true;
        }
    }
}

public class CutSceneSegment_DestroyGuideWisp : CutSceneSegment {
    public override void Tick(float deltaTime) {
        if (_currentDelay > 0) {
            _currentDelay -= deltaTime;
        }
        else {
            QuestManager.HideGuideWisp();
            isFinished = true;
        }
    }
}
