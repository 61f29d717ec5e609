/*
 * Points the tutorial's two hooks at the ability menu's passive slots and ability points and
 * refreshes the hooks. It then lines the stats object up horizontally with the first ability table
 * entry.
 */
using UnityEngine;

public class TutorialOverlay_AbilityMenu : TutorialOverlay_Base {
    public GameObject abilityStatsObject;
    public UIHook assignedAbilsHook;
    public UIHook abilityPointsHook;

    public TutorialOverlay_AbilityMenu() {
    }

    public override void Initialize() {
        assignedAbilsHook.hookTo = InterfaceManager.GetInstance().abilityMenu.passiveAbilitySlotsParent.transform;
        abilityPointsHook.hookTo = InterfaceManager.GetInstance().abilityMenu.abilityPointsParent.transform;

        SoldaTia.UpdateUIHooks(this.gameObject);

        Vector3 abilityStatsPos = abilityStatsObject.transform.position;
        // With an empty table the object keeps its x; y and z are never changed.
        if(InterfaceManager.GetInstance().abilityMenu.abilityTable.children.Count > 0) {
            abilityStatsPos.x = InterfaceManager.GetInstance().abilityMenu.abilityTable.children[0].transform.position.x;
        }
        abilityStatsObject.transform.position = abilityStatsPos;
    }
}
