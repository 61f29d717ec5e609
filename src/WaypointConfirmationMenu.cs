/*
 * Drives a waypoint confirmation popup that shows a stamina cost for a level and runs callbacks on
 * confirm or cancel. Its Open and Close clips are frozen at zero speed and advanced by hand in
 * Update, using GameManager's realTimeDelta or the fixed delta when no GameManager exists. Close
 * waits in a coroutine for the close clip to finish, then parks the popup at the dead-zone
 * position and clears isOpen. The popup switches between three layout objects and a stamina bar
 * group that is moved between two anchors.
 */
using UnityEngine;
using System.Collections;

public class WaypointConfirmationMenu : MonoBehaviour
{
  public UILabel bodyLabel;

  public UILabel staminaCountLabel;
  public UILabel timerLabel;
  public GameObject staminaBarParent;

  public Transform staminaBarPos1;
  public Transform staminaBarPos2;

  public UISlider staminaBar1;
  public UISlider staminaBar2;
  public UISlider staminaBar3;
  public UISlider staminaBar4;
  public UISlider staminaBar5;

  public GameObject layout1Parent;
  public GameObject layout2Parent;
  public GameObject layout3Parent;

  private int _staminaCost;

  private Animation _animation;
  private float _currentAnimTime;
  private string _currentAnim;

  private DelegateBank.Void_NoParam _onConfirm;
  private DelegateBank.Void_NoParam _onCancel;

  public bool isOpen
  {
    get;
    private set;
  }

  public void Initialize()
  {
    // Must run before Open. It caches the Animation and sets both clips to ClampForever at speed
    // 0, so only Update moves their time.
    _animation = GetComponentInChildren<Animation>();
    _animation["Open"].wrapMode = WrapMode.ClampForever;
    _animation["Open"].speed = 0f;
    _animation["Close"].wrapMode = WrapMode.ClampForever;
    _animation["Close"].speed = 0f;

    GetComponent<UIPanel>().Refresh();
    SoldaTia.UpdateUIHooks(this.gameObject);
  }

  public void Open(int levelId, string bodyText, DelegateBank.Void_NoParam onConfirm, DelegateBank.Void_NoParam onCancel = null)
  {
    bodyLabel.text = bodyText;
    _onConfirm = onConfirm;
    _onCancel = onCancel;

    _staminaCost = Constants.GetStaminaCost(levelId);
    // The cost text is green when remaining stamina covers the cost and red otherwise.
    staminaCountLabel.text = ActorManager.Player.staminaRemaining >= _staminaCost ? "Cost: [00FF00]" + _staminaCost.ToString("N0") + "[-] Stamina" : "Cost: [FF0000]" + _staminaCost.ToString("N0") + "[-] Stamina";

    // Open animation
    _currentAnimTime = 0f;
    _currentAnim = "Open";
    _animation[_currentAnim].normalizedTime = 0f;
    _animation.Play(_currentAnim);

    layout1Parent.SetActive(true);
    layout2Parent.SetActive(false);
    layout3Parent.SetActive(false);
    staminaBarParent.SetActive(false);

    // Moving to local zero brings the popup back from the dead zone where CloseRoutine parks it.
    transform.localPosition = Vector3.zero;
    isOpen = true;
  }

  public void Close()
  {
    _animation.Stop("Open");

    // Close animation
    _currentAnimTime = 0f;
    _currentAnim = "Close";
    _animation[_currentAnim].normalizedTime = 0f;
    _animation.Play(_currentAnim);

    ManagedCoroutine.Create(CloseRoutine());
  }

  private IEnumerator CloseRoutine()
  {
    // Pause here until the close anim has completed
    while (_animation["Close"].time < _animation["Close"].length)
      yield return null;
    _animation.Stop("Close");

    transform.position = Constants.Instance.deadZone.position;
    isOpen = false;
  }

  public void Update()
  {
    // Returns early when closed or while GameManager reports busy, so the clip time and the bars
    // do not advance then.
    if (!isOpen || GameManager.IsBusy)
      return;

    // Progress the animation
    float deltaTime = GameManager.hasInstance ? GameManager.GetInstance().realTimeDelta : Time.fixedDeltaTime;
    _currentAnimTime += deltaTime;
    // The elapsed time goes through AI.FuzzyLogic.IsItMax with 0 and the clip length as bounds
    // before it is written as normalized time.
    _animation[_currentAnim].normalizedTime = AI.FuzzyLogic.IsItMax(_currentAnimTime, 0f, _animation[_currentAnim].length, true);

    // The bars are updated only while their group is active.
    if (staminaBarParent.activeSelf && staminaBarParent.activeInHierarchy)
    {
      UpdateStaminaBars();
    }

    if (layout2Parent.activeSelf)
    {
      timerLabel.text = ActorManager.Player.staminaRechargeTimeRemaining_formatted;
    }
  }

  private void UpdateStaminaBars()
  {
    // Bar n (counting from 1) is full and green when stamina exceeds n-1. It shows yellow timer
    // progress when stamina equals n-1, and is empty below that. For example, stamina 2 gives bars
    // 1 and 2 full, bar 3 at the timer value, and bars 4 and 5 empty; stamina 5 or more fills all
    // five.
    int stamina = ActorManager.Player.staminaRemaining;
    float timerNormalized = ActorManager.Player.staminaTimerNormalized;

    // First bar
    if (stamina > 0)
    {
      staminaBar1.sliderValue = 1f;
      staminaBar1.foreground.GetComponent<UISprite>().color = Color.green;
    }
    else
    {
      staminaBar1.sliderValue = timerNormalized;
      staminaBar1.foreground.GetComponent<UISprite>().color = Color.yellow;
    }

    // Second bar
    if (stamina > 1)
    {
      staminaBar2.sliderValue = 1f;
      staminaBar2.foreground.GetComponent<UISprite>().color = Color.green;
    }
    else if (stamina > 0)
    {
      staminaBar2.sliderValue = timerNormalized;
      staminaBar2.foreground.GetComponent<UISprite>().color = Color.yellow;
    }
    else
    {
      staminaBar2.sliderValue = 0f;
    }

    // Third bar
    if (stamina > 2)
    {
      staminaBar3.sliderValue = 1f;
      staminaBar3.foreground.GetComponent<UISprite>().color = Color.green;
    }
    else if (stamina > 1)
    {
      staminaBar3.sliderValue = timerNormalized;
      staminaBar3.foreground.GetComponent<UISprite>().color = Color.yellow;
    }
    else
    {
      staminaBar3.sliderValue = 0f;
    }

    // Fourth bar
    if (stamina > 3)
    {
      staminaBar4.sliderValue = 1f;
      staminaBar4.foreground.GetComponent<UISprite>().color = Color.green;
    }
    else if (stamina > 2)
    {
      staminaBar4.sliderValue = timerNormalized;
      staminaBar4.foreground.GetComponent<UISprite>().color = Color.yellow;
    }
    else
    {
      staminaBar4.sliderValue = 0f;
    }

    // Fifth bar
    if (stamina > 4)
    {
      staminaBar5.sliderValue = 1f;
      staminaBar5.foreground.GetComponent<UISprite>().color = Color.green;
    }
    else if (stamina > 3)
    {
      staminaBar5.sliderValue = timerNormalized;
      staminaBar5.foreground.GetComponent<UISprite>().color = Color.yellow;
    }
    else
    {
      staminaBar5.sliderValue = 0f;
    }
  }

  private void Confirm()
  {
    // Too little stamina pushes the refill menu instead of confirming; neither branch closes the
    // popup here.
    if (ActorManager.Player.staminaRemaining < _staminaCost)
      InterfaceManager.GetInstance().PushMenu(InterfaceManager.MenuType.RefillStamina);
    else if (_onConfirm != null)
      _onConfirm();
  }

  private void Cancel()
  {
    // The close animation starts before the cancel callback runs.
    Close();

    if (_onCancel != null)
      _onCancel();
  }

  private void RefillAll()
  {
    // Shows layout 3 and reparents the bar group under staminaBarPos2, resetting its local
    // position so it sits at that anchor.
    layout3Parent.SetActive(true);
    staminaBarParent.transform.parent = staminaBarPos2;
    staminaBarParent.transform.localPosition = Vector3.zero;
    staminaBarParent.SetActive(true);
    layout2Parent.SetActive(false);
    layout1Parent.SetActive(false);
  }

  private void ConfirmRefillAll()
  {
    // Refills stamina and adds 50000 gold, then rewrites the cost label with the same green/red
    // rule but without the "Cost:" prefix and returns to layout 1 with the bars hidden.
    ActorManager.Player.RefillStamina();
    ActorManager.Player.AddGold(50000);
    staminaCountLabel.text = ActorManager.Player.staminaRemaining >= _staminaCost ? "[00FF00]" + _staminaCost.ToString("N0") + "[-] Stamina" : "[FF0000]" + _staminaCost.ToString("N0") + "[-] Stamina";
    layout1Parent.SetActive(true);
    staminaBarParent.SetActive(false);
    layout2Parent.SetActive(false);
    layout3Parent.SetActive(false);
  }

  private void CancelRefillAll()
  {
    // Shows layout 2 with the bars under staminaBarPos1; while layout 2 is active, Update keeps
    // the timer label current.
    layout2Parent.SetActive(true);
    staminaBarParent.transform.parent = staminaBarPos1;
    staminaBarParent.transform.localPosition = Vector3.zero;
    staminaBarParent.SetActive(true);
    layout1Parent.SetActive(false);
    layout3Parent.SetActive(false);
  }
}
