/*
 * Builds the movement instructions from whichever of touch, controller and keyboard the platform
 * supports, one entry each in that order.
 */
using UnityEngine;

public class TutorialOverlay_Movement : TutorialOverlay_Base {
    public UILabel instructionLabel;

    public TutorialOverlay_Movement() {
    }

    public override void Initialize() {
        // Clearing the text first means each check either starts it or appends on a new line. With
        // no supported input the label stays null.
        instructionLabel.text = null;
        if(SoldaTia.PlatformSupportsTouch()) {
            instructionLabel.text = "Touch Device - Hold and Drag to Move Jane";
        }
        if(SoldaTia.PlatformSupportsController()) {
            if(string.IsNullOrEmpty(instructionLabel.text)) {
                instructionLabel.text = "Controller - Left Analog to Move Jane";
            }
            else {
                instructionLabel.text += "\nController - Left Analog to Move Jane";
            }
        }
        if(SoldaTia.PlatformSupportsKeyboard()) {
            if(string.IsNullOrEmpty(instructionLabel.text)) {
                instructionLabel.text = "Mouse - Right Click to Move Jane\nKeyboard - Arrow Keys to Move Jane";
            }
            else {
                instructionLabel.text += "\nMouse - Right Click to Move Jane\nKeyboard - Arrow Keys to Move Jane";
            }
        }
    }
}
