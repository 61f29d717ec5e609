/*
 * Shows one yes/no prompt at a time, with body text, two button captions and a callback for each
 * choice, and queues up to MAX_MESSAGE_QUEUE further prompts that arrive while it is showing. Open
 * fills the labels, sizes both buttons to the larger caption and plays the "Open" clip. Confirm or
 * Cancel runs its callback and then Close, which plays "Close" and starts CloseRoutine.
 * CloseRoutine waits for that clip to end, hides the menu and reopens with the next queued prompt.
 * Update advances the clips by hand while Time.timeScale is near zero, so the menu still animates
 * during a pause.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;


[AddComponentMenu("Pylon/UI/Menus/Generic/ConfirmationMenu")]
public class ConfirmationMenu : BaseMenu {
	
	/// <summary>
	/// Cap on waiting prompts; while the menu is open and 15 are already queued, further Open calls
	/// are dropped.
	/// </summary>
	private const int MAX_MESSAGE_QUEUE = 15;
	/// <summary>
	/// Snapshot of one Open call's arguments, replayed by CloseRoutine once the current prompt has
	/// closed.
	/// </summary>
	private struct QueuedContainer
	{
		public string queuedBodyText;
		public string queuedConfirmText;
		public string queuedCancelText;
		public DelegateBank.Void_NoParam queuedOnConfirm;
		public DelegateBank.Void_NoParam queuedOnCancel;
		public float queuedAnimSpeed;
	}
	
	#region Inspector Variables
	/// <summary>
	/// Set by Initialize; used by the static GetDefaultControl.
	/// </summary>
	public static ConfirmationMenu Instance;
	
	public UILabel bodyLabel;
	public UILabel confirmLabel;
	public UILabel cancelLabel;
	
	public UISprite confirmButtonBG;
	public UISprite confirmButtonBorder; 
	public UISprite cancelButtonBG;
	public UISprite cancelButtonBorder;

	public UINavigableControl confirmButton;
	public UINavigableControl cancelButton;
	#endregion
	
	// Variable for the queue
	private Queue<QueuedContainer> _messageQueue;
	
	// Animation Variables:
	private Animation _animation;
    #region Instance Variables
	private DelegateBank.Void_NoParam _onConfirm;
	private DelegateBank.Void_NoParam _onCancel;
	
	private float _currentAnimTime;
	private string _currentAnim;
	private float _animSpeed;
	#endregion

	/// <summary>
	/// Control that had focus before the first prompt of a run opened; Close gives focus back to
	/// it.
	/// </summary>
	private UINavigableControl _prevButton;
	
	public static Action onConfirmationMenuOpenedEvent;
	public static Action onConfirmationMenuClosedEvent;

	public override void Initialize ()
	{
		Instance = this;
		_messageQueue = new Queue<QueuedContainer>();
		
		// Setup Animations
		_animation = GetComponentInChildren<Animation>();
		// ClampForever holds the last frame and lets the clip time keep running past its length,
		// which is the end condition CloseRoutine checks; speed 0 keeps both clips still until
		// Open or Close sets a speed.
		_animation["Open"].wrapMode = WrapMode.ClampForever;
		_animation["Open"].speed = 0.0f;
		_animation["Close"].wrapMode = WrapMode.ClampForever;
		_animation["Close"].speed = 0.0f;
		
		// Clear anything on menu, ready for next use
		bodyLabel.text = string.Empty;
		confirmLabel.text = string.Empty;
		cancelLabel.text = string.Empty;

		GetComponent<UIPanel>().Refresh();
		SoldaTia.UpdateUIHooks(gameObject);
	}
	
	public void Open(string bodyText, DelegateBank.Void_NoParam onConfirm, DelegateBank.Void_NoParam onCancel, string confirmText, string cancelText, float animSpeed = 1f, bool fromQueue = false)
	{
		// isOpen stays true through the closing animation, so a callback that opens another prompt
		// from Confirm or Cancel is queued and shown after this one closes.
		if(isOpen)
		{
			// Enqueue the message if we're open and aren't already processing it
			if(_messageQueue.Count < MAX_MESSAGE_QUEUE)
			{
				_messageQueue.Enqueue(new QueuedContainer(){queuedBodyText = bodyText, queuedOnConfirm = onConfirm, queuedOnCancel = onCancel, queuedConfirmText = confirmText, queuedCancelText = cancelText, queuedAnimSpeed= animSpeed});
			}
		}
		else
		{
			// first open, save previous selected button.
			if(!fromQueue && InputManager.hasInstance)
			{
				_prevButton = InputManager.Instance.CurrentlySelectedButton;
			}
			
			base.Open();
			bodyLabel.text = bodyText;
			confirmLabel.text = confirmText;
			cancelLabel.text = cancelText;
			_onConfirm = onConfirm;
			_onCancel = onCancel;
			
			// Both buttons take the larger caption's scaled size plus padding. Example: captions
			// 100 and 80 wide at scale 1 give both backgrounds a width of 160 (100 + 60).
			float newWidth = Mathf.Max(confirmLabel.relativeSize.x * confirmLabel.transform.localScale.x, cancelLabel.relativeSize.x * cancelLabel.transform.localScale.x);
			float newHeight = Mathf.Max(confirmLabel.relativeSize.y * confirmLabel.transform.localScale.y, cancelLabel.relativeSize.y * cancelLabel.transform.localScale.y);
			confirmButtonBG.transform.localScale = new Vector3(newWidth+60, newHeight+12, 1);
			confirmButtonBorder.transform.localScale = confirmButtonBG.transform.localScale;
			cancelButtonBG.transform.localScale = new Vector3(newWidth+60, newHeight+12, 1);
			cancelButtonBorder.transform.localScale = cancelButtonBG.transform.localScale;
			
			// Play Animation
			_currentAnimTime = 0.0f;
			_currentAnim = "Open";
			// Kept so Close plays "Close" at the same speed this prompt opened with.
			_animSpeed = animSpeed;
			_animation[_currentAnim].speed = _animSpeed;
			_animation[_currentAnim].normalizedTime = 0.0f;
			_animation.Play(_currentAnim);
			
			if(onConfirmationMenuOpenedEvent != null)
			{
				onConfirmationMenuOpenedEvent();
			}
		}
	}
	
	
	
	public override void Close()
	{
		// Already closing; the running close routine finishes the job.
		if(isOpen && _currentAnim == "Close")
		{
			return;
		}
		
		// Stop the opening animation
		_animation.Stop("Open");
		
	    // Update Static Animation Variables    
		_currentAnimTime = 0.0f;
		_currentAnim = "Close";
		_animation[_currentAnim].speed = _animSpeed;
		_animation[_currentAnim].normalizedTime = 0.0f;
		_animation.Play(_currentAnim);
		
		// Cleared so a late Confirm or Cancel press during the close animation runs no callback.
		_onConfirm = null;
		_onCancel = null;
		
		ManagedCoroutine.Create(CloseRoutine());

		// Focus goes back to the saved control at once, before the close animation has finished.
		if(InputManager.hasInstance)
		{
			InputManager.Instance.SetCurrentButton(_prevButton);
		}

		if(onConfirmationMenuClosedEvent != null)
		{
			onConfirmationMenuClosedEvent();
		}
    }
	
	/// <summary>
	/// Called when the user presses the Confirm button.
	/// </summary>
	protected void Confirm()
	{
		// The callback runs before Close, while the menu still counts as open.
		if(_onConfirm != null)
		{
			_onConfirm();
		}
		
		Close();
	}
	
	/// <summary>
	/// Called when the user presses the Cancel button.
	/// </summary>
	public void Cancel()
	{
		if(_onCancel != null)
		{
			_onCancel();
		}
		
		Close();
	}
	
	
	public void Update()
	{
		if(GameManager.IsBusy)
		{
			return;
		}
		
        if(isOpen)
        {
            // Clips do not advance on their own while the time scale is about zero, so real time
            // is added up here and written into the clip's normalizedTime through
            // AI.FuzzyLogic.IsItMax, measured against the clip length.
            if(Time.timeScale < 0.001f)
            {
                // We are paused we should handle animation updates (managed by game manager if it exists so we can get an accurate time delta)
                float timeToUse = GameManager.hasInstance ? GameManager.GetInstance().realTimeDelta : Time.fixedDeltaTime;
                
                _currentAnimTime += timeToUse;
                _animation[_currentAnim].normalizedTime = AI.FuzzyLogic.IsItMax(_currentAnimTime, 0.0f, _animation[_currentAnim].length, true);
            }
        }
	}
	
	
	
	#region Coroutines
	private IEnumerator CloseRoutine()
	{
		// Wait for the animation to complete
		while(_animation["Close"].time < _animation["Close"].length)
		{
			yield return null;
		}
		
		// Stop the closing Animation
		_animation.Stop("Close");
		
		// Close it
		BaseClose();
		
		// At most one queued prompt is replayed per close; the rest come out one at a time on
		// later closes.
		if(_messageQueue.Count > 0)
		{
			QueuedContainer cont = _messageQueue.Dequeue();
			Open(cont.queuedBodyText, cont.queuedOnConfirm, cont.queuedOnCancel, cont.queuedConfirmText, cont.queuedCancelText, cont.queuedAnimSpeed, true);
		}
	}
	#endregion

	
	#region Controller Input Calls
	/// <summary>
	/// Gives the confirm button as the first control to focus, or null with a log message when no
	/// instance has been initialized.
	/// </summary>
	public static UINavigableControl GetDefaultControl()
	{
		if(Instance != null)
		{
			return Instance.confirmButton;
		}
		else
		{
			Debug.Log("ConfirmationMenu Instance is null");
			return null;
		}
	}

	/// <summary>
	/// Controller back/cancel input behaves like pressing Cancel, including its callback.
	/// </summary>
	private void OnInputCancel () {
		Cancel();
	}
	#endregion
}
