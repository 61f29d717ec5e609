/*
 * Raises the basic-attack tutorial object to 50 units above the HUD's basic attack parent, scaled
 * by the UI root's y scale.
 */
using UnityEngine;

public class TutorialOverlay_BasicAttack : TutorialOverlay_Base {
    public GameObject basicAttackObject;

    public TutorialOverlay_BasicAttack() {
    }

    public override void Initialize() {
        Vector3 pos = basicAttackObject.transform.position;

        pos.y = InterfaceManager.GetInstance().HUD.basicAttackParent.transform.position.y + 50f * Constants.Instance.uiRoot.transform.localScale.y;
        basicAttackObject.transform.position = pos;
    }
}
