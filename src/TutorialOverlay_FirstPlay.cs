/*
 * Hooks the movement pivot to the HUD joystick, and both the basic attack and abilities pivots to
 * the abilities parent, then refreshes the hooks.
 */
using UnityEngine;

public class TutorialOverlay_FirstPlay : TutorialOverlay_Base {
    public UIHook movementPivot;
    public UIHook basicAttackPivot;
    public UIHook abilitiesPivot;

    public TutorialOverlay_FirstPlay() {
    }

    public override void Initialize() {
        HeadsUpDisplay HUD = InterfaceManager.GetInstance().HUD;

        movementPivot.hookTo = HUD.Joystick.transform;
        basicAttackPivot.hookTo = HUD.abilitiesParent.transform;
        abilitiesPivot.hookTo = HUD.abilitiesParent.transform;

        // Runs after the targets are set so the refresh uses them.
        SoldaTia.UpdateUIHooks(this.gameObject);
    }
}
