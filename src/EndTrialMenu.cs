/*
 * Shows the end-of-trial screen that offers the full game, with a looping slideshow of screenshot
 * objects. Awake registers the static Instance and opens the menu itself. Open focuses the buy
 * button and starts AnimaticRoutine, keeping its handle so EndAnimatic and OnDestroy can stop it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using AI;

public class EndTrialMenu : BaseMenu 
{
    #region iOS Lines
    const string iOSLink = "";
    #endregion

    #region Private Lines
    const string win8Link = "http://apps.microsoft.com/windows/en-us/app/pylon/ac7ca807-2406-4ede-a892-4897b677f449";
    #endregion

    #region Cache Lines
    /// <summary>
    /// Set in Awake and cleared in OnDestroy.
    /// </summary>
    public static EndTrialMenu Instance;
    #endregion

    #region Inspector Lines
    public UILabel iOSButton_label;

    public UINavigableControl iOSButton;
    public UINavigableControl buyFullGameButton;
    public UINavigableControl win8Button;
    #endregion

    #region Protected Lines
    ManagedCoroutine screenshotCoroutine;
    #endregion

    #region Public Lines
    public GameObject[] ScreenShots;
    /// <summary>
    /// Scratch values for AnimaticRoutine; fadeInTime also counts down the fade-out.
    /// </summary>
    float fuzzyTime;
    float fuzzyAlpha;
    float fadeInTime;
    #endregion

    #region Life Cycle Function Lines
    /// <summary>
    /// The slideshow fades advance by Time.deltaTime and its hold uses WaitForSeconds, and neither
    /// moves at a time scale of 0. The scale is therefore set to 1 before Open starts the routine.
    /// </summary>
    void Awake()
    {
        Instance = this;

        Time.timeScale = 1f;

        Open();
    }
    #endregion

    #region Public Functions
    public override void Open()
    {
        base.Open();

        SoldaTia.UpdateUIHooks(gameObject);

        if (InputManager.hasInstance)
        {
            InputManager.Instance.SetCurrentButton(buyFullGameButton);
        }

        screenshotCoroutine = ManagedCoroutine.Create(AnimaticRoutine());
    }

    void LinkToIos()
    {
        if (!string.IsNullOrEmpty(""))
        {
            Application.OpenURL("Fill this in when we have an iOS link");
        }
    }

    /// <summary>
    /// Opens win8Link only when it is non-empty.
    /// </summary>
    void LinkToWin8()
    {
        if (!string.IsNullOrEmpty(win8Link))
        {
            Application.OpenURL(win8Link);
        }
    }

    /// <summary>
    /// Stops the slideshow and drops its handle. Calling it again, or before Open has run, does
    /// nothing.
    /// </summary>
    void EndAnimatic() 
    {
        if (screenshotCoroutine != null)
        {
            screenshotCoroutine.Kill();
            screenshotCoroutine = null;
        }
    }    
    #endregion

    #region Coroutines
    /// <summary>
    /// Shows each screenshot in turn. It moves the shot to local position (0, 0, 5), fades its tint
    /// alpha in over 2 seconds, holds for 3 seconds, fades out over 2 seconds and then moves it to
    /// the dead zone. The index wraps to 0 after the last entry, so the loop runs until killed.
    /// </summary>
    IEnumerator AnimaticRoutine()
    {
        if (ScreenShots[0] != null && ScreenShots[0].transform.parent != null)
        {
            SoldaTia.UpdateUIHooks(ScreenShots[0].transform.parent.gameObject);
        }

        int index = 0;

        while (true)
        {
            if (ScreenShots[index] != null)
            {
                ScreenShots[index].transform.localPosition = new Vector3(0f, 0f, 5f);

                fadeInTime = 2f;

                // Fade In
                while (fadeInTime > 0f)
                {
                    fuzzyTime = FuzzyLogic.IsItMin(fadeInTime, 0f, 2.0f);
                    fuzzyAlpha = FuzzyLogic.Defuzzify(fuzzyTime, 0f, 0.5f);

                    if (ScreenShots[index].renderer != null && ScreenShots[index].renderer.sharedMaterial != null)
                    {
                        // The tint is set on the shared material, so any other renderer using that
                        // material changes with it.
                        ScreenShots[index].renderer.sharedMaterial.SetColor("_TintColor", new Color(0.5f, 0.5f, 0.5f, fuzzyAlpha));
                    }
                    fadeInTime -= Time.deltaTime;
                    yield return null;
                }

                // Wait
                yield return new WaitForSeconds(3f);

                // Fade Out
                fadeInTime = 2f;
                while (fadeInTime > 0f)
                {
                    fuzzyTime = FuzzyLogic.IsItMax(fadeInTime, 0f, 2.0f);
                    fuzzyAlpha = FuzzyLogic.Defuzzify(fuzzyTime, 0f, 0.5f);

                    if (ScreenShots[index].renderer != null && ScreenShots[index].renderer.sharedMaterial != null)
                    {
                        ScreenShots[index].renderer.sharedMaterial.SetColor("_TintColor", new Color(0.5f, 0.5f, 0.5f, fuzzyAlpha));
                    }
                    fadeInTime -= Time.deltaTime;
                    yield return null;
                }

                ScreenShots[index].transform.position = Constants.Instance.deadZone.position;

                index++;

                if (index == ScreenShots.Length)
                {
                    index = 0;
                }
            }
            else
            {
                // Skip empty slots
                index++;

                if (index == ScreenShots.Length)
                {
                    index = 0;
                }

                // Yielding here keeps an array made only of null entries from looping forever
                // within one frame.
                yield return null;
            }
        }
    }
    #endregion

    #region Life Cycle Functions
    /// <summary>
    /// Stops the slideshow and clears Instance so the static reference does not outlive this menu.
    /// </summary>
    void OnDestroy()
    {
        EndAnimatic();
        Instance = null;
    }
    #endregion
}
