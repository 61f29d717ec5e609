/*
 * Shows one message at a time with a close button, and queues up to 15 more that arrive while it
 * is open, opening the next from the close coroutine once the previous one has finished closing.
 * Clip speeds are zeroed and Update advances the current clip by hand, scaled by a per-message
 * speed. Closing runs the message's callback once, restores the input selection saved before the
 * first message, and raises the static open and close events.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using AI;

[AddComponentMenu("Pylon/UI/Menus/Generic/InformativeMenu")]
public class InformativeMenu : BaseMenu
{
	private const int MAX_MESSAGE_QUEUE = 15;

	/// <summary>
	/// Set by Initialize; GetDefaultControl reaches the close button through it.
	/// </summary>
	public static InformativeMenu Instance;

	public GameObject okayButton;

	public UILabel bodyLabel;
    public UILabel closeLabel;

    public UISprite closeButtonBG;
    public UISprite closeButtonBorder;
    
    public UINavigableControl closeButton;

    /// <summary>
    /// Bounded by MAX_MESSAGE_QUEUE; a message that arrives while 15 are already waiting is
    /// dropped.
    /// </summary>
    private Queue<QueuedContainer> _messageQueue;

	private struct QueuedContainer
	{
		public string queuedBodyText;
        public string queuedCloseText;
		public DelegateBank.Void_NoParam queuedOnClose;
		public float queuedAnimSpeed;
	}

	private Animation _animation;

	private DelegateBank.Void_NoParam _onClose;
	
	private float _currentAnimTime;
	private string _currentAnim;

	private float _animSpeed;

    private UINavigableControl _prevButton;

    public static System.Action onInformativeMenuOpenedEvent;
    public static System.Action onInformativeMenuClosedEvent;

	public override void Initialize ()
	{
		Instance = this;

		_messageQueue = new Queue<QueuedContainer>();

        _animation = GetComponentInChildren<Animation>();

        _animation["Open"].wrapMode = WrapMode.ClampForever;
        _animation["Open"].speed = 0f;

        _animation["Close"].wrapMode = WrapMode.ClampForever;
        _animation["Close"].speed = 0f;

        bodyLabel.text = string.Empty;
        closeLabel.text = string.Empty;

		GetComponent<UIPanel>().Refresh();
		
		SoldaTia.UpdateUIHooks(gameObject);
	}

	public void Open(string bodyText, DelegateBank.Void_NoParam onClose, string closeText, float animSpeed = 1f, bool fromQueue = false)
	{
		// While a message is showing, a new request is stored instead of replacing the current
		// text.
		if (isOpen)
		{
			if (_messageQueue.Count < MAX_MESSAGE_QUEUE)
			{
				_messageQueue.Enqueue(new QueuedContainer()
				{
					queuedBodyText = bodyText,
					queuedOnClose = onClose,
                    queuedCloseText = closeText,
					queuedAnimSpeed = animSpeed
				});
			}
		}
		else
		{
            // Queued messages skip this, so _prevButton keeps the selection from before the first
            // message rather than a control inside this menu.
            if(!fromQueue && InputManager.hasInstance)
            {
                _prevButton = InputManager.Instance.CurrentlySelectedButton;
            }

			base.Open();

			_animSpeed = animSpeed;

			bodyLabel.text = bodyText;
            closeLabel.text = closeText;
			_onClose = onClose;

            //adjust BG and border to be big enough to fit the button label
            closeButtonBG.transform.localScale = new Vector3((closeLabel.relativeSize.x * closeLabel.transform.localScale.x) + 60f, (closeLabel.relativeSize.y * closeLabel.transform.localScale.y) + 12f, 1f);
            // The background gets 60 units of horizontal and 12 of vertical padding around the
            // scaled label: a label measuring 100 by 20 gives a 160 by 32 background, and the
            // border copies that size.
            closeButtonBorder.transform.localScale = closeButtonBG.transform.localScale;

            _currentAnimTime = 0f;
            _currentAnim = "Open";

            _animation[_currentAnim].normalizedTime = 0f;
            _animation.Play(_currentAnim);

            if(onInformativeMenuOpenedEvent != null)
            {
                onInformativeMenuOpenedEvent();
            }
		}
	}

	public override void Close ()
	{
		// Already closing; the running close routine finishes the job.
		if(isOpen && _currentAnim == "Close")
		{
			return;
		}
		
		_animation.Stop("Open");

		_currentAnimTime = 0f;
        _currentAnim = "Close";
        
        _animation[_currentAnim].normalizedTime = 0f;
        _animation.Play(_currentAnim);

		// The callback is cleared after one call, so a later Close cannot run it again.
		if (_onClose != null)
		{
			_onClose();
			_onClose = null;
		}

        if(InputManager.hasInstance)
        {
            InputManager.Instance.SetCurrentButton(_prevButton);
        }

		ManagedCoroutine.Create(CloseRoutine());

        if (onInformativeMenuClosedEvent != null)
        {
            onInformativeMenuClosedEvent();
        }
	}

	public void Update()
	{
        if ((!Constants.IsMainMenuScene() && GameManager.IsBusy) || !isOpen)
            return;

		if (Time.timeScale < 0.001f)
		{
			float tempDelta = GameManager.hasInstance ? 
				GameManager.GetInstance().realTimeDelta : 
				Time.fixedDeltaTime;

			// _animSpeed scales elapsed time: at 2, a one-second clip finishes after half a
			// second.
			_currentAnimTime += tempDelta * _animSpeed;
            
            _animation[_currentAnim].normalizedTime = FuzzyLogic.IsItMax(_currentAnimTime, 0f, _animation[_currentAnim].length, true);
		} else {
            _currentAnimTime += Time.deltaTime * _animSpeed;
            
            _animation[_currentAnim].normalizedTime = FuzzyLogic.IsItMax(_currentAnimTime, 0f, _animation[_currentAnim].length, true);
		}
	}

	private IEnumerator CloseRoutine()
	{
		while (_animation["Close"].time < _animation["Close"].length)
		{
			yield return null;
		}

		_animation.Stop("Close");

		BaseClose();

		// The queue is checked only after BaseClose, so the next message goes through the not-open
		// branch of Open.
		if (_messageQueue.Count > 0)
		{
			var cont = _messageQueue.Dequeue();
			Open(cont.queuedBodyText, cont.queuedOnClose, cont.queuedCloseText, cont.queuedAnimSpeed, true);
		}
	}

	void OnInputCancel()
	{
		Close();
	}

	public static UINavigableControl GetDefaultControl()
	{
		if (Instance != null)
		{
			return Instance.closeButton;
		} else {
			Debug.Log("Instance null");
			return null;
		}
	}
}
