using UnityEngine;

/// <summary>
/// Common open and close state for menus; a closed menu is moved to the dead zone rather than
/// deactivated.
/// </summary>
public abstract class BaseMenu : MonoBehaviour
{
    public bool canCloseMenu
    {
        get
        {
            return _canCloseMenu;
        }
        protected set
        {
            _canCloseMenu = value; 
        }
    }
    public bool isOpen { get; protected set; }
    public virtual bool pauseGameWhenOpen { get { return true; } }
    public virtual bool showOverOtherMenus { get { return false; } }
    public virtual HeadsUpDisplay.HudPiece[] hudPiecesToShowWhileOpen { get { return null; } }
    private bool _canCloseMenu;

    public virtual void Initialize()
    {
        _canCloseMenu = true;
    }

    public virtual void Open()
    {
        //move back to zero
        transform.localPosition = Vector3.zero;
        isOpen = true;
    }

    public virtual void DisableCloseButton()
    {
        _canCloseMenu = false;
    }
    public virtual void EnableCloseButton()
    {
        _canCloseMenu = true;
    }

    public virtual void Close()
    {
        //move it out of the range
        transform.position = Constants.Instance.deadZone.position;
        isOpen = false;
    }
    /// <summary>
    /// Non-virtual copy of Close so a subclass override can still reach the base behaviour
    /// directly.
    /// </summary>
    public void BaseClose()  //using this for Super.Close() so that closing a menu moves it to the dead zone
    {
        //move it out of the range
        transform.position = Constants.Instance.deadZone.position;
        isOpen = false;
    }

    protected void HideInfo()
    {
        InterfaceManager.GetInstance().DisplayOverlayScreen(InterfaceManager.TutorialOverlay.None);
        InterfaceManager.GetInstance().cutSceneHUD.Hide();
    }
}
