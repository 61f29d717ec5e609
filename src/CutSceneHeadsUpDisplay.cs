/*
 * Runs the cutscene overlay: it slides black letterbox borders in and out, shows dialogue text
 * with an optional portrait, and blocks the screen with an input collider until the player taps,
 * then calls back. Border and label animations run as ManagedCoroutines. Each handle is killed
 * before a new one is created, so one border animation, one input delay and one continue-label
 * flash are tracked at a time. The visibility flags set by SlideInBorders tell SlideOutBorders
 * which borders to animate back. WaitForInput arms the callback, and the inspector-wired
 * OnAnyInput fires it once any input delay has elapsed.
 */
using UnityEngine;
using System.Collections;

public class CutSceneHeadsUpDisplay : MonoBehaviour
{
    private const float CUTSCENE_BORDER_ZOFFSET = 100f; // z position of borders, so they will stay in front of the game camera.

    private const float CUTSCENE_BORDER_BOTTOM_SHOWN_Y = -234.4014f;
    private const float CUTSCENE_BORDER_BOTTOM_HIDDEN_Y = -400f;

    private const float CUTSCENE_BORDER_TOP_SHOWN_Y = 234.4014f;
    private const float CUTSCENE_BORDER_TOP_HIDDEN_Y = 400f;

    /// <summary>
    /// Distance between the shown and hidden positions of each border: 400 − 234.4014 = 165.5986.
    /// </summary>
    private const float CUTSCENE_BORDER_POSITION_DELTA = 165.5986f;

    public Transform blackBorder_top_pivot;
    public Transform blackBorder_bottom_pivot;

    public UILabel dialogueLabel;
    public UILabel continueLabel;
    public UISprite portraitSprite;

    public GameObject inputCollider;

    private ManagedCoroutine _borderRoutine;
    private bool _bottomBorderIsVisible;
    private bool _topBorderIsVisible;

    /// <summary>
    /// Callback for the next accepted input. It is cleared before it is invoked.
    /// </summary>
    private DelegateBank.Void_NoParam _onInput;
    private ManagedCoroutine _inputDelayRoutine;
    private ManagedCoroutine _continueLabelRoutine;
    /// <summary>
    /// True while an input delay is counting down, and OnInput ignores presses until it clears.
    /// </summary>
    private bool _hasInputDelay;
    private bool _waitForInput;

    #region Initialization ------------------------------------------------------
    public void Initialize()
    {
        SoldaTia.UpdateUIHooks(this.gameObject);
    }
    #endregion

    #region Extending/Collapsing Borders -------------------------------------------
    /// <summary>
    /// Brings the overlay back to its local origin and puts both borders at their hidden positions
    /// at once, since the duration is 0. It also clears any dialogue.
    /// </summary>
    public void Show()
    {
        SoldaTia.UpdateUIHooks(this.gameObject);
        this.transform.localPosition = Vector3.zero;
        SlideOutBorders(0f);
		HideDialogue();
    }
    /// <summary>
    /// Hides the overlay by moving it to the shared dead-zone position rather than disabling it.
    /// Show resets the local position.
    /// </summary>
    public void Hide()
    {
        this.transform.position = Constants.Instance.deadZone.position;
    }

    /// <summary>
    /// Records which borders are in so SlideOutBorders can animate exactly those back out. The
    /// previous border animation is killed first so two routines don't fight over the same border.
    /// </summary>
    public void SlideInBorders(bool useBottomBorder, bool useTopBorder, float duration)
    {
        _bottomBorderIsVisible = useBottomBorder;
        _topBorderIsVisible = useTopBorder;

        if (_borderRoutine != null)
        {
            _borderRoutine.Kill();
            _borderRoutine = null;
        }
        _borderRoutine = ManagedCoroutine.Create(SlideInBordersRoutine(_bottomBorderIsVisible, _topBorderIsVisible, duration));
    }
    public void SlideOutBorders(float duration)
    {
        if (_borderRoutine != null)
        {
            _borderRoutine.Kill();
            _borderRoutine = null;
        }
        // The routine receives the flags before they are cleared, because iterator arguments are
        // captured when the iterator is created. Clearing them first would skip the animation and
        // only snap the borders away.
        _borderRoutine = ManagedCoroutine.Create(SlideOutBordersRoutine(_bottomBorderIsVisible, _topBorderIsVisible, duration));
        _bottomBorderIsVisible = false;
        _topBorderIsVisible = false;
    }

    private IEnumerator SlideInBordersRoutine(bool slideInBottom, bool slideInTop, float duration)
    {
        Vector3 pos = Vector3.zero;
        pos.z = CUTSCENE_BORDER_ZOFFSET;

        float currentDur = 0;
        
        // With a duration of 0 or less the loop never runs and the borders jump straight to their
        // end positions.
        while (currentDur < duration)
        {
            currentDur += Time.deltaTime;
            // Elapsed time relative to duration becomes the progress value passed to Ease.
            float fuzzyTime = AI.FuzzyLogic.IsItMax(currentDur, 0, duration, true);

            if (slideInBottom)
            {
                pos.y = SoldaTia.Ease(SoldaTia.EasingMode.None, CUTSCENE_BORDER_BOTTOM_HIDDEN_Y, -CUTSCENE_BORDER_POSITION_DELTA, fuzzyTime);
                blackBorder_bottom_pivot.localPosition = pos;
            }
            if (slideInTop)
            {
                pos.y = SoldaTia.Ease(SoldaTia.EasingMode.None, CUTSCENE_BORDER_TOP_HIDDEN_Y, CUTSCENE_BORDER_POSITION_DELTA, fuzzyTime);
                blackBorder_top_pivot.localPosition = pos;
            }

            yield return null;
        }

        // Snaps to the exact shown position so the end state does not depend on frame timing.
        if (slideInBottom)
        {
            pos.y = CUTSCENE_BORDER_BOTTOM_SHOWN_Y;
            blackBorder_bottom_pivot.localPosition = pos;
        }
        if (slideInTop)
        {
            pos.y = CUTSCENE_BORDER_TOP_SHOWN_Y;
            blackBorder_top_pivot.localPosition = pos;
        }
    }
    private IEnumerator SlideOutBordersRoutine(bool slideOutBottom, bool slideOutTop, float duration)
    {
        Vector3 pos = Vector3.zero;
        pos.z = CUTSCENE_BORDER_ZOFFSET;

        float currentDur = 0;

        while (currentDur < duration)
        {
            currentDur += Time.deltaTime;
            float fuzzyTime = AI.FuzzyLogic.IsItMax(currentDur, 0, duration, true);

            if (slideOutBottom)
            {
                pos.y = SoldaTia.Ease(SoldaTia.EasingMode.None, CUTSCENE_BORDER_BOTTOM_SHOWN_Y, CUTSCENE_BORDER_POSITION_DELTA, fuzzyTime);
                blackBorder_bottom_pivot.localPosition = pos;
            }
            if (slideOutTop)
            {
                pos.y = SoldaTia.Ease(SoldaTia.EasingMode.None, CUTSCENE_BORDER_TOP_SHOWN_Y, -CUTSCENE_BORDER_POSITION_DELTA, fuzzyTime);
                blackBorder_top_pivot.localPosition = pos;
            }

            yield return null;
        }

        // Both borders are snapped to hidden, even one that was not shown or animated, so after
        // this routine neither border is on screen.
        pos.y = CUTSCENE_BORDER_BOTTOM_HIDDEN_Y;
        blackBorder_bottom_pivot.localPosition = pos;
        pos.y = CUTSCENE_BORDER_TOP_HIDDEN_Y;
        blackBorder_top_pivot.localPosition = pos;
    }
    #endregion

    #region Dialogue Methods ------------------------------------------------------------
    /// <summary>
    /// A null or empty portraitName hides the portrait instead of keeping the previous one.
    /// </summary>
    public void ShowDialogue(string text, string portraitName = null)
    {
        if (!dialogueLabel.enabled)
        {
            dialogueLabel.enabled = true;
        }

        if (!string.IsNullOrEmpty(portraitName))
        {
            if (!portraitSprite.enabled)
            {
                portraitSprite.enabled = true;
            }
            portraitSprite.spriteName = portraitName;
        }
        else
        {
            if (portraitSprite.enabled)
            {
                portraitSprite.enabled = false;
            }
        }

        dialogueLabel.text = text;
    }
    public void HideDialogue()
    {
        dialogueLabel.text = string.Empty;
        if (dialogueLabel.enabled)
        {
            dialogueLabel.enabled = false;
        }
        if (portraitSprite.enabled)
        {
            portraitSprite.enabled = false;
        }
    }
    #endregion

    #region Listening for Input Methods -----------------------------------------------
    /// <summary>
    /// Arms the blocker so the next input after the delay calls onInputReceived once. A positive
    /// inputDelay restarts the countdown, which starts the flashing continue label when it finishes
    /// if displayText is set. With no delay the label starts at once unless it is already flashing.
    /// With displayText false any running label flash is stopped.
    /// </summary>
    public void WaitForInput(DelegateBank.Void_NoParam onInputReceived, float inputDelay = 0f, bool displayText = true)
    {
        _waitForInput = true;
        _onInput = onInputReceived;

        if (inputDelay > 0f)
        {
            _hasInputDelay = true;
            if (_inputDelayRoutine != null)
            {
                _inputDelayRoutine.Kill();
                _inputDelayRoutine = null;
            }

            // With displayText true, a label that is already flashing keeps flashing through the
            // delay.
            if (!displayText && _continueLabelRoutine != null)
            {
                _continueLabelRoutine.Kill();
                _continueLabelRoutine = null;
            }

            _inputDelayRoutine = ManagedCoroutine.Create(InputDelayRoutine(inputDelay, displayText));
        }
        else
        {
            _hasInputDelay = false;
            if (displayText)
            {
                if (_continueLabelRoutine == null)
                {
                    _continueLabelRoutine = ManagedCoroutine.Create(FlashContinueLabel());
                }
            }
            else if (_continueLabelRoutine != null)
            {
                _continueLabelRoutine.Kill();
                _continueLabelRoutine = null;
            }
        }
        // The collider is turned on in both branches, and DisableInputBlocker turns it off again.
        inputCollider.SetActive(true);
    }
    /// <summary>
    /// Stops the input blocker and both routines. The continue label is made transparent because
    /// killing the flash leaves it at whatever alpha it last had. The waiting flag and the callback
    /// are left unchanged.
    /// </summary>
    public void DisableInputBlocker()
    {
        inputCollider.SetActive(false);
        if (_inputDelayRoutine != null)
        {
            _inputDelayRoutine.Kill();
            _inputDelayRoutine = null;
        }
        if (_continueLabelRoutine != null)
        {
            _continueLabelRoutine.Kill();
            _continueLabelRoutine = null;

            Color c = continueLabel.color;
            c.a = 0;
            continueLabel.color = c;
        }
        _hasInputDelay = false;
    }
    /// <summary>
    /// Accepts only a press, and only while waiting and past any delay. The callback is moved to a
    /// local and the field cleared before the call, so a callback that calls WaitForInput again
    /// keeps its new callback instead of having it wiped.
    /// </summary>
    private void OnInput(bool isDown)
    {
        if (isDown && _waitForInput && !_hasInputDelay)
        {
            _waitForInput = false;

            DisableInputBlocker();
            if (_onInput != null)
            {
                DelegateBank.Void_NoParam onInput = _onInput;
                _onInput = null;
                onInput();
            }
        }
    }

    // This method is called from within the inspector
    public void OnAnyInput()
    {
        OnInput(true);
    }

    /// <summary>
    /// Counts the delay down by GameManager's realTimeDelta each frame, or by the fixed timestep
    /// when no GameManager exists. With a fixed timestep of 0.02, a 0.5 s delay takes 25 frames.
    /// </summary>
    private IEnumerator InputDelayRoutine(float delay, bool displayText)
    {
        while (delay > 0f)
        {
            delay -= GameManager.hasInstance ? GameManager.GetInstance().realTimeDelta : Time.fixedDeltaTime;
            yield return null;
        }
        _hasInputDelay = false;
        if (displayText && _continueLabelRoutine == null)
        {
            _continueLabelRoutine = ManagedCoroutine.Create(FlashContinueLabel());
        }
    }
    /// <summary>
    /// Loops until killed, moving flashTime up to 0.8 s and back down to 0, so one full fade cycle
    /// of the label takes 1.6 s. Only the alpha changes, because the label's color is read once at
    /// the start.
    /// </summary>
    private IEnumerator FlashContinueLabel()
    {
        bool brighten = true;
        float flashTime = 0f;

        Color c = continueLabel.color;
        while (true)
        {
            if (brighten)
            {
                flashTime += Time.deltaTime;
                if (flashTime >= 0.8f)
                {
                    flashTime = 0.8f;
                    brighten = false;
                }                
            }
            else
            {
                flashTime -= Time.deltaTime;
                if (flashTime <= 0f)
                {
                    flashTime = 0f;
                    brighten = true;
                }
            }
            float fuzzyTime = AI.FuzzyLogic.IsItMax(flashTime, 0f, 0.8f, true);
            c.a = fuzzyTime;
            continueLabel.color = c;

            yield return null;
        }
    }
    #endregion
}
