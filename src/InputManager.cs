/*
 * Turns controller input into menu navigation and gameplay commands, and forwards UI press, drag
 * and click events to the on-screen joystick. Each frame, Tick re-detects the controller every
 * three real seconds and reads two sticks and sixteen buttons through a per-type mapping or the
 * MOGA plugin. It then advances an idle timer and routes the input to the start screen, a cutscene
 * overlay, the open menu or the player. Menu and dialog events keep the selected control, its
 * highlight and B's close action in step. Initialize must run before Tick, because Tick uses the
 * objects it creates.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// A single instance survives scene loads (see Awake). Most input state lives in instance fields,
/// while the controller type, idle timer, mouse flag and menu-disable flags are static so other
/// code can read them without the instance.
/// </summary>
public class InputManager : IgnoreTimeScale
{
	/// <summary>
	/// Set by Awake, or found lazily by Instance; hasInstance checks it without triggering that
	/// lookup.
	/// </summary>
	private static InputManager _instance = null;
	/// <summary>
	/// Seconds since the last controller input. Any value at or above 10 means the controller is
	/// inactive, so starting at 11 keeps it inactive until the first button press or stick push
	/// sets it to 0.
	/// </summary>
	private static float _lastControllerInputTime = 11f;
	
	/// <summary>
	/// Checked before the start mapping opens the main menu from gameplay and before the select
	/// mapping closes it; OuyaMenuButtonUp does not consult it.
	/// </summary>
	public static bool disableMainMenu = false;
	/// <summary>
	/// Gates opening the map from gameplay (select, or d-pad down for ControllerType.OUYA) and
	/// closing it with start.
	/// </summary>
	public static bool disableMapMenu = false;
	
	public bool ForceAllowControllerMovement;
	
	[HideInInspector]
	public UISprite highlightSprite;

	/// <summary>
	/// Reads the field directly, so unlike Instance it never searches the scene.
	/// </summary>
	public static bool hasInstance { get { return(_instance != null); } }
	
	public static InputManager Instance
	{
		get
		{
			if(null == _instance)
			{
				// Lazy fallback for when Instance is read before Awake has run; the result is
				// still null if no InputManager exists in the scene.
				_instance = (InputManager) FindObjectOfType(typeof(InputManager));
			}
			return _instance;
		}
	}
	
	/// <summary>
	///This is the currently selected control on the menu 
	/// </summary>
	public UINavigableControl CurrentlySelectedButton { get { return _currentlySelectedButton; } }
	/// <summary>
	///Are we currently using the mouse 
	/// </summary>
	public static bool UseMouseControl { get { return _useMouseControl; } }
	/// <summary>
	///Is the controller currently being used 
	/// </summary>
	public static bool ControllerIsActive { get { return _lastControllerInputTime < 10f; } }
	/// <summary>
	///Seconds since controller input 
	/// </summary>
	public static float LastControllerInputTime { get { return _lastControllerInputTime; } set { _lastControllerInputTime = value; } }
	/// <summary>
	///The type of controller if it can be identified 
	/// </summary>
	public static ControllerType controllerType { get { return _controllerType; } }
	
	//MENU VARS
	private static ControllerType _controllerType = ControllerType.NONE;
	/// <summary>
	/// Run by B in menus and on the start screen. SetMenuCloseAction replaces it per menu type, and
	/// null means B closes nothing.
	/// </summary>
	public System.Action menuCloseAction = null;
	public delegate void pointerVisibleDelegate();
	/// <summary>
	/// Raised by ShowCursor on every call, whether or not the visibility actually changed.
	/// </summary>
	public static pointerVisibleDelegate pointerVisibilityChangedEvent;
	
	//CONTROLLER VARS
	private static bool _useMouseControl = false;
	private const float HIGHLIGHT_INTERVAL = 1.0f;
	/// <summary>
	/// Left-stick reading. Its direction lies in the x-z plane with x negated, and every
	/// directional navigation step in this class uses that convention.
	/// </summary>
	private VirtualJoystick.JoystickData _joyDataL = null;
	/// <summary>
	/// Right-stick reading. Its direction is a Vector2 stored into a Vector3, so it lies in the x-y
	/// plane with z 0.
	/// </summary>
	private VirtualJoystick.JoystickData _joyDataR = null;
	/// <summary>
	/// Drives the highlight, A-button clicks and d-pad/stick navigation; change it only through
	/// SetCurrentButton so the highlight and the change event stay in step.
	/// </summary>
	private UINavigableControl _currentlySelectedButton = null;
	/// <summary>
	/// The tab control that the shoulder buttons step through via its left/right neighbours; set
	/// when a menu opens and cleared when it closes.
	/// </summary>
	private UINavigableControl _currentCategoryControl = null;
	/// <summary>
	/// The selection before the most recent change; HighlightButton and HideHighlight use it to
	/// clear the old hover.
	/// </summary>
	private UINavigableControl _lastSelectedButton = null;
	/// <summary>
	/// Selection saved when a confirmation or informative dialog opens, and restored by
	/// SetCurrentButtonToPrevious when it closes.
	/// </summary>
	private UINavigableControl _backButton = null;
	/// <summary>
	/// True once a gameplay scene is reached; until then Tick routes input only to the start
	/// screen.
	/// </summary>
	private bool _gameStarted = false;
	/// <summary>
	/// Edge detector for left-stick navigation. It is true while the stick is inside the 0.1 dead
	/// zone, so a held stick moves the selection one step rather than one step per frame.
	/// </summary>
	private bool _joyLRelease = true;
	/// <summary>
	/// Set through BlockInput. While true, Tick still reads input but dispatches none of it.
	/// </summary>
	private bool _blockInput = false;
	/// <summary>
	/// False while a confirmation or informative dialog is open, which stops B from running
	/// menuCloseAction.
	/// </summary>
	private bool _canClose = true;
	/// <summary>
	/// Guards the one-time part of Initialize.
	/// </summary>
	private bool _initialized = false;
	/// <summary>
	/// Real seconds since the last joystick poll; starting at 3 makes the first Tick poll
	/// immediately.
	/// </summary>
	private float _joystickUpdateTime = 3f;
	/// <summary>
	/// Axis names for the right stick; MapControllerButtons rewrites them per controller type.
	/// </summary>
	private string _rightAxisX = "Joy1 Axis 3";
	private string _rightAxisY = "Joy1 Axis 4";
	/// <summary>
	/// Joystick names from the last poll, compared element by element to detect plugging and
	/// unplugging.
	/// </summary>
	private string[] _joystickNames = null;
	/// <summary>
	/// Limits the MOGA axis and button registration to a single pass.
	/// </summary>
	private bool _initializedMogaInputs = false;
	/// <summary>
	/// Receivers for OnKey; RegisterKeyReceiver keeps the list free of duplicates.
	/// </summary>
	private List<IKeyboardReceiver> keyReceiverList = new List<IKeyboardReceiver>();
	/// <summary>
	/// Indices of held ability buttons in press order (0 right trigger, 1 X, 2 B, 3 Y); the last
	/// entry is the ability that gets queued. Null until Initialize.
	/// </summary>
	private List<int> _abilityButtonsDown = null;
	/// <summary>
	/// Real time of the last accepted OuyaMenuButtonUp, used as a 0.2 second debounce.
	/// </summary>
	private float _timeSystemButtonPressed = 0.0f;

	#region Controls
	/// <summary>
	/// Per-button lifecycle advanced once per frame: UP, then PRESSED for exactly one frame, DOWN
	/// while held, RELEASED for exactly one frame, then UP again. Most handlers act on RELEASED, so
	/// each action fires once, when the button is let go.
	/// </summary>
	public enum ButtonState : int
	{
		PRESSED,	//IS THIS FRAME PRESSING
		RELEASED,	//IS THIS FRAME RELEASING
		DOWN,		//PRESSED PREVIOUS FRAME AND THIS FRAME
		UP			//RELEASED PREVIOUS FRAME AND THIS FRAME
	}
	
	/// <summary>
	/// Detected from the first joystick name by IdentifyController, or set to MOGA from the
	/// plugin's connection state; it selects the mapping in MapControllerButtons.
	/// </summary>
	public enum ControllerType : int
	{
		NONE,
		XBOX,
		XBOX_WIRELESS,
		XBOX_PELICAN,
		PS3,
		MOGA,
		NYKO,
		OUYA,
		LOGITECH,
		UNKNOWN_BLUETOOTH,
		UNSUPPORTED
	}
	
	/// <summary>
	/// MapControllerButtons replaces every button object wholesale, so other code should read these
	/// fields each time rather than keep references to them.
	/// </summary>
	[HideInInspector]
	public InputButton leftTrigger;
	[HideInInspector]
	public InputButton rightTrigger;
	[HideInInspector]
	public InputButton leftShoulder;
	[HideInInspector]
	public InputButton rightShoulder;
	[HideInInspector]
	public InputButton leftStick;
	[HideInInspector]
	public InputButton rightStick;
	[HideInInspector]
	public InputButton aButton;
	[HideInInspector]
	public InputButton bButton;
	[HideInInspector]
	public InputButton xButton;
	[HideInInspector]
	public InputButton yButton;
	[HideInInspector]
	public InputButton selectButton;
	[HideInInspector]
	public InputButton startButton;
	[HideInInspector]
	public InputButton dPadLeft;
	[HideInInspector]
	public InputButton dPadRight;
	[HideInInspector]
	public InputButton dPadUp;
	[HideInInspector]
	public InputButton dPadDown;
	#endregion
	
	/// <summary>
	/// Raised by SetCurrentButton with (previous, current) on every call, even when the selection
	/// did not change.
	/// </summary>
	public event System.Action<UINavigableControl, UINavigableControl> onSelectedButtonChanged;
	
	/// <summary>
	/// Returning to the loader scene resets _gameStarted, so input goes back to the start-screen
	/// path.
	/// </summary>
	void OnLevelWasLoaded(int level)
	{
		if(level == Constants.SCENE_LOADER)
		{
			_gameStarted = false;
		}
	}
	
	// Use this for initialization
	void Awake ()
	{
		// The first instance persists across scene loads, and any later copy destroys its own
		// GameObject.
		if(!_instance)
		{
			_instance = this;
			DontDestroyOnLoad(gameObject);
		}
		else if(_instance != this)
		{
			Destroy(gameObject);
		}
	}
	
	void Start ()
	{	
	}

	void OnDestroy()
	{
	}
	
	/// <summary>
	/// Prepares the instance for Tick. _gameStarted is recomputed and the two menu events are
	/// subscribed on every call; everything inside the _initialized block runs only once.
	/// </summary>
	public void Initialize ()
	{
		// Scenes numbered at or after TOWN_SCENE count as gameplay.
		_gameStarted = (Application.loadedLevel >= Constants.TOWN_SCENE);

		InterfaceManager.GetInstance().postMenuOpenedEvent += this.PostMenuOpened;
		InterfaceManager.GetInstance().postMenuClosedEvent += this.PostMenuClosed;

		if(!_initialized)
		{
			_initialized = true;
			
			_abilityButtonsDown = new List<int>();
			
			// The highlight sprite is loaded from Resources only when none was assigned, and it is
			// marked to survive scene loads like this object.
			if(!highlightSprite)
			{
				GameObject highlight = (GameObject)Instantiate(Resources.Load("GUI/Menus/HighlightSprite"));
				highlightSprite = highlight.GetComponent<UISprite>();
				DontDestroyOnLoad(highlight);
			}
			
			// These handlers save and restore the selection around confirmation and informative
			// dialogs.
			ConfirmationMenu.onConfirmationMenuOpenedEvent += OnConfirmationMenuOpened;
			ConfirmationMenu.onConfirmationMenuClosedEvent += OnConfirmationMenuClosed;
			
			InformativeMenu.onInformativeMenuOpenedEvent += OnInformativeMenuOpened;
			InformativeMenu.onInformativeMenuClosedEvent += OnInformativeMenuClosed;
			
			//Register as the generic event handler so that the UICamera class calls our input OnClick function
			//If we don't do this we will never be notified of input. (ie. This object receives no UI events)
			UICamera.genericEventHandler = gameObject;
			
			//Init Joysticks
			_joyDataL = new VirtualJoystick.JoystickData();
			_joyDataR = new VirtualJoystick.JoystickData();
			
			//Init input buttons
			leftStick = new InputButton_Key(KeyCode.None);
			// Placeholder bindings so every button field is non-null before MapControllerButtons
			// first runs; the first joystick poll normally replaces them.
			rightStick = new InputButton_Key(KeyCode.None);
			rightTrigger = new InputButton_Key(KeyCode.None);
			leftTrigger = new InputButton_Key(KeyCode.None);
			rightShoulder = new InputButton_Key(KeyCode.None);
			leftShoulder = new InputButton_Key(KeyCode.None);
			startButton = new InputButton_Key(KeyCode.None);
			selectButton = new InputButton_Key(KeyCode.None);
			aButton = new InputButton_Key(KeyCode.None);
			bButton = new InputButton_Key(KeyCode.None);
			xButton = new InputButton_Key(KeyCode.None);
			yButton = new InputButton_Key(KeyCode.None);
			dPadLeft = new InputButton_Key(KeyCode.None);
			dPadRight = new InputButton_Key(KeyCode.None);
			dPadUp = new InputButton_Key(KeyCode.None);
			dPadDown = new InputButton_Key(KeyCode.None);
		}
	}
	
	/// <summary>
	/// Registers the plugin axes and buttons under the exact names that ReadJoystickStates_Moga and
	/// ReadButtonState_Moga query.
	/// </summary>
	private void InitializeMogaInput()
	{
		_initializedMogaInputs = true;
		
		MogaInput.RegisterInputAxis("Horizontal", MogaInput.Axis.X);
		MogaInput.RegisterInputAxis("Vertical", MogaInput.Axis.Y);
		MogaInput.RegisterInputAxis("LookHorizontal", MogaInput.Axis.Rz);
		MogaInput.RegisterInputAxis("LookVertical", MogaInput.Axis.Distance);
		MogaInput.RegisterInputButton("A", MogaInput.Control.A);
		MogaInput.RegisterInputButton("B", MogaInput.Control.B);
		MogaInput.RegisterInputButton("X", MogaInput.Control.X);
		MogaInput.RegisterInputButton("Y", MogaInput.Control.Y);
		MogaInput.RegisterInputButton("LB", MogaInput.Control.LeftBumper);
		MogaInput.RegisterInputButton("RB", MogaInput.Control.RightBumper);
		MogaInput.RegisterInputButton("LT", MogaInput.Control.LeftTrigger);
		MogaInput.RegisterInputButton("RT", MogaInput.Control.RightTrigger);
		MogaInput.RegisterInputButton("L3", MogaInput.Control.LeftStick);
		MogaInput.RegisterInputButton("R3", MogaInput.Control.RightStick);
		MogaInput.RegisterInputButton("Start", MogaInput.Control.Start);
		MogaInput.RegisterInputButton("Select", MogaInput.Control.Select);
		MogaInput.RegisterInputButton("DU", MogaInput.Control.DirectionUp);
		MogaInput.RegisterInputButton("DD", MogaInput.Control.DirectionDown);
		MogaInput.RegisterInputButton("DL", MogaInput.Control.DirectionLeft);
		MogaInput.RegisterInputButton("DR", MogaInput.Control.DirectionRight);
	}
	
	/// <summary>
	/// Per-frame entry point, called from outside this class. The order is fixed: timing,
	/// controller detection, reading states, the idle timer, then dispatch. Reading always happens,
	/// so one input can reset the idle timer and be dispatched in the same frame. Any exception is
	/// caught and discarded, which ends that frame's handling.
	/// </summary>
	public void Tick()
	{
		try
		{
			// Refreshes realTimeDelta, which both the poll timer in UpdateJoysticks and the idle
			// timer below add up.
			UpdateRealTimeDelta();
			
			//Update Joystick Types
			UpdateJoysticks();
			
			//Read inputs
			if(_controllerType == ControllerType.MOGA)
			{
				//if you don't have a connection to the MOGA controller, try to reconnect if the controller is still present
				if(MogaInput.GetControllerState() != MogaController.CONTROLLER_STATE_CONNECTED)
				{
					// With MOGA selected but disconnected, the first stored joystick name is
					// passed to IdentifyController and MapControllerButtons runs; with no stored
					// names the type falls to NONE. Either way no input is read this frame.
					if(_joystickNames != null && _joystickNames.Length > 0)
					{
						IdentifyController(_joystickNames[0]);
						MapControllerButtons();
					}
					else
						_controllerType = ControllerType.NONE;
					return;
				}
				
				//Initialize MOGA inputs
				if(!_initializedMogaInputs)
					InitializeMogaInput();
				
				// MOGA input goes through the plugin rather than through the InputButton objects'
				// UpdateState.
				ReadJoystickStates_Moga();
				ReadButtonState_Moga();
			}
			else
			{	
				// These reads also reset _lastControllerInputTime to 0 for any stick beyond 0.1 or
				// any held button.
				ReadJoystickStates_Standard();
				ReadButtonStates_Standard();
			}
			
			//Handle the input
			if(_lastControllerInputTime < 10f)
			{
				//this means that touch input will override the controller control
				if(Input.touchCount > 0)
				{
					// Touch takes control back. The timer jumps past 10 so ControllerIsActive
					// turns false, and the flush leaves every button UP.
					_lastControllerInputTime = 11f;
					FlushControllerInput();
					return;
				}
				// Example: a last input 9.98 seconds ago plus a 0.03 second frame reaches 10.01,
				// so the controller goes idle and the buttons are flushed.
				_lastControllerInputTime += realTimeDelta;
				if(_lastControllerInputTime >= 10f)
				{
					FlushControllerInput();
					return;
				}
			}
			else
				return;
			
			// When input is blocked, the intro is playing or a level is loading, states have still
			// been read but nothing is dispatched.
			if(!_blockInput && !GameStartMenu.introPlaying && Application.isLoadingLevel == false)
			{
				// GameManager.IsBusy suppresses input only after the game has started; the start
				// screen ignores it.
				if(!GameManager.IsBusy || !_gameStarted)
				{
					//Cutscene, game does not respond to input
					if(InputManager.OverlayActive())
					{
						//dequeue abilities in case they queued any during the black bars
						if(ActorManager.Player.AbilityIsQueued())
							ActorManager.Player.DequeueAbility();
						
						// During an overlay only an any-key notice reaches the cutscene HUD, read
						// from the plugin or from Unity's Input to match the controller.
						if(_controllerType == ControllerType.MOGA)
						{
							if(MogaInput.anyKeyDown)
								InterfaceManager.GetInstance().cutSceneHUD.OnAnyInput();
						}
						else
						{
							if(Input.anyKeyDown)
								InterfaceManager.GetInstance().cutSceneHUD.OnAnyInput();
						}
						return;
					}
					else if(!_gameStarted)
					{
						if(Application.loadedLevel == Constants.MAIN_MENU_SCENE)
						{
							HandleInput_GameStartMenu();
						}
						return;
					}
					
					// With no menu open the input drives gameplay; any open menu takes all
					// controller input instead.
					if(InterfaceManager.GetInstance().currentMenuType == InterfaceManager.MenuType.None)
					{
						//Gameplay, handle player input
						HandleInput_Game();
					}
					else
					{
						//Handle menu input
						HandleInput_Menu();
					}
				}
			}
		}
		catch(System.Exception)
		{
		}
	}
	
	/// <summary>
	/// Coroutine started when an informative dialog opens. It waits two frames, saves the current
	/// selection as the one to restore on close, then selects InformativeMenu's default control.
	/// </summary>
	IEnumerator SetInformativeButton()
	{
		yield return null;
		yield return null;
		_backButton = _currentlySelectedButton;
		SetCurrentButton(InformativeMenu.GetDefaultControl());
	}
	
	#region input handling
	/// <summary>
	/// Fills both stick readings from raw axes for mapped controllers. NONE and UNSUPPORTED get
	/// zero readings, so no stick movement reaches the player. Example: a raw left stick of (0.6,
	/// 0.8) gives currentDistance 1.0 and direction (-0.6, 0, 0.8).
	/// </summary>
	private void ReadJoystickStates_Standard()
	{
		if(_controllerType != ControllerType.NONE && _controllerType != ControllerType.UNSUPPORTED)
		{
			//Read in the joystick value
			Vector2 joystickValueL = new Vector2(Input.GetAxisRaw("Joy1 Axis 1"), Input.GetAxisRaw("Joy1 Axis 2"));			
			_joyDataL.direction = new Vector3(-joystickValueL.x, 0.0f, joystickValueL.y).normalized;
			_joyDataL.currentDistance = joystickValueL.magnitude;
			// The left stick's maxDistance is 0.8 and the right stick's is 1; the zero branch
			// below uses 0 and 1.
			_joyDataL.maxDistance = 0.8f;
			
			//Read in the joystick value
			Vector2 joystickValueR = new Vector2(-Input.GetAxisRaw(_rightAxisX), Input.GetAxisRaw(_rightAxisY));			
			// Right-stick x is negated here too, and the Vector2 becomes a Vector3 with z 0.
			_joyDataR.direction = joystickValueR.normalized;
			_joyDataR.currentDistance = joystickValueR.magnitude;
			_joyDataR.maxDistance = 1f;
		}
		else
		{
			_joyDataL.direction = Vector3.zero;
			_joyDataL.currentDistance = 0f;
			_joyDataL.maxDistance = 0f;
			
			_joyDataR.direction = Vector3.zero;
			_joyDataR.currentDistance = 0f;
			_joyDataR.maxDistance = 1f;
		}
		
		// 0.1 is the dead zone used throughout; smaller readings neither mark the controller
		// active nor navigate menus.
		if(_joyDataR.currentDistance > 0.1f || _joyDataL.currentDistance > 0.1f)
			_lastControllerInputTime = 0f;
	}
	
	/// <summary>
	/// Same mapping as ReadJoystickStates_Standard, but it reads the plugin axes registered in
	/// InitializeMogaInput and does not check the controller type.
	/// </summary>
	private void ReadJoystickStates_Moga()
	{
		//Read in the joystick value
		Vector2 joystickValueL = new Vector2(MogaInput.GetAxis("Horizontal"), MogaInput.GetAxis("Vertical"));			
		_joyDataL.direction = new Vector3(-joystickValueL.x, 0.0f, joystickValueL.y).normalized;
		_joyDataL.currentDistance = joystickValueL.magnitude;
		_joyDataL.maxDistance = 0.8f;
		
		//Read in the joystick value
		Vector2 joystickValueR = new Vector2(-MogaInput.GetAxis("LookHorizontal"), MogaInput.GetAxis("LookVertical"));			
		_joyDataR.direction = joystickValueR.normalized;
		_joyDataR.currentDistance = joystickValueR.magnitude;
		_joyDataR.maxDistance = 1f;
		
		//reset controller input timer
		if(_joyDataR.currentDistance > 0.1f || _joyDataL.currentDistance > 0.1f)
			_lastControllerInputTime = 0;
	}
	
	/// <summary>
	/// Each button advances its own ButtonState from its key or axis binding; the order of these
	/// calls has no effect.
	/// </summary>
	private void ReadButtonStates_Standard()
	{
		//updates the state on whether the input is pressed this frame or not this frame, etc
		leftStick.UpdateState();
		rightStick.UpdateState();
		rightTrigger.UpdateState();
		leftTrigger.UpdateState();
		rightShoulder.UpdateState();
		leftShoulder.UpdateState();
		startButton.UpdateState();
		selectButton.UpdateState();
		aButton.UpdateState();
		bButton.UpdateState();
		xButton.UpdateState();
		yButton.UpdateState();
		dPadLeft.UpdateState();
		dPadRight.UpdateState();
		dPadUp.UpdateState();
		dPadDown.UpdateState();
	}
	
	/// <summary>
	/// Advances the same ButtonState machine as InputButton_Key.UpdateState for each of the sixteen
	/// buttons, but from plugin button state, writing currentState directly. The blocks differ only
	/// in the button and the plugin name, so any change to the machine must be made in every block
	/// and in both InputButton subclasses.
	/// </summary>
	private void ReadButtonState_Moga()
	{
		//LEFT STICK
		if(MogaInput.GetButton("L3"))
		{
			// Any held button marks the controller active.
			_lastControllerInputTime = 0f;
			// UP or RELEASED becomes PRESSED, PRESSED becomes DOWN, and DOWN stays DOWN while the
			// button is held.
			if(leftStick.currentState == ButtonState.UP || leftStick.currentState == ButtonState.RELEASED)
				leftStick.currentState = ButtonState.PRESSED;
			else if(leftStick.currentState == ButtonState.PRESSED)
				leftStick.currentState = ButtonState.DOWN;
		}
		else if(leftStick.currentState == ButtonState.PRESSED || leftStick.currentState == ButtonState.DOWN)
			leftStick.currentState = ButtonState.RELEASED;
		else if(leftStick.currentState == ButtonState.RELEASED)
			leftStick.currentState = ButtonState.UP;
		
		//RIGHT STICK
		if(MogaInput.GetButton("R3"))
		{
			_lastControllerInputTime = 0f;
			if(rightStick.currentState == ButtonState.UP || rightStick.currentState == ButtonState.RELEASED)
				rightStick.currentState = ButtonState.PRESSED;
			else if(rightStick.currentState == ButtonState.PRESSED)
				rightStick.currentState = ButtonState.DOWN;
		}
		else if(rightStick.currentState == ButtonState.PRESSED || rightStick.currentState == ButtonState.DOWN)
			rightStick.currentState = ButtonState.RELEASED;
		else if(rightStick.currentState == ButtonState.RELEASED)
			rightStick.currentState = ButtonState.UP;
		
		//RIGHT TRIGGER
		if(MogaInput.GetButton("RT"))
		{
			_lastControllerInputTime = 0f;
			if(rightTrigger.currentState == ButtonState.UP || rightTrigger.currentState == ButtonState.RELEASED)
				rightTrigger.currentState = ButtonState.PRESSED;
			else if(rightTrigger.currentState == ButtonState.PRESSED)
				rightTrigger.currentState = ButtonState.DOWN;
		}
		else if(rightTrigger.currentState == ButtonState.PRESSED || rightTrigger.currentState == ButtonState.DOWN)
			rightTrigger.currentState = ButtonState.RELEASED;
		else if(rightTrigger.currentState == ButtonState.RELEASED)
			rightTrigger.currentState = ButtonState.UP;
		
		//LEFT TRIGGER
		if(MogaInput.GetButton("LT"))
		{
			_lastControllerInputTime = 0f;
			if(leftTrigger.currentState == ButtonState.UP || leftTrigger.currentState == ButtonState.RELEASED)
				leftTrigger.currentState = ButtonState.PRESSED;
			else if(leftTrigger.currentState == ButtonState.PRESSED)
				leftTrigger.currentState = ButtonState.DOWN;
		}
		else if(leftTrigger.currentState == ButtonState.PRESSED || leftTrigger.currentState == ButtonState.DOWN)
			leftTrigger.currentState = ButtonState.RELEASED;
		else if(leftTrigger.currentState == ButtonState.RELEASED)
			leftTrigger.currentState = ButtonState.UP;
		
		//RIGHT SHOULDER
		if(MogaInput.GetButton("RB"))
		{
			_lastControllerInputTime = 0f;
			if(rightShoulder.currentState == ButtonState.RELEASED || rightShoulder.currentState == ButtonState.UP)
				rightShoulder.currentState = ButtonState.PRESSED;
			else if(rightShoulder.currentState == ButtonState.PRESSED)
				rightShoulder.currentState = ButtonState.DOWN;
		}
		else if(rightShoulder.currentState == ButtonState.DOWN || rightShoulder.currentState == ButtonState.PRESSED)
			rightShoulder.currentState = ButtonState.RELEASED;
		else if(rightShoulder.currentState == ButtonState.RELEASED)
			rightShoulder.currentState = ButtonState.UP;
		
		//LEFT SHOULDER
		if(MogaInput.GetButton("LB"))
		{
			_lastControllerInputTime = 0f;
			if(leftShoulder.currentState == ButtonState.RELEASED || leftShoulder.currentState == ButtonState.UP)
				leftShoulder.currentState = ButtonState.PRESSED;
			else if(leftShoulder.currentState == ButtonState.PRESSED)
				leftShoulder.currentState = ButtonState.DOWN;
		}
		else if(leftShoulder.currentState == ButtonState.DOWN || leftShoulder.currentState == ButtonState.PRESSED)
			leftShoulder.currentState = ButtonState.RELEASED;
		else if(leftShoulder.currentState == ButtonState.RELEASED)
			leftShoulder.currentState = ButtonState.UP;
		
		//SELECT
		if(MogaInput.GetButton("Select"))
		{
			_lastControllerInputTime = 0f;
			if(selectButton.currentState == ButtonState.RELEASED || selectButton.currentState == ButtonState.UP)
				selectButton.currentState = ButtonState.PRESSED;
			else if(selectButton.currentState == ButtonState.PRESSED)
				selectButton.currentState = ButtonState.DOWN;
		}
		else if(selectButton.currentState == ButtonState.PRESSED || selectButton.currentState == ButtonState.DOWN)
			selectButton.currentState = ButtonState.RELEASED;
		else if(selectButton.currentState == ButtonState.RELEASED)
			selectButton.currentState = ButtonState.UP;
		
		//START
		if(MogaInput.GetButton("Start"))
		{
			_lastControllerInputTime = 0f;
			if(startButton.currentState == ButtonState.RELEASED || startButton.currentState == ButtonState.UP)
				startButton.currentState = ButtonState.PRESSED;
			else if(startButton.currentState == ButtonState.PRESSED)
				startButton.currentState = ButtonState.DOWN;
		}
		else if(startButton.currentState == ButtonState.PRESSED || startButton.currentState == ButtonState.DOWN)
			startButton.currentState = ButtonState.RELEASED;
		else if(startButton.currentState == ButtonState.RELEASED)
			startButton.currentState = ButtonState.UP;
		
		//A BUTTON
		if(MogaInput.GetButton("A"))
		{
			_lastControllerInputTime = 0f;
			if(aButton.currentState == ButtonState.RELEASED || aButton.currentState == ButtonState.UP)
				aButton.currentState = ButtonState.PRESSED;
			else if(aButton.currentState == ButtonState.PRESSED)
				aButton.currentState = ButtonState.DOWN;
		}
		else if(aButton.currentState == ButtonState.DOWN || aButton.currentState == ButtonState.PRESSED)
			aButton.currentState = ButtonState.RELEASED;
		else if(aButton.currentState == ButtonState.RELEASED)
			aButton.currentState = ButtonState.UP;
		
		//B BUTTON
		if(MogaInput.GetButton("B"))
		{
			_lastControllerInputTime = 0f;
			if(bButton.currentState == ButtonState.RELEASED || bButton.currentState == ButtonState.UP)
				bButton.currentState = ButtonState.PRESSED;
			else if(bButton.currentState == ButtonState.PRESSED)
				bButton.currentState = ButtonState.DOWN;
		}
		else if(bButton.currentState == ButtonState.DOWN || bButton.currentState == ButtonState.PRESSED)
			bButton.currentState = ButtonState.RELEASED;
		else if(bButton.currentState == ButtonState.RELEASED)
			bButton.currentState = ButtonState.UP;
		
		//X BUTTON
		if(MogaInput.GetButton("X"))
		{
			_lastControllerInputTime = 0f;
			if(xButton.currentState == ButtonState.RELEASED || xButton.currentState == ButtonState.UP)
				xButton.currentState = ButtonState.PRESSED;
			else if(xButton.currentState == ButtonState.PRESSED)
				xButton.currentState = ButtonState.DOWN;
		}
		else if(xButton.currentState == ButtonState.DOWN || xButton.currentState == ButtonState.PRESSED)
			xButton.currentState = ButtonState.RELEASED;
		else if(xButton.currentState == ButtonState.RELEASED)
			xButton.currentState = ButtonState.UP;
		
		//Y BUTTON
		if(MogaInput.GetButton("Y"))
		{
			_lastControllerInputTime = 0f;
			if(yButton.currentState == ButtonState.RELEASED || yButton.currentState == ButtonState.UP)
				yButton.currentState = ButtonState.PRESSED;
			else if(yButton.currentState == ButtonState.PRESSED)
				yButton.currentState = ButtonState.DOWN;
		}
		else if(yButton.currentState == ButtonState.DOWN || yButton.currentState == ButtonState.PRESSED)
			yButton.currentState = ButtonState.RELEASED;
		else if(yButton.currentState == ButtonState.RELEASED)
			yButton.currentState = ButtonState.UP;
		
		//D-PAD LEFT
		if(MogaInput.GetButton("DL"))
		{
			_lastControllerInputTime = 0f;
			if(dPadLeft.currentState == ButtonState.RELEASED || dPadLeft.currentState == ButtonState.UP)
				dPadLeft.currentState = ButtonState.PRESSED;
			else if(dPadLeft.currentState == ButtonState.PRESSED)
				dPadLeft.currentState = ButtonState.DOWN;
		}
		else if(dPadLeft.currentState == ButtonState.PRESSED || dPadLeft.currentState == ButtonState.DOWN)
			dPadLeft.currentState = ButtonState.RELEASED;
		else if(dPadLeft.currentState == ButtonState.RELEASED)
			dPadLeft.currentState = ButtonState.UP;
		
		//D-PAD RIGHT
		if(MogaInput.GetButton("DR"))
		{
			_lastControllerInputTime = 0f;
			if(dPadRight.currentState == ButtonState.RELEASED || dPadRight.currentState == ButtonState.UP)
				dPadRight.currentState = ButtonState.PRESSED;
			else if(dPadRight.currentState == ButtonState.PRESSED)
				dPadRight.currentState = ButtonState.DOWN;
		}
		else if(dPadRight.currentState == ButtonState.PRESSED || dPadRight.currentState == ButtonState.DOWN)
			dPadRight.currentState = ButtonState.RELEASED;
		else if(dPadRight.currentState == ButtonState.RELEASED)
			dPadRight.currentState = ButtonState.UP;
		
		//D-PAD UP
		if(MogaInput.GetButton("DU"))
		{
			_lastControllerInputTime = 0f;
			if(dPadUp.currentState == ButtonState.RELEASED || dPadUp.currentState == ButtonState.UP)
				dPadUp.currentState = ButtonState.PRESSED;
			else if(dPadUp.currentState == ButtonState.PRESSED)
				dPadUp.currentState = ButtonState.DOWN;
		}
		else if(dPadUp.currentState == ButtonState.PRESSED || dPadUp.currentState == ButtonState.DOWN)
			dPadUp.currentState = ButtonState.RELEASED;
		else if(dPadUp.currentState == ButtonState.RELEASED)
			dPadUp.currentState = ButtonState.UP;
		
		//D-PAD DOWN
		if(MogaInput.GetButton("DD"))
		{
			_lastControllerInputTime = 0f;
			if(dPadDown.currentState == ButtonState.RELEASED || dPadDown.currentState == ButtonState.UP)
				dPadDown.currentState = ButtonState.PRESSED;
			else if(dPadDown.currentState == ButtonState.PRESSED)
				dPadDown.currentState = ButtonState.DOWN;
		}
		else if(dPadDown.currentState == ButtonState.PRESSED || dPadDown.currentState == ButtonState.DOWN)
			dPadDown.currentState = ButtonState.RELEASED;
		else if(dPadDown.currentState == ButtonState.RELEASED)
			dPadDown.currentState = ButtonState.UP;
	}
	
	/// <summary>
	/// Start-screen navigation. It handles the left stick, A, B and the d-pad like the menu path,
	/// but without sliders, tabs or vendor keys. B cancels an open confirmation, otherwise closes
	/// an open informative dialog, otherwise runs menuCloseAction.
	/// </summary>
	private void HandleInput_GameStartMenu()
	{
		//Check to see if the player is using the joystick to select
		if(_joyDataL.currentDistance > 0.1f)
		{
			// Navigation happens only on the frame the stick leaves the dead zone. The step uses
			// the scaled direction, so GetControlInDirection receives both the stick's angle and
			// its strength.
			if(_joyLRelease)
			{
				if(_currentlySelectedButton != null)
				{
					SetCurrentButton(_currentlySelectedButton.GetControlInDirection(_joyDataL.currentDistance * _joyDataL.direction));
					DragToCurrent();
				}
			}			
			_joyLRelease = false;
		}
		else
			_joyLRelease = true;
		
		// A sends OnClick on release, and only when the selected control's GameObject is active.
		if(aButton.currentState == ButtonState.RELEASED)
		{
			if(_currentlySelectedButton != null && NGUITools.GetActive(_currentlySelectedButton.gameObject))
				_currentlySelectedButton.SendMessage("OnClick");
		}
		
		if(bButton.currentState == ButtonState.RELEASED)
		{
			if(ConfirmationMenu.Instance != null && ConfirmationMenu.Instance.isOpen)
				ConfirmationMenu.Instance.Cancel();
			else if(InformativeMenu.Instance != null && InformativeMenu.Instance.isOpen)
				InformativeMenu.Instance.Close();
			else if(menuCloseAction != null)
				menuCloseAction();
		}
		
		//Check for DPad controls
		if(dPadLeft.currentState == ButtonState.RELEASED && _currentlySelectedButton != null)
		{
			// Left maps to +x because stick directions negate x: a stick pushed fully left (raw x
			// -1) yields direction (1, 0, 0), the same vector. Likewise up maps to z -1 and down
			// to z +1, the signs that a raw y of -1 and +1 produce.
			SetCurrentButton(_currentlySelectedButton.GetControlInDirection(1f * Vector3.right));
			DragToCurrent();
		}
		if(dPadRight.currentState == ButtonState.RELEASED && _currentlySelectedButton != null)
		{
			SetCurrentButton(_currentlySelectedButton.GetControlInDirection(1f * -Vector3.right));
			DragToCurrent();
		}
		if(dPadUp.currentState == ButtonState.RELEASED && _currentlySelectedButton != null)
		{
			SetCurrentButton(_currentlySelectedButton.GetControlInDirection(1f * new Vector3(0,0,-1)));
			DragToCurrent();
		}
		if(dPadDown.currentState == ButtonState.RELEASED && _currentlySelectedButton != null)
		{
			SetCurrentButton(_currentlySelectedButton.GetControlInDirection(1f * new Vector3(0,0,1)));
			DragToCurrent();
		}
	}
	
	/// <summary>
	/// Menu dispatch, in this order: clear held abilities, stick navigation and sliders,
	/// right-stick view control, A, B, the d-pad, then menu-specific buttons. Those menu-specific
	/// buttons are skipped while a confirmation or informative dialog is open.
	/// </summary>
	private void HandleInput_Menu()
	{
		// Abilities still held when a menu opened are forgotten and dequeued, so none stays queued
		// behind the menu.
		if(_abilityButtonsDown.Count > 0)
		{
			_abilityButtonsDown.Clear();
			ActorManager.Player.DequeueAbility();
		}
		
		//Check to see if the player is using the joystick to select
		if(_joyDataL.currentDistance > 0.1f)
		{
			if(_joyLRelease)
			{
				if(_currentlySelectedButton != null)
				{
					SetCurrentButton(_currentlySelectedButton.GetControlInDirection(_joyDataL.currentDistance * _joyDataL.direction));
					DragToCurrent();
				}
			}			
			
			//Options Menu Slider
			if(InterfaceManager.GetInstance().currentMenuType == InterfaceManager.MenuType.Options)
			{
				// Sliders change on every frame the stick is outside the dead zone, not once per
				// push. direction.x is the negated raw x, so pushing right gives sign -1, which
				// divided by -50 is +0.02 per frame; pushing left gives -0.02.
				if(_currentlySelectedButton != null && _currentlySelectedButton.GetComponent<UISlider>() != null)
					_currentlySelectedButton.GetComponent<UISlider>().sliderValue = _currentlySelectedButton.GetComponent<UISlider>().sliderValue + (Mathf.Sign(_joyDataL.direction.x) / -50);
			}
			
			_joyLRelease = false;
		}
		else
			_joyLRelease = true;
		
		// The right stick has no edge detection. It acts every frame while outside the dead zone,
		// and only in the map, main menu and equipment menus.
		if(_joyDataR.currentDistance > 0.1f)
		{
			if(InterfaceManager.GetInstance().currentMenuType == InterfaceManager.MenuType.Map)
			{
				// The map drag scales the stick vector by 4, a length of 4 per frame at full
				// deflection.
				MinimapCamera.GetInstance().DragCamera((_joyDataR.direction * _joyDataR.currentDistance)*4f);
			}
			else if(InterfaceManager.GetInstance().currentMenuType == InterfaceManager.MenuType.MainMenu)
			{
				// Right-stick y becomes scrolling: y 1 scrolls by -0.05 per frame.
				InterfaceManager.GetInstance().mainMenu.statsDraggablePanel.Scroll((_joyDataR.direction * _joyDataR.currentDistance).y*-0.05f);
			}
			else if (InterfaceManager.GetInstance().currentMenuType == InterfaceManager.MenuType.Equipment) {
					Transform spinner = InterfaceManager.GetInstance().equipmentMenu.paperDoll.anim.transform;
					// Rotates the paper doll about the vertical axis by up to 5 degrees per frame,
					// with the sign taken from direction.x.
					spinner.localRotation = Quaternion.Euler(0.0f, 5.0f * _joyDataR.direction.x, 0.0f) * spinner.localRotation;
			}
		}
		
		//A BUTTON (CONFIRM/ACCEPT)
			if(aButton.currentState == ButtonState.RELEASED)
		{
			// Same guarded click as on the start screen.
			if(_currentlySelectedButton != null && NGUITools.GetActive(_currentlySelectedButton.gameObject))
				_currentlySelectedButton.SendMessage("OnClick");
		}

		//B BUTTON (CANCEL/BACK)
		if(bButton.currentState == ButtonState.RELEASED)
		{
			// While a dialog is open, B only dismisses it. Otherwise the menu closes only when no
			// dialog is pending (_canClose), the current menu allows closing, and a close action
			// exists.
			if(InterfaceManager.genericMenuIsOpen)
			{
				if(ConfirmationMenu.Instance != null && ConfirmationMenu.Instance.isOpen)
					ConfirmationMenu.Instance.Cancel();
				else if(InformativeMenu.Instance != null && InformativeMenu.Instance.isOpen)
					InformativeMenu.Instance.Close();
			}
			else if(_canClose && InterfaceManager.GetInstance().currentMenu != null && InterfaceManager.GetInstance().currentMenu.canCloseMenu && menuCloseAction != null)
				menuCloseAction();
		}

		//Check for DPad controls
		if(dPadLeft.currentState == ButtonState.RELEASED )
		{
			// In the MiniQuest menu, d-pad left closes every menu instead of navigating.
			if(InterfaceManager.GetInstance().currentMenuType == InterfaceManager.MenuType.MiniQuest)
			{
				InterfaceManager.GetInstance().ClearMenuStack();
			}
			else if(_currentlySelectedButton != null)
			{
				SetCurrentButton(_currentlySelectedButton.GetControlInDirection(1f * Vector3.right));
				DragToCurrent();
			}
		}
		if(dPadRight.currentState == ButtonState.RELEASED && _currentlySelectedButton != null)
		{
			SetCurrentButton(_currentlySelectedButton.GetControlInDirection(1f * -Vector3.right));
			DragToCurrent();
		}
		if(dPadUp.currentState == ButtonState.RELEASED && _currentlySelectedButton != null)
		{
			SetCurrentButton(_currentlySelectedButton.GetControlInDirection(1f * new Vector3(0,0,-1)));
			DragToCurrent();
		}
		if(dPadDown.currentState == ButtonState.RELEASED && _currentlySelectedButton != null)
		{
			SetCurrentButton(_currentlySelectedButton.GetControlInDirection(1f * new Vector3(0,0,1)));
			DragToCurrent();
		}
		
		//the rest of the input should only matter if you're not looking at a generic menu
		if(InterfaceManager.genericMenuIsOpen)
			return;
		
		//X BUTTON
		if(xButton.currentState == ButtonState.RELEASED && InterfaceManager.GetInstance().currentMenuType == InterfaceManager.MenuType.Vendor_Merchant)
		{
			// X sells everything at the merchant. Y below locks the item under the selection when
			// the selection is a UIButtonMessenger whose target has a VendorWidget_Merchant.
			InterfaceManager.GetInstance().vendorMenu_Merchant.SellAll();
		}
		//Y BUTTON
		if(yButton.currentState == ButtonState.RELEASED && InterfaceManager.GetInstance().currentMenuType == InterfaceManager.MenuType.Vendor_Merchant && _currentlySelectedButton is UIButtonMessenger)
		{
			VendorWidget_Merchant widget = (_currentlySelectedButton as UIButtonMessenger).target.GetComponent<VendorWidget_Merchant>();
			if(widget)
			{
				widget.Lock();
			}
		}
		
		//LEFT SHOULDER
		if(leftShoulder.currentState == ButtonState.RELEASED)
		{
			// Passing true steps to the left neighbour tab. In the main menu and the death menu
			// the selection then steps in +x, which is leftward under this class's convention.
			ChangeCategory(true);
			
			//Change the current selected button to the first button of the new tab
			if(_currentlySelectedButton != null)
			{
				if(InterfaceManager.GetInstance().currentMenuType == InterfaceManager.MenuType.MainMenu || InterfaceManager.GetInstance().currentMenuType == InterfaceManager.MenuType.Death)
				{
					SetCurrentButton(_currentlySelectedButton.GetControlInDirection(Vector3.right));
				}
			}
		}
		
		//RIGHT SHOULDER
		if(rightShoulder.currentState == ButtonState.RELEASED)
		{
			// Mirror of the left shoulder: it steps to the right neighbour tab, then the selection
			// steps in -x.
			ChangeCategory(false);
		
			//Change the current selected button to the first button of the new tab
			if(_currentlySelectedButton != null)
			{
				if(InterfaceManager.GetInstance().currentMenuType == InterfaceManager.MenuType.MainMenu || InterfaceManager.GetInstance().currentMenuType == InterfaceManager.MenuType.Death)
		    	{
					SetCurrentButton(_currentlySelectedButton.GetControlInDirection(Vector3.left));
				}
			}
		}
		
		//LEFT TRIGGER
		if(leftTrigger.currentState == ButtonState.RELEASED
			&& InterfaceManager.GetInstance().currentMenuType == InterfaceManager.MenuType.Vendor_Blacksmith
			&& InterfaceManager.GetInstance().vendorMenu_Blacksmith.CurrentSlotFilter == VendorMenu_Blacksmith.ReforgeType.Gems)
		{
			// The triggers switch gem tabs only in the blacksmith, and only while its slot filter
			// is on gems.
			InterfaceManager.GetInstance().vendorMenu_Blacksmith.ToggleGemTab(true);
		}
		
		//RIGHT TRIGGER
		if(rightTrigger.currentState == ButtonState.RELEASED 
			&& InterfaceManager.GetInstance().currentMenuType == InterfaceManager.MenuType.Vendor_Blacksmith
			&& InterfaceManager.GetInstance().vendorMenu_Blacksmith.CurrentSlotFilter == VendorMenu_Blacksmith.ReforgeType.Gems)
		{
			InterfaceManager.GetInstance().vendorMenu_Blacksmith.ToggleGemTab(false);
		}

		//RS/LS
		if( (rightStick.currentState == ButtonState.RELEASED || leftStick.currentState == ButtonState.RELEASED) 
			&& InterfaceManager.GetInstance().currentMenu != null)
		{
			// Either stick click sends Info to the open menu; a menu without that method ignores
			// it.
			InterfaceManager.GetInstance().currentMenu.SendMessage("Info", SendMessageOptions.DontRequireReceiver);
		}
		//START (back button on ouya)
		if(selectButton.currentState == ButtonState.RELEASED
			&& !disableMainMenu
			&& InterfaceManager.GetInstance().currentMenuType  == InterfaceManager.MenuType.MainMenu
			&& InterfaceManager.GetInstance().mainMenu.canCloseMenu)
		{
			// From the main menu, select closes every menu, and start below does the same from the
			// map. HandleInput_Game opens these two menus with the opposite buttons.
			InterfaceManager.GetInstance().ClearMenuStack();
			HideHighlight();
		}
		
		//SELECT (options button on ouya)
		if(startButton.currentState == ButtonState.RELEASED
			&& !disableMapMenu
			&& InterfaceManager.GetInstance().currentMenuType == InterfaceManager.MenuType.Map)
		{
			InterfaceManager.GetInstance().ClearMenuStack();
			HideHighlight();
		}
	}
	
	/// <summary>
	/// Gameplay dispatch: movement from the left stick, held ability buttons, A to interact,
	/// shoulders for consumables and potions, then buttons that open menus or portal out. Each
	/// feature is gated by its HUD unlock flag.
	/// </summary>
	private void HandleInput_Game()
	{
		// Movement parameters are fed every frame, including a zero reading, unless a cutscene is
		// active or the HUD joystick is disabled.
		if(!CutSceneManager.HasActiveCutScene && InterfaceManager.GetInstance().HUD.Joystick.IsEnabled)
		{
			//Set the player's movement params
			ActorManager.Player.SetMoveParams(_joyDataL);
		}
		
		// Abilities enter the held list on PRESSED and leave on RELEASED, so each press adds
		// exactly one entry; Remove drops the first matching entry.
		if(InterfaceManager.GetInstance().HUD.BasicAttackUnlocked)
		{
			//RIGHT TRIGGER
			if(rightTrigger.currentState == ButtonState.PRESSED)
				_abilityButtonsDown.Add(0);
			else if(rightTrigger.currentState == ButtonState.RELEASED)
				_abilityButtonsDown.Remove(0);
		}
		
		if(InterfaceManager.GetInstance().HUD.AbilitiesUnlocked)
		{
			//X BUTTON
			if(xButton.currentState == ButtonState.PRESSED)
				_abilityButtonsDown.Add(1);
			else if(xButton.currentState == ButtonState.RELEASED)
				_abilityButtonsDown.Remove(1);
			
			//B BUTTON
			if(bButton.currentState == ButtonState.PRESSED)
				_abilityButtonsDown.Add(2);
			else if(bButton.currentState == ButtonState.RELEASED)
				_abilityButtonsDown.Remove(2);
			
			//Y BUTTON
			if(yButton.currentState == ButtonState.PRESSED)
				_abilityButtonsDown.Add(3);
			else if(yButton.currentState == ButtonState.RELEASED)
				_abilityButtonsDown.Remove(3);
		}
		
		// The most recently pressed held button wins. Example: holding X gives [1]; then holding B
		// gives [1, 2] and queues 2; releasing B leaves [1] and queues 1 again; releasing X leaves
		// [] and dequeues.
		int heldCount = _abilityButtonsDown.Count;
		if(heldCount > 0)
		{
			// An ability is queued only when it is not already queued, so holding a button does
			// not requeue it every frame.
			if(!ActorManager.Player.AbilityIsQueued(_abilityButtonsDown[heldCount - 1]))
				ActorManager.Player.QueueAbility(_abilityButtonsDown[heldCount - 1]);
		}
		else
		{
			ActorManager.Player.DequeueAbility();
		}
		
		//A BUTTON (Last resort, for interaction with the world, NPCs, world loot)
		if(aButton.currentState == ButtonState.RELEASED)
		{
			// A interacts with the nearest qualifying object within 6 units of the player.
			// Colliders are sorted by distance, and the first one whose hierarchy holds any of the
			// five components gets OnClick, which ends the search.
			Collider[] nearbyObjects = Physics.OverlapSphere(ActorManager.Player.transform.position, 6.0f);
			nearbyObjects = SoldaTia.SortItemsByDistance(nearbyObjects, ActorManager.Player.transform.position);
			for(int index = 0; index < nearbyObjects.Length; index++)
			{
				if(nearbyObjects[index].GetComponentInChildren<Waypoint>() != null
					|| nearbyObjects[index].GetComponentInChildren<InteractableActor>() != null
					|| nearbyObjects[index].GetComponentInChildren<TreasureChestReceiver>() != null
					|| nearbyObjects[index].GetComponentInChildren<LootDropMessenger>() != null
					|| nearbyObjects[index].GetComponentInChildren<CompleteQuest_OnClick>() != null)
				{
					nearbyObjects[index].SendMessage("OnClick");
					break;
				}
			}
		}
		
		//LEFT SHOULDER (Consumables)
		if(leftShoulder.currentState == ButtonState.RELEASED && InterfaceManager.GetInstance().HUD.ConsumeUnlocked)
		{
			// Consumables fire on left-shoulder release, and only once unlocked.
			LootManager.GetInstance().ConsumeLoot();
		}
		
		//RIGHT SHOULDER (Potions)
		if(rightShoulder.currentState == ButtonState.RELEASED && InterfaceManager.GetInstance().HUD.PotionUnlocked)
		{
			ActorManager.Player.ActivatePotion();
		}
		//START (back button on XBOX/Ouya)
		if(selectButton.currentState == ButtonState.RELEASED 
			&& !disableMapMenu
			&& InterfaceManager.GetInstance().HUD.MinimapUnlocked 
			&& InterfaceManager.CanOpenMenuDirectly)
		{
			// Menus open only when both the HUD unlock flag and
			// InterfaceManager.CanOpenMenuDirectly allow it. Select opens the map, and start below
			// opens the main menu.
			InterfaceManager.GetInstance().PushMenu(InterfaceManager.MenuType.Map);
		}
		
		//SELECT (options button on XBOX/Ouya)
		if(startButton.currentState == ButtonState.RELEASED 
			&& !disableMainMenu
			&& InterfaceManager.GetInstance().HUD.CharacterStatusUnlocked 
			&& InterfaceManager.CanOpenMenuDirectly)
		{
			InterfaceManager.GetInstance().PushMenu(InterfaceManager.MenuType.MainMenu);
		}
		
		//DPAD LEFT (Main Menu Quest Page)
		if(dPadLeft.currentState == ButtonState.RELEASED
			&& InterfaceManager.GetInstance().HUD.MiniQuestsUnlocked 
			&& InterfaceManager.CanOpenMenuDirectly)
		{
			InterfaceManager.GetInstance().PushMenu(InterfaceManager.MenuType.MiniQuest);
		}
		
		//DPAD RIGHT (Hearthstone/Portal)
		if(dPadRight.currentState == ButtonState.RELEASED && (!Constants.IsTownMap() || ActorManager.Player.HasActivePortal))
		{
			// Portal out is offered outside town, or in town when the player already has a portal
			// open.
			if(InterfaceManager.GetInstance().HUD.TownPortalUnlocked)
			{
				ActorManager.Player.PortalOut();
			}
		}
		
		//OUYA DPAD DOWN (Map)
		if(dPadDown.currentState == ButtonState.RELEASED && _controllerType == ControllerType.OUYA && !disableMapMenu)
		{
			// An extra map binding for ControllerType.OUYA only, subject to the same unlock and
			// disable checks.
			if(InterfaceManager.GetInstance().HUD.MinimapUnlocked && InterfaceManager.CanOpenMenuDirectly)
				InterfaceManager.GetInstance().PushMenu(InterfaceManager.MenuType.Map);
		}
	}
	#endregion
	
	/// <summary>
	/// Forgets the saved selection, so a later SetCurrentButtonToPrevious selects nothing.
	/// </summary>
	public void ClearPreviousButton()
	{
		_backButton = null;
	}
	
	/// <summary>
	/// Restores the selection saved when a dialog opened; that is null if nothing was saved or it
	/// was cleared.
	/// </summary>
	public void SetCurrentButtonToPrevious()
	{
		SetCurrentButton(_backButton);
	}
	
	/// <summary>
	/// Single entry point for selection changes. _lastSelectedButton moves only when the selection
	/// actually changes, so reselecting the same control keeps the older previous one. The event
	/// and the highlight refresh run either way.
	/// </summary>
	public void SetCurrentButton(UINavigableControl button)
	{
		if(button != _currentlySelectedButton)
			_lastSelectedButton = _currentlySelectedButton;

		_currentlySelectedButton = button;

		if(null != onSelectedButtonChanged)
			onSelectedButtonChanged(_lastSelectedButton, _currentlySelectedButton);

		ResetHighlight();
	}
	
	/// <summary>
	/// Highlights the current selection or, when there is none, clears the hover on the current and
	/// last controls.
	/// </summary>
	public void ResetHighlight()
	{
		if(null != _currentlySelectedButton)
		{
			HighlightButton(_currentlySelectedButton.gameObject);
		}
		else
		{
			HideHighlight();
		}
	}
	
	/// <summary>
	/// Chooses B's action for a menu that has just opened. Menu types not listed keep whatever
	/// action was set before. Death clears the action so B cannot leave the death screen.
	/// </summary>
	public void SetMenuCloseAction(InterfaceManager.MenuType menu)
	{
		switch(menu)
		{
		case InterfaceManager.MenuType.Death:
			menuCloseAction = null;
			break;
		case InterfaceManager.MenuType.MainMenu:
		case InterfaceManager.MenuType.Map:
		case InterfaceManager.MenuType.Vendor_Gypsy:
		case InterfaceManager.MenuType.Vendor_Merchant:
			// Top-level menus close the whole menu stack.
			menuCloseAction = () =>
						{
							HideHighlight();
							InterfaceManager.GetInstance().ClearMenuStack();
						};
			break;
		case InterfaceManager.MenuType.Vendor_Blacksmith:
			// The blacksmith closes its reforge submenu first; only a second B closes the menus.
			menuCloseAction = () =>
						{
							if(InterfaceManager.GetInstance().vendorMenu_Blacksmith.reforgeOptionMenu.isOpen)
								InterfaceManager.GetInstance().vendorMenu_Blacksmith.reforgeOptionMenu.Close();
							else
							{
								HideHighlight();
								InterfaceManager.GetInstance().ClearMenuStack();
							}
						};
			break;
		case InterfaceManager.MenuType.Waypoint:
			menuCloseAction = () =>
						{
							HideHighlight();
							InterfaceManager.GetInstance().ClearMenuStack();
						};
			break;
		case InterfaceManager.MenuType.MiniQuest:
			menuCloseAction = () =>
						{
							HideHighlight();
							InterfaceManager.GetInstance().ClearMenuStack();
						};
			break;
		case InterfaceManager.MenuType.Difficulty:
			menuCloseAction = () =>
						{
							HideHighlight();
							GameStartMenu.Instance.HideDifficultyMenu();
							if(GameStartMenu.Instance != null)
								SetCurrentButton(null);
						};
			break;
		case InterfaceManager.MenuType.Options:
		case InterfaceManager.MenuType.Gems:
		case InterfaceManager.MenuType.Equipment:
		case InterfaceManager.MenuType.Skills:
		case InterfaceManager.MenuType.Stats:
			// Submenus pop one level, returning to the menu beneath.
			menuCloseAction = () =>
						{
							HideHighlight();
							
							InterfaceManager.GetInstance().PopMenu();
						};
			break;
		}
	}
	
	/// <summary>
	/// Chooses the control selected when a menu opens; None means the menu currently shown.
	/// Waypoint and MiniQuest use the first entry of their table. Unlisted menus return null, which
	/// leaves nothing selected.
	/// </summary>
	UINavigableControl GetDefaultControl(InterfaceManager.MenuType menu = InterfaceManager.MenuType.None)
	{
		if(menu == InterfaceManager.MenuType.None)
			menu = InterfaceManager.GetInstance().currentMenuType;
		
		switch(menu)
		{
		case InterfaceManager.MenuType.MainMenu:
			return InterfaceManager.GetInstance().mainMenu.GetDefaultControl();
		case InterfaceManager.MenuType.Waypoint:
			return InterfaceManager.GetInstance().waypointMenu.waypointTable.children[0].GetComponent<WaypointWidget>().GetDefaultControl();
		case InterfaceManager.MenuType.MiniQuest:
			return InterfaceManager.GetInstance().miniQuestMenu.listTable.children[0].GetComponent<MiniQuestWidget>();
		case InterfaceManager.MenuType.Difficulty:
			return GameStartMenu.Instance.DifficultyMenu.normalButton;
		case InterfaceManager.MenuType.Death:
			return InterfaceManager.GetInstance().deathMenu.reviveButton;
		default:
			return null;
		}
	}
	
	/// <summary>
	/// Returns the tab control for the shoulder buttons, with the same None rule. Only menus with
	/// tabs return one, and null makes ChangeCategory do nothing.
	/// </summary>
	UINavigableControl GetDefaultCategoryControl(InterfaceManager.MenuType menu = InterfaceManager.MenuType.None)
	{
		if(menu == InterfaceManager.MenuType.None)
			menu = InterfaceManager.GetInstance().currentMenuType;
		
		switch(menu)
		{
		case InterfaceManager.MenuType.Skills:
			return InterfaceManager.GetInstance().abilityMenu.GetDefaultControl();
		case InterfaceManager.MenuType.Vendor_Blacksmith:
			return InterfaceManager.GetInstance().vendorMenu_Blacksmith.GetDefaultControl();
		case InterfaceManager.MenuType.Vendor_Gypsy:
			return InterfaceManager.GetInstance().vendorMenu_Gypsy.GetDefaultControl();
		case InterfaceManager.MenuType.Vendor_Merchant:
			return InterfaceManager.GetInstance().vendorMenu_Merchant.GetDefaultControl();
		case InterfaceManager.MenuType.Equipment:
			return InterfaceManager.GetInstance().equipmentMenu.GetDefaultControl();
		case InterfaceManager.MenuType.Gems:
			return InterfaceManager.GetInstance().gemMenu.GetDefaultControl();
		case InterfaceManager.MenuType.Options:
			return InterfaceManager.GetInstance().optionsMenu.GetDefaultControl();
		default:
			return null;
		}
	}
	
	public void BlockInput(bool block)
	{
		// Affects Tick's dispatch and OuyaMenuButtonUp; button and stick states keep being read.
		_blockInput = block;
	}
	
	/// <summary>
	/// Records mouse mode, changes the cursor only when it differs from the request, and always
	/// notifies listeners.
	/// </summary>
	public void ShowCursor(bool show)
	{
		_useMouseControl = show;

		if(Screen.showCursor != show)
		{
			Screen.showCursor = show;
		}

		if(null != pointerVisibilityChangedEvent)
		{
			pointerVisibilityChangedEvent();
		}
	}
	
	/// <summary>
	/// This assumes a selection exists. Its callers check _currentlySelectedButton before
	/// calling.
	/// </summary>
	public void DragToCurrent()
	{
		// Only controls inside a draggable panel scroll; others leave the scroll position alone.
		if(_currentlySelectedButton.DraggableRef != null)
		{
			_currentlySelectedButton.DraggableRef.disableDragIfFits = true;
			// The table is repositioned and the scrollbars refreshed before the drag amount is
			// set.
			_currentlySelectedButton.DraggableRef.GetComponentInChildren<UITable>().repositionNow = true;
			_currentlySelectedButton.DraggableRef.UpdateScrollbars(true);
			// normalizedDragPos is applied on the control's own axis, and the other axis is set to
			// 0.
			if(_currentlySelectedButton.DragHorz)
				_currentlySelectedButton.DraggableRef.SetDragAmount(_currentlySelectedButton.normalizedDragPos, 0.0f, false);
			else
				_currentlySelectedButton.DraggableRef.SetDragAmount(0.0f, _currentlySelectedButton.normalizedDragPos, false);
			
			// Re-highlights the control after the scroll has moved it.
			ResetHighlight();
		}
	}
	
	#region static helper functions
	/// <summary>
	/// Checks to see if an overlay is up
	/// </summary>
	/// <returns>
	/// Is an overlay active
	/// </returns>
	public static bool OverlayActive()
	{
		// There is no overlay outside gameplay scenes or while a level is loading.
		if(Application.isLoadingLevel || Application.loadedLevel < Constants.TOWN_SCENE)
			return false;
		
		// The cutscene HUD counts as up when its local y is exactly 0. Any other y, or a missing
		// HUD, means no overlay.
		if(InterfaceManager.GetInstance() != null && InterfaceManager.GetInstance().cutSceneHUD != null)
			return (InterfaceManager.GetInstance().cutSceneHUD.transform.localPosition.y == 0.0f);
		else
			return false;
	}
	
	public bool AbilityButtonTouched(int abilityIndex)
	{
		// Outside gameplay, while loading, or with no HUD, every ability button reads as
		// untouched.
		if(Application.isLoadingLevel || Application.loadedLevel < Constants.TOWN_SCENE || InterfaceManager.GetInstance() == null || InterfaceManager.GetInstance().HUD == null)
		{
			return false;
		}
		
		if(InterfaceManager.GetInstance().HUD.GetAbilityButton(abilityIndex) != null && InterfaceManager.GetInstance().HUD.GetAbilityButton(abilityIndex).isTouched)
		{
			return true;
		}
		return false;
	}
	
	public bool AnyAbilityButtonsTouched()
	{
		if(Application.isLoadingLevel || Application.loadedLevel < Constants.TOWN_SCENE || InterfaceManager.GetInstance() == null || InterfaceManager.GetInstance().HUD == null)
		{
			return false;
		}
		
		// Checks indices 0 to 3, the same four slots the controller's ability buttons use.
		for(int index = 0; index < 4; index++)
		{
			if(InterfaceManager.GetInstance().HUD.GetAbilityButton(index) != null && InterfaceManager.GetInstance().HUD.GetAbilityButton(index).isTouched)
			{
				return true;
			}
		}
		return false;
	}
	
	/// <summary>
	/// Steps the current tab left or right and clicks the result. It does nothing and returns false
	/// unless the tab control is active and no confirmation or informative dialog is open. With no
	/// neighbour on that side, the tab stays put and is clicked again, and the method still returns
	/// true.
	/// </summary>
	public bool ChangeCategory(bool left)
	{
		//update active tab
		if(_currentCategoryControl != null && _currentCategoryControl.gameObject.activeInHierarchy && (ConfirmationMenu.Instance == null || !ConfirmationMenu.Instance.isOpen) && (InformativeMenu.Instance == null || !InformativeMenu.Instance.isOpen))
		{
			if(left)
			{
				if(_currentCategoryControl.OnLeftControl != null)
					_currentCategoryControl = _currentCategoryControl.OnLeftControl;
			}
			else
			{
				if(_currentCategoryControl.OnRightControl != null)
					_currentCategoryControl = _currentCategoryControl.OnRightControl;
			}
			
			//Make sure this is an active tab, otherwise could throw nre when sending the message
			if(_currentCategoryControl != null && _currentCategoryControl.gameObject.activeInHierarchy)
				_currentCategoryControl.SendMessage("OnClick");
			return true;
		}
		return false;
	}
	
	public void HideHighlight()
	{
		// Clears the hover on both the last and the current controls but keeps the selection, so
		// ResetHighlight can restore it.
		if(_lastSelectedButton)
			SetHover(_lastSelectedButton.scaleReference, false);
		
		if(_currentlySelectedButton)
			SetHover(_currentlySelectedButton.scaleReference, false);
	}
	
	public void HighlightButton(GameObject buttonToHighlight)
	{
		// Explicitly reset the highlighting of the last selected button so
		// that when we switch between menus we don't have two fighting over the selected
		// state.
		if(_lastSelectedButton)
			SetHover(_lastSelectedButton.scaleReference, false);

		// Objects without a UINavigableControl get no highlight, though the last control's hover
		// has already been cleared.
		UINavigableControl control = buttonToHighlight.GetComponent<UINavigableControl>();
		if(control)
		{
			// scaleReference defaults to the control itself the first time the control is
			// highlighted.
			if(control.scaleReference == null)
				control.scaleReference = control.gameObject;

			SetHover(control.scaleReference, true);
		}
	}

	void SetHover(GameObject go, bool isOver)
	{
		if(go != null)
		{
			// OnHover goes only to the root object; the sprites beneath it are marked as changed
			// so NGUI rebuilds them with the new state.
			go.SendMessage("OnHover", isOver, SendMessageOptions.DontRequireReceiver);

			SoldaTia.DoRecursively(go, (GameObject gameObj) =>
				{
					UISprite sprite = gameObj.GetComponent<UISprite>();
					if(null != sprite)
					{
						sprite.MarkAsChanged();
					}
				});
		}
	}
	
	public static bool IsInteractable(GameObject go)
	{
		// Checks the object itself, not its children, for any of nine component types; OnClick
		// uses this to decide whether a touch reaches the key receivers.
		return (go.GetComponent<Waypoint>() ||
			go.GetComponent<InteractableActor>() ||
			go.GetComponent<TreasureChestReceiver>() ||
			go.GetComponent<LootDropMessenger>() ||
			go.GetComponent<CompleteQuest_OnClick>() ||
			go.GetComponent<MenuButtonReceiver>() ||
			go.GetComponent<UIButtonMessenger>() ||
			go.GetComponent<AbilityButton>() ||
			go.GetComponent<ConsumeReceiver>());
	}
	#endregion
	
	#region events
	public void PostMenuOpened(InterfaceManager.MenuType menu)
	{
		// The order is selection first, then the tab control, then B's action. Player movement
		// stops on open only once the game has started.
		SetCurrentButton(GetDefaultControl(menu));
		_currentCategoryControl = GetDefaultCategoryControl(menu);
		SetMenuCloseAction(menu);
		
		if(_gameStarted)
			ActorManager.Player.StopAllMovement();
	}
	
	public void PostMenuClosed(InterfaceManager.MenuType menu)
	{
		// Closing any menu clears the tab and the selection; SetCurrentButton(null) also records
		// the closed menu's control as the last one.
		_currentCategoryControl = null;
		SetCurrentButton(null);
		HideHighlight();
	}
	
	private void OnConfirmationMenuOpened()
	{
		// The selection is saved before the dialog's default replaces it, and
		// OnConfirmationMenuClosed restores it.
		_backButton = _currentlySelectedButton;
		SetCurrentButton(ConfirmationMenu.GetDefaultControl());
		_canClose = false;
	}
	
	private void OnConfirmationMenuClosed()
	{
		SetCurrentButtonToPrevious();
		_canClose = true;
	}
	
	private void OnInformativeMenuOpened()
	{
		// The selection changes two frames later in SetInformativeButton, while _canClose is
		// cleared at once.
		ManagedCoroutine.Create(SetInformativeButton());
		_canClose = false;
	}
	
	private void OnInformativeMenuClosed()
	{
		SetCurrentButtonToPrevious();
		_canClose = true;
	}
	#endregion
	
	#region UI Events
	void OnPress(bool isPressed)
	{
		// Presses reaching this generic handler are forwarded to the HUD joystick when it exists.
		if(InterfaceManager.GetInstance() != null && InterfaceManager.GetInstance().HUD != null && InterfaceManager.GetInstance().HUD.Joystick)
			InterfaceManager.GetInstance().HUD.Joystick.gameObject.SendMessage("OnPress", isPressed, SendMessageOptions.DontRequireReceiver);
	}
	
	void OnDrag(Vector2 delta)
	{
		// Drags are forwarded only in gameplay scenes that have a HUD.
		if(Application.isLoadingLevel || Application.loadedLevel < Constants.TOWN_SCENE || InterfaceManager.GetInstance() == null || InterfaceManager.GetInstance().HUD == null)
		{
			return;
		}		

		if(InterfaceManager.GetInstance().HUD != null && InterfaceManager.GetInstance().HUD.Joystick)
			InterfaceManager.GetInstance().HUD.Joystick.gameObject.SendMessage("OnDrag", delta, SendMessageOptions.DontRequireReceiver);
	}
	
	//Input through the UI messaging system (UICamera)
	void OnClick()
	{
		// The joystick gets the click first, when it is enabled; inside any menu, handling ends
		// there.
		if(InterfaceManager.GetInstance() != null)
		{
			//Let the joystick get input first
			if(InterfaceManager.GetInstance().HUD != null && InterfaceManager.GetInstance().HUD.Joystick && InterfaceManager.GetInstance().HUD.Joystick.IsEnabled)
				InterfaceManager.GetInstance().HUD.Joystick.gameObject.SendMessage("OnClick", null, SendMessageOptions.DontRequireReceiver);
			
			//if we're not in gameplay, we don't care anymore
			if(InterfaceManager.GetInstance().currentMenuType != InterfaceManager.MenuType.None)
				return;
		}
		
		//If touched, just send back the touch as a keypress of 0
		if(UICamera.currentTouchID == -1 && !IsInteractable(UICamera.currentTouch.pressed))
			OnKey(KeyCode.None);
	}
	
	/// <summary>
	/// Handle OUYA Menu button input. Opens or closes the mainMenu based on its current state
	/// by sending this input to the InterfaceManager.
	/// </summary>
	public void OuyaMenuButtonUp()
	{
		//not on the game start menu
		if(InterfaceManager.GetInstance() != null 
			&& InterfaceManager.GetInstance().HUD.CharacterStatusUnlocked 
			&& !GameManager.IsBusy 
			&& !_blockInput 
			&& InterfaceManager.CanOpenMenuDirectly
			&& Time.realtimeSinceStartup - _timeSystemButtonPressed >= 0.2f)
		{
			// Debounce: a call within 0.2 real seconds of the last accepted one is ignored.
			// Example: calls at 5.00 and 5.15 seconds leave the menu as the first call set it. An
			// accepted call opens the main menu, or closes every menu if the main menu is already
			// showing.
			_timeSystemButtonPressed = Time.realtimeSinceStartup;
			// Alternate the mainMenu openness.
			if(InterfaceManager.GetInstance() != null)
			{
				if(InterfaceManager.GetInstance().currentMenuType != InterfaceManager.MenuType.MainMenu)
					InterfaceManager.GetInstance().PushMenu(InterfaceManager.MenuType.MainMenu);
				else
					InterfaceManager.GetInstance().ClearMenuStack();
			}
		}
	}
	
	public void RegisterKeyReceiver(IKeyboardReceiver receiver)
	{
		// Duplicate registrations are ignored, so each receiver gets each key once.
		if(!keyReceiverList.Contains(receiver))
			keyReceiverList.Add(receiver);
	}
	
	public void UnregisterKeyReceiver(IKeyboardReceiver receiver)
	{
		if(keyReceiverList.Contains(receiver))
			keyReceiverList.Remove(receiver);
	}
	
	private void OnKey(KeyCode key)
	{
		// Keys are dropped while loading, before gameplay scenes, or when there is no HUD.
		if(Application.isLoadingLevel || Application.loadedLevel < Constants.TOWN_SCENE || InterfaceManager.GetInstance() == null || InterfaceManager.GetInstance().HUD == null)
		{
			return;
		}
		
		// In gameplay every key reaches the receivers; inside a menu only BackQuote, M and Tab do.
		// Nothing passes during an overlay or while the HUD joystick is disabled.
		if(!InputManager.OverlayActive())
		{			
			//update all objects subscribed to the key receivers
			if(InterfaceManager.GetInstance().HUD.Joystick.IsEnabled && (InterfaceManager.GetInstance().currentMenuType == InterfaceManager.MenuType.None || key == KeyCode.BackQuote || key == KeyCode.M || key == KeyCode.Tab))
			{
				for(int index = 0; index < keyReceiverList.Count; index++)
				{
					// Receivers are called in registration order.
					keyReceiverList[index].OnKey(key);
				}
			}
		}
	}
	#endregion
	
	/// <summary>
	/// Puts every button back to UP and runs the current dispatch once, so the handlers see no
	/// presses or releases while the stick readings stay as last read. This path skips Tick's
	/// checks for blocked input, the intro, loading, the busy flag and the overlay.
	/// </summary>
	private void FlushControllerInput()
	{
		leftTrigger.currentState = ButtonState.UP;
		rightTrigger.currentState = ButtonState.UP;
		leftShoulder.currentState = ButtonState.UP;
		rightShoulder.currentState = ButtonState.UP;
		leftStick.currentState = ButtonState.UP;
		rightStick.currentState = ButtonState.UP;
		aButton.currentState = ButtonState.UP;
		bButton.currentState = ButtonState.UP;
		xButton.currentState = ButtonState.UP;
		yButton.currentState = ButtonState.UP;
		selectButton.currentState = ButtonState.UP;
		startButton.currentState = ButtonState.UP;
		dPadLeft.currentState = ButtonState.UP;
		dPadRight.currentState = ButtonState.UP;
		dPadUp.currentState = ButtonState.UP;
		dPadDown.currentState = ButtonState.UP;
	
		// The routing below mirrors the end of Tick.
		if(!_gameStarted)
		{
			if(Application.loadedLevel == Constants.MAIN_MENU_SCENE)
			{
				HandleInput_GameStartMenu();
			}
			return;
		}
		
		if(InterfaceManager.GetInstance().currentMenuType == InterfaceManager.MenuType.None)
		{
			//Gameplay, handle player input
			HandleInput_Game();
		}
		else
		{
			//Handle menu input
			HandleInput_Menu();
		}
	}
	
	#region controller identification/mapping
	/// <summary>
	/// Polls controllers every 3 real seconds. The MOGA connection state is checked first, and when
	/// it changes the type the poll ends there. Otherwise the joystick name list is compared with
	/// the stored one, and on any change the first name is identified and the buttons are remapped.
	/// </summary>
	private void UpdateJoysticks()
	{	
		if(_joystickUpdateTime >= 3f)
		{
			// The timer is reset to 0 without adding this frame's delta, so polls are 3 seconds
			// plus one frame apart.
			_joystickUpdateTime = 0f;
			
			//Special case to easily identify MOGA controllers
			if(_controllerType == ControllerType.NONE && MogaInput.GetControllerState() == MogaController.CONTROLLER_STATE_CONNECTED)
			{
				// The plugin's connection takes priority over joystick names, but only when no
				// controller type is set yet.
				_controllerType = ControllerType.MOGA;
				MapControllerButtons();
				return;
			}
			else if(_controllerType == ControllerType.MOGA && MogaInput.GetControllerState() != MogaController.CONTROLLER_STATE_CONNECTED)
			{
				_controllerType = ControllerType.NONE;
				MapControllerButtons();
				return;
			}
			
			// Example: a stored list of one name and a new list of two differ in length, so the
			// controller is re-identified from the new first name. Only the first name decides the
			// type.
			string[] joystickNames = Input.GetJoystickNames(); 
			// When the name list is new or has changed, the controller is identified again and
			// buttons are remapped.
			bool joysticksChanged = false;
			
			if(_joystickNames == null)
			{
				joysticksChanged = true;
			}
			else if(joystickNames.Length != _joystickNames.Length)
			{
				joysticksChanged = true;
			}
			else
			{
				for(int i = 0; i < joystickNames.Length; ++i)
				{
					if(joystickNames[i] != _joystickNames[i])
					{
						joysticksChanged = true;
						break;
					}
				}
			}
			
			if(joysticksChanged)
			{
				_joystickNames = joystickNames;
				// An empty list means no controller, and NONE maps every button to KeyCode.None.
				if(_joystickNames != null && _joystickNames.Length > 0)
				{
					_controllerType = IdentifyController(_joystickNames[0]);
					MapControllerButtons();
				}	
				else
				{
					_controllerType = ControllerType.NONE;
					MapControllerButtons();
				}
			}
		}
		else
			_joystickUpdateTime += realTimeDelta;
	}
	
	/// <summary>
	/// Matches upper-cased substrings in a fixed order, so the first matching family wins. Any name
	/// containing "XBOX", "X-BOX" or "MICROSOFT" is an XBOX variant even if it also holds a later
	/// keyword, and within that family "PELICAN" beats "RECEIVER". Example: "X-BOX WIRELESS
	/// RECEIVER" gives XBOX_WIRELESS. "BROADCOM BLUETOOTH HID" must match the whole name. Anything
	/// else is UNSUPPORTED.
	/// </summary>
	private ControllerType IdentifyController(string joystickName)
	{
		joystickName = joystickName.ToUpper();
		
		//XBOX
		if(joystickName.Contains("XBOX") || joystickName.Contains("X-BOX") || joystickName.Contains("MICROSOFT"))
		{
			//Check for Pelican controller
			if(joystickName.Contains("PELICAN"))
				return ControllerType.XBOX_PELICAN;
			//receiver (wireless)
			else if(joystickName.Contains("RECEIVER"))
				return ControllerType.XBOX_WIRELESS;
			else
				return ControllerType.XBOX;
		}

		//PLAYSTATION
		if(joystickName.Contains("PLAYSTATION"))
			return ControllerType.PS3;
		
		// Logitech Controller
		if(joystickName.Contains("LOGITECH DUAL ACTION"))
			return ControllerType.LOGITECH;
		
		//OUYA
		if(joystickName.Contains("OUYA"))
			return ControllerType.OUYA;
		
		//MOGA
		if(joystickName.Contains("MOGA"))
			return ControllerType.MOGA;
		
		//Broadcom Bluetooth HID
		if(joystickName == "BROADCOM BLUETOOTH HID")
			return ControllerType.UNKNOWN_BLUETOOTH;
		
		return ControllerType.UNSUPPORTED;
	}
	
	/// <summary>
	/// Rebuilds all sixteen button objects and the right-stick axis names for _controllerType. New
	/// objects start UP, so remapping drops any held state. MOGA replaces nothing and only
	/// registers the plugin inputs once. XBOX_WIRELESS and UNSUPPORTED bind every button to
	/// KeyCode.None and are the only invalid types, which shows the unsupported-controller dialog.
	/// Every valid type closes an open informative dialog, whatever opened it.
	/// </summary>
	private void MapControllerButtons()
	{
		bool isValid = false;
		switch(_controllerType)
		{
		case ControllerType.XBOX:
			isValid = true;
			_rightAxisX = "Joy1 Axis 3";
			_rightAxisY = "Joy1 Axis 4";
			
			aButton = new InputButton_Key(KeyCode.Joystick1Button0);
			bButton = new InputButton_Key(KeyCode.Joystick1Button1);
			xButton = new InputButton_Key(KeyCode.Joystick1Button3);
			yButton = new InputButton_Key(KeyCode.Joystick1Button4);
			startButton = new InputButton_Key(KeyCode.Joystick1Button11);
			// In this mapping select reads the keyboard Escape key, as it does in the PS3 and
			// UNKNOWN_BLUETOOTH mappings.
			selectButton = new InputButton_Key(KeyCode.Escape);
			leftStick = new InputButton_Key(KeyCode.Joystick1Button13);
			rightStick = new InputButton_Key(KeyCode.Joystick1Button14);
			leftShoulder = new InputButton_Key(KeyCode.Joystick1Button6);
			rightShoulder = new InputButton_Key(KeyCode.Joystick1Button7);
			// The triggers are axes here; with NOT_0 any non-zero reading counts as held.
			leftTrigger = new InputButton_Axis("Joy1 Axis 7", InputButton_Axis.DownValue.NOT_0);
			rightTrigger = new InputButton_Axis("Joy1 Axis 8", InputButton_Axis.DownValue.NOT_0);
			// Both halves of a d-pad axis read the same axis, and the sign picks the direction.
			dPadDown = new InputButton_Axis("Joy1 Axis 6", InputButton_Axis.DownValue.POSITIVE_1);
			dPadUp = new InputButton_Axis("Joy1 Axis 6", InputButton_Axis.DownValue.NEGATIVE_1);
			dPadRight = new InputButton_Axis("Joy1 Axis 5", InputButton_Axis.DownValue.POSITIVE_1);
			dPadLeft = new InputButton_Axis("Joy1 Axis 5", InputButton_Axis.DownValue.NEGATIVE_1);
			break;
		case ControllerType.XBOX_PELICAN:
			isValid = true;
			_rightAxisX = "Joy1 Axis 4";
			_rightAxisY = "Joy1 Axis 5";
			
			aButton = new InputButton_Key(KeyCode.Joystick1Button0);
			bButton = new InputButton_Key(KeyCode.Joystick1Button1);
			xButton = new InputButton_Key(KeyCode.Joystick1Button3);
			yButton = new InputButton_Key(KeyCode.Joystick1Button4);
			startButton = new InputButton_Key(KeyCode.Joystick1Button11);
			selectButton = new InputButton_Key(KeyCode.Joystick1Button10);
			leftStick = new InputButton_Key(KeyCode.Joystick1Button13);
			rightStick = new InputButton_Key(KeyCode.Joystick1Button14);
			leftShoulder = new InputButton_Key(KeyCode.Joystick1Button6);
			rightShoulder = new InputButton_Key(KeyCode.Joystick1Button7);
			// Here the triggers use separate axes and need a positive reading.
			leftTrigger = new InputButton_Axis("Joy1 Axis 3", InputButton_Axis.DownValue.POSITIVE_1);
			rightTrigger = new InputButton_Axis("Joy1 Axis 6", InputButton_Axis.DownValue.POSITIVE_1);
			dPadDown = new InputButton_Axis("Joy1 Axis 8", InputButton_Axis.DownValue.POSITIVE_1);
			dPadUp = new InputButton_Axis("Joy1 Axis 8", InputButton_Axis.DownValue.NEGATIVE_1);
			dPadRight = new InputButton_Axis("Joy1 Axis 7", InputButton_Axis.DownValue.POSITIVE_1);
			dPadLeft = new InputButton_Axis("Joy1 Axis 7", InputButton_Axis.DownValue.NEGATIVE_1);
			break;
		case ControllerType.PS3:
			isValid = true;
			_rightAxisX = "Joy1 Axis 3";
			_rightAxisY = "Joy1 Axis 4";
			
			// This mapping reads every control, the d-pad included, as a joystick button.
			aButton = new InputButton_Key(KeyCode.Joystick1Button14);
			bButton = new InputButton_Key(KeyCode.Joystick1Button13);
			xButton = new InputButton_Key(KeyCode.Joystick1Button15);
			yButton = new InputButton_Key(KeyCode.Joystick1Button12);
			startButton = new InputButton_Key(KeyCode.Joystick1Button3);
			selectButton = new InputButton_Key(KeyCode.Escape);
			leftStick = new InputButton_Key(KeyCode.Joystick1Button1);
			rightStick = new InputButton_Key(KeyCode.Joystick1Button2);
			leftShoulder = new InputButton_Key(KeyCode.Joystick1Button10);
			rightShoulder = new InputButton_Key(KeyCode.Joystick1Button11);
			leftTrigger = new InputButton_Key(KeyCode.Joystick1Button8);
			rightTrigger = new InputButton_Key(KeyCode.Joystick1Button9);
			dPadDown = new InputButton_Key(KeyCode.Joystick1Button6);
			dPadUp = new InputButton_Key(KeyCode.Joystick1Button4);
			dPadLeft = new InputButton_Key(KeyCode.Joystick1Button7);
			dPadRight = new InputButton_Key(KeyCode.Joystick1Button5);
			break;
		case ControllerType.OUYA:
			isValid = true;
			_rightAxisX = "Joy1 Axis 3";
			_rightAxisY = "Joy1 Axis 4";
			
			aButton = new InputButton_Key(KeyCode.Joystick1Button0);
			bButton = new InputButton_Key(KeyCode.Joystick1Button3);
			xButton = new InputButton_Key(KeyCode.Joystick1Button1);
			yButton = new InputButton_Key(KeyCode.Joystick1Button2);
			// Start and select are unbound here; HandleInput_Game binds d-pad down to the map for
			// this type.
			startButton = new InputButton_Key(KeyCode.None);
			selectButton = new InputButton_Key(KeyCode.None);
			leftStick = new InputButton_Key(KeyCode.Joystick1Button6);
			rightStick = new InputButton_Key(KeyCode.Joystick1Button7);
			leftShoulder = new InputButton_Key(KeyCode.Joystick1Button4);
			rightShoulder = new InputButton_Key(KeyCode.Joystick1Button5);
			leftTrigger = new InputButton_Key(KeyCode.Joystick1Button12);
			rightTrigger = new InputButton_Key(KeyCode.Joystick1Button13);
			dPadDown = new InputButton_Key(KeyCode.Joystick1Button9);
			dPadUp = new InputButton_Key(KeyCode.Joystick1Button8);
			dPadLeft = new InputButton_Key(KeyCode.Joystick1Button10);
			dPadRight = new InputButton_Key(KeyCode.Joystick1Button11);
			break;
		case ControllerType.MOGA:
			isValid = true;
			// The same one-time guard as in Tick.
			if(!_initializedMogaInputs)
			{
				_initializedMogaInputs = true;
				InitializeMogaInput();
			}
			break;
		case ControllerType.LOGITECH:
			isValid = true;
			_rightAxisX = "Joy1 Axis 3";
			_rightAxisY = "Joy1 Axis 4";
			aButton = new InputButton_Key(KeyCode.Joystick1Button1);
			bButton = new InputButton_Key(KeyCode.Joystick1Button2);
			xButton = new InputButton_Key(KeyCode.Joystick1Button0);
			yButton = new InputButton_Key(KeyCode.Joystick1Button3);
			startButton = new InputButton_Key(KeyCode.Joystick1Button9);
			selectButton = new InputButton_Key(KeyCode.Joystick1Button8);
			leftStick = new InputButton_Key(KeyCode.Joystick1Button10);
			rightStick = new InputButton_Key(KeyCode.Joystick1Button11);
			leftShoulder = new InputButton_Key(KeyCode.Joystick1Button4);
			rightShoulder = new InputButton_Key(KeyCode.Joystick1Button5);
			leftTrigger = new InputButton_Key(KeyCode.Joystick1Button6);
			rightTrigger = new InputButton_Key(KeyCode.Joystick1Button7);
			dPadDown = new InputButton_Axis("Joy1 Axis 6", InputButton_Axis.DownValue.POSITIVE_1);
			dPadUp = new InputButton_Axis("Joy1 Axis 6", InputButton_Axis.DownValue.NEGATIVE_1);
			dPadRight = new InputButton_Axis("Joy1 Axis 5", InputButton_Axis.DownValue.POSITIVE_1);
			dPadLeft = new InputButton_Axis("Joy1 Axis 5", InputButton_Axis.DownValue.NEGATIVE_1);
			break;
		case ControllerType.UNKNOWN_BLUETOOTH:
			isValid = true;
			_rightAxisX = "Joy1 Axis 3";
			_rightAxisY = "Joy1 Axis 4";
			aButton = new InputButton_Key(KeyCode.Joystick1Button0);
			bButton = new InputButton_Key(KeyCode.Joystick1Button1);
			xButton = new InputButton_Key(KeyCode.Joystick1Button3);
			yButton = new InputButton_Key(KeyCode.Joystick1Button4);
			startButton = new InputButton_Key(KeyCode.Joystick1Button11);
			selectButton = new InputButton_Key(KeyCode.Escape);
			leftStick = new InputButton_Key(KeyCode.Joystick1Button13);
			rightStick = new InputButton_Key(KeyCode.Joystick1Button14);
			leftShoulder = new InputButton_Key(KeyCode.Joystick1Button6);
			rightShoulder = new InputButton_Key(KeyCode.Joystick1Button7);
			// The trigger axes are swapped relative to the XBOX mapping: left reads axis 8 and
			// right reads axis 7.
			leftTrigger = new InputButton_Axis("Joy1 Axis 8", InputButton_Axis.DownValue.NOT_0);
			rightTrigger = new InputButton_Axis("Joy1 Axis 7", InputButton_Axis.DownValue.NOT_0);
			dPadDown = new InputButton_Axis("Joy1 Axis 6", InputButton_Axis.DownValue.POSITIVE_1);
			dPadUp = new InputButton_Axis("Joy1 Axis 6", InputButton_Axis.DownValue.NEGATIVE_1);
			dPadLeft = new InputButton_Axis("Joy1 Axis 5", InputButton_Axis.DownValue.NEGATIVE_1);
			dPadRight = new InputButton_Axis("Joy1 Axis 5", InputButton_Axis.DownValue.POSITIVE_1);
			break;
		case ControllerType.XBOX_WIRELESS:
		case ControllerType.UNSUPPORTED:
			// isValid false makes the block below show the unsupported-controller message with the
			// first joystick name.
			isValid = false;
			_rightAxisX = "Joy1 Axis 3";
			_rightAxisY = "Joy1 Axis 4";
			aButton = new InputButton_Key(KeyCode.None);
			bButton = new InputButton_Key(KeyCode.None);
			xButton = new InputButton_Key(KeyCode.None);
			yButton = new InputButton_Key(KeyCode.None);
			startButton = new InputButton_Key(KeyCode.None);
			selectButton = new InputButton_Key(KeyCode.None);
			leftStick = new InputButton_Key(KeyCode.None);
			rightStick = new InputButton_Key(KeyCode.None);
			leftShoulder = new InputButton_Key(KeyCode.None);
			rightShoulder = new InputButton_Key(KeyCode.None);
			leftTrigger = new InputButton_Key(KeyCode.None);
			rightTrigger = new InputButton_Key(KeyCode.None);
			dPadUp = new InputButton_Key(KeyCode.None);
			dPadDown = new InputButton_Key(KeyCode.None);
			dPadRight = new InputButton_Key(KeyCode.None);
			dPadLeft = new InputButton_Key(KeyCode.None);
			break;
		case ControllerType.NONE:
		default:
			// NONE counts as valid, so losing the controller closes an open informative dialog
			// rather than showing a message.
			isValid = true;
			_rightAxisX = "Joy1 Axis 3";
			_rightAxisY = "Joy1 Axis 4";
			aButton = new InputButton_Key(KeyCode.None);
			bButton = new InputButton_Key(KeyCode.None);
			xButton = new InputButton_Key(KeyCode.None);
			yButton = new InputButton_Key(KeyCode.None);
			startButton = new InputButton_Key(KeyCode.None);
			selectButton = new InputButton_Key(KeyCode.None);
			leftStick = new InputButton_Key(KeyCode.None);
			rightStick = new InputButton_Key(KeyCode.None);
			leftShoulder = new InputButton_Key(KeyCode.None);
			rightShoulder = new InputButton_Key(KeyCode.None);
			leftTrigger = new InputButton_Key(KeyCode.None);
			rightTrigger = new InputButton_Key(KeyCode.None);
			dPadUp = new InputButton_Key(KeyCode.None);
			dPadDown = new InputButton_Key(KeyCode.None);
			dPadRight = new InputButton_Key(KeyCode.None);
			dPadLeft = new InputButton_Key(KeyCode.None);
			break;
		}
		
		if(!isValid)
		{
			// The dialog goes through InterfaceManager when it exists, and directly through
			// InformativeMenu otherwise; either way it opens only if it is not already open.
			if(InterfaceManager.GetInstance() != null)
			{
				if(!InterfaceManager.GetInstance().informativeMenu.isOpen)
					InterfaceManager.GetInstance().ShowInformativeMenu("The controller you have plugged in is not currently supported.  Please plug in a different controller, or use touch controls.\n\nController Name: " + _joystickNames[0]);
			}
			else
			{
				if(InformativeMenu.Instance != null && !InformativeMenu.Instance.isOpen)
					InformativeMenu.Instance.Open("The controller you have plugged in is not currently supported.  Please plug in a different controller, or use touch controls.\n\nController Name: " + _joystickNames[0], null, Localization.instance.Get("informativeButton"));
			}
		}
		else
		{
			if(InterfaceManager.GetInstance() != null)
			{
				if(InterfaceManager.GetInstance().informativeMenu.isOpen)
					InterfaceManager.GetInstance().informativeMenu.Close();
			}
			else
			{
				if(InformativeMenu.Instance != null && InformativeMenu.Instance.isOpen)
					InformativeMenu.Instance.Close();
			}
		}
	}
	#endregion
	
	#region inner classes
	/// <summary>
	/// Base for a button whose state UpdateState advances once per frame; the MOGA path writes
	/// currentState directly instead.
	/// </summary>
	public abstract class InputButton
	{
		/// <summary>
		/// Starts UP, the resting state.
		/// </summary>
		public ButtonState currentState = ButtonState.UP;
		
		public abstract void UpdateState();
	}
	
	/// <summary>
	/// Uses key code commands to maintain the status of a button
	/// </summary>
	public class InputButton_Key : InputManager.InputButton
	{
		private KeyCode _keyCode = KeyCode.None;
		
		public InputButton_Key(KeyCode key)
		{
			_keyCode = key;
		}
		
		/// <summary>
		/// Rebinds in place, keeping currentState.
		/// </summary>
		public void SetKey(KeyCode key)
		{
			_keyCode = key;
		}
		
		/// <summary>
		/// One step of the ButtonState machine per call, and a held key also marks the controller
		/// active. Calling it twice in one frame advances two steps, for example from UP through
		/// PRESSED to DOWN.
		/// </summary>
		public override void UpdateState()
		{
			//Check for KeyCode press
			if(Input.GetKey(_keyCode))
			{
				InputManager.LastControllerInputTime = 0f;
				if(currentState == ButtonState.RELEASED || currentState == ButtonState.UP)
					currentState = ButtonState.PRESSED;
				else if(currentState == ButtonState.PRESSED)
					currentState = ButtonState.DOWN;
			}
			else if(currentState == ButtonState.PRESSED || currentState == ButtonState.DOWN)
				currentState = ButtonState.RELEASED;
			else if(currentState == ButtonState.RELEASED)
				currentState = ButtonState.UP;
		}
	}
	
	/// <summary>
	/// Uses Axis Commands to maintain the status of a button
	/// </summary>
	public class InputButton_Axis : InputManager.InputButton
	{
		/// <summary>
		/// How an axis reading counts as held: positive, negative, or any non-zero value.
		/// </summary>
		public enum DownValue
		{
			POSITIVE_1,
			NEGATIVE_1,
			NOT_0
		}
		
		private string _axisName = string.Empty;
		private DownValue _downValue = DownValue.POSITIVE_1;
		
		public InputButton_Axis(string axis, DownValue down)
		{
			_axisName = axis;
			_downValue = down;
		}
		
		/// <summary>
		/// Rebinds in place; the current state is kept.
		/// </summary>
		public void SetAxis(string axis, DownValue down)
		{
			_axisName = axis;
			_downValue = down;
		}
		
		/// <summary>
		/// Converts an axis reading into the same state machine as InputButton_Key. A reading of
		/// exactly 0 is never held.
		/// </summary>
		public override void UpdateState()
		{
			float axisRaw = Input.GetAxisRaw(_axisName);
			bool isDown = false;
			if(axisRaw != 0)
			{
				switch(_downValue)
				{
					case DownValue.POSITIVE_1:
						// Any positive reading counts, not just 1; for example 0.3 is held under
						// POSITIVE_1.
						isDown = (axisRaw > 0);
						break;
					case DownValue.NEGATIVE_1:
						// The mirror of POSITIVE_1: only a negative reading, so the two halves of a
						// d-pad axis are never down together.
						isDown = (axisRaw < 0);
						break;
					case DownValue.NOT_0:
						// Used for triggers, where a deflection in either direction counts.
						isDown = true;
						break;
					default:
						break;
				}	
			}
			
			if(isDown)
			{
				// Held axes mark the controller active, just like held keys.
				InputManager.LastControllerInputTime = 0f;
				if(currentState == ButtonState.RELEASED || currentState == ButtonState.UP)
					currentState = ButtonState.PRESSED;
				else if(currentState == ButtonState.PRESSED)
					currentState = ButtonState.DOWN;
			}
			else if(currentState == ButtonState.PRESSED || currentState == ButtonState.DOWN)
				currentState = ButtonState.RELEASED;
			else if(currentState == ButtonState.RELEASED)
				currentState = ButtonState.UP;
		}
	}
	#endregion
}
