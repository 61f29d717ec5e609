/// <summary>
/// Shows a text alert on a label instantiated from a GUI prefab and parented to the UI camera.
/// ShowAlert moves the label into view and sets its text. For a timed alert it then runs
/// DisplayAlertRoutine as a managed coroutine: fade in over 0.75 s, hold 3 s, fade out over 0.75 s.
/// The coroutine's finish, pause and resume events feed back into the private handlers, and the
/// finish handler parks the label at the dead zone. A permanent alert has no coroutine, so pause,
/// resume and hide act directly on the label's alpha.
/// </summary>
public class Alert
{
    private ManagedCoroutine   _alertRoutine;
    
    private UnityEngine.GameObject _alertLabelParent;
    private UILabel     _alertLabel;

    private bool        _showPermanent;
    private float       pauseAlpha = 1.0f;

    public Alert()
    {
		// The label starts parked at the dead-zone position and stays there until ShowAlert moves
		// it to the camera-local origin.
		_alertLabelParent = (UnityEngine.GameObject)UnityEngine.Object.Instantiate(UnityEngine.Resources.Load("GUI/AlertLabel"), Constants.Instance.deadZone.position, UnityEngine.Quaternion.identity);
		_alertLabelParent.transform.parent = Constants.Instance.uiCamera.transform;
		_alertLabelParent.transform.localScale = UnityEngine.Vector3.one;
	
		_alertLabel = _alertLabelParent.GetComponentInChildren<UILabel>();
    }

    public Alert(string resourcePath)
    {
        _alertLabelParent = (UnityEngine.GameObject)UnityEngine.Object.Instantiate(UnityEngine.Resources.Load(resourcePath), Constants.Instance.deadZone.position, UnityEngine.Quaternion.identity);
        _alertLabelParent.transform.parent = Constants.Instance.uiCamera.transform;
        _alertLabelParent.transform.localScale = UnityEngine.Vector3.one;

        _alertLabel = _alertLabelParent.GetComponentInChildren<UILabel>();
    }

    public void ShowAlert(string alertText, bool showPermanently = false)
    {
        // Handlers are detached before the old routine is killed, so its callbacks no longer reach
        // the label that is about to show new text.
        if (_alertRoutine != null)
        {
            _alertRoutine.onFinished -= OnAlertFinished;
            _alertRoutine.onPause -= OnAlertPaused;
            _alertRoutine.onResume -= OnAlertResumed;
            _alertRoutine.Kill();
            _alertRoutine = null;
        }

        _showPermanent = showPermanently;

        _alertLabelParent.transform.localPosition = UnityEngine.Vector3.zero;

        _alertLabel.text = alertText;

        if (!showPermanently)
        {
            // The timed fade keeps running while the previous alert's text is simply overwritten.
            _alertRoutine = ManagedCoroutine.Create(DisplayAlertRoutine());
            _alertRoutine.onFinished += OnAlertFinished;
            _alertRoutine.onPause += OnAlertPaused;
            _alertRoutine.onResume += OnAlertResumed;
        }
        else _alertLabel.alpha = 1.0f;
    }

    public void HideAlert()
    {
        // With no routine running, the finish handler runs directly. It only moves and clears the
        // label when the last alert was not permanent.
        if (_alertRoutine != null)
        {
            _alertRoutine.Kill();
            _alertRoutine = null;
        }
        else OnAlertFinished(true);
    }

    public void PauseAlert()
    {
        if(_alertRoutine != null)
        {
            // The check keeps a second pause from overwriting the saved alpha with the 0 set by
            // the first pause.
            if(!_alertRoutine.IsPaused)
            {
                _alertRoutine.Pause();
                pauseAlpha = _alertLabel.alpha;
                _alertLabel.alpha = 0.0f;
            }
        }
        else _alertLabel.alpha = 0.0f;
    }

    public void ResumeAlert()
    {
        if(_alertRoutine != null)
        {
            if(_alertRoutine.IsPaused)
            {
                // Alpha is restored before resuming, so the routine continues from the alpha it
                // had when paused.
                _alertLabel.alpha = pauseAlpha;
                _alertRoutine.Resume();
            }
        }
        else _alertLabel.alpha = 1.0f;
    }

    /// <summary>
    /// Unlike HideAlert, this never calls the finish handler itself, so the label keeps its
    /// position and text.
    /// </summary>
    public void KillAlert()
    {
        if(_alertRoutine != null)
        {
            _alertRoutine.Kill();
            _alertRoutine = null;
        }
    }

    private void OnAlertPaused()
    {
        _alertLabel.alpha = 0.0f;
    }

    private void OnAlertResumed()
    {
        _alertLabel.alpha = 1.0f;
    }

    private void OnAlertFinished(bool killed)
    {
        // Clearing the reference lets later Pause, Resume and Hide calls take their no-routine
        // branch.
        _alertRoutine = null;
        
        if(!_showPermanent)
        {
            _alertLabelParent.transform.position = Constants.Instance.deadZone.position;
            _alertLabel.text = string.Empty;
        }
    }
    
    private System.Collections.IEnumerator DisplayAlertRoutine()
    {
        float maxFadeTime = 0.75f;
        float fadeTime = 0.0f;

        while (fadeTime < maxFadeTime)
        {
            if (InterfaceManager.GetInstance().currentMenuType == InterfaceManager.MenuType.MainMenu)
                _alertLabel.alpha = 0.0f;
            else
            {
                // Fade-in runs alpha from 0 towards 1 over 0.75 s of time counted only while the
                // main menu is not shown; under it (it shows the quest text itself) alpha is
                // forced to 0 and the timer does not advance.
                _alertLabel.alpha = SoldaTia.Ease(
                    SoldaTia.EasingMode.EaseInOutQuad,
                    0.0f,
                    1.0f,
                    AI.FuzzyLogic.IsItMax(fadeTime, 0.0f, maxFadeTime, true));

                fadeTime += UnityEngine.Time.deltaTime;
            }
            yield return null;
        }

        // The counter is reset so the fade-out can reuse the same 0.75 s budget.
        fadeTime = 0.0f;

        // The hold uses game time, so it elapses even while the main menu hides the alert.
        yield return new UnityEngine.WaitForSeconds(3.0f);

        // At 60 frames per second, each loop runs about 45 frames. The loop stops once fadeTime
        // reaches 0.75, so the last alpha is taken just below the end of the ease.
        while (fadeTime < maxFadeTime)
        {
            if (InterfaceManager.GetInstance().currentMenuType == InterfaceManager.MenuType.MainMenu)
                _alertLabel.alpha = 0.0f;
            else
            {
                // Start 1 with change -1 mirrors the fade-in, taking alpha from 1 toward 0.
                _alertLabel.alpha = SoldaTia.Ease(
                        SoldaTia.EasingMode.EaseInOutQuad,
                        1.0f,
                        -1.0f,
                        AI.FuzzyLogic.IsItMax(fadeTime, 0.0f, maxFadeTime, true));

                fadeTime += UnityEngine.Time.deltaTime;
            }
            yield return null;
        }
    }
}
