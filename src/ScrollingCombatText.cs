/*
 * Floating combat text that tracks a world target in interface space, rises, pulses in scale and
 * fades, then hands itself back to InterfaceManager. The Activate overloads narrow in turn: a
 * number becomes an "N0" string, a type picks a colour, and the last overload resets state, sets
 * scale and starts a ManagedCoroutine tick loop if none is running. When
 * Constants.useCumulativeText is set, the text does not scroll and numeric updates add up. A live
 * instance can then be refreshed through IncrementNumericValue, SetText and ResetDuration.
 */
using UnityEngine;

public class ScrollingCombatText : MonoBehaviour {
    public enum CombatTextType {
        NONE = 0,
        DAMAGE = 1,
        HEAL = 2,
        MITIGATION = 3,
        ENERGY = 4,
        NOTIFICATION = 5,
        XP = 6,
        GOLD = 7
    }

    /// <summary>
    /// Base lifetime in seconds; large text multiplies it by 4, giving 3 seconds.
    /// </summary>
    public const float TEXT_LIFETIME = 0.75f;

    public const float DEFAULT_IPHONE_SIZE = 40.0f;
    public const float DEFAULT_IPAD_SIZE = 23.0f;

    /// <summary>
    /// Rise rate in interface units per second while scrolling; normal text rises 75 units over its
    /// 0.75 s.
    /// </summary>
    private const float SCROLL_SPEED = 100.0f;

    private UILabel _text;

    private Transform _targetTransform;

    private float _age;
    private float _yOffset;
    /// <summary>
    /// Scroll offset, kept apart from the externally set yOffset; UpdatePosition adds the two
    /// together.
    /// </summary>
    private float _yOffsetFromAge;
    /// <summary>
    /// x and y hold the size picked by SetStartScale; z is fixed at 1 in Awake.
    /// </summary>
    private Vector3 _startScale;

    private CombatTextType _textType;
    private string _parentName;

    private ManagedCoroutine _tickRoutine;

    /// <summary>
    /// Running value shown and updated by IncrementNumericValue.
    /// </summary>
    private uint _textNumericValue = 0;
    private string _textPrefix;
    private string _textSuffix;
    private float _durationMultiplier = 1.0f;

    /// <summary>
    /// Device base size: 40 on iPhone, 23 otherwise.
    /// </summary>
    public static float TEXT_SIZE {
        get {
            if(GameManager.DeviceIsIphone) {
                return DEFAULT_IPHONE_SIZE;
            }
            else {
                return DEFAULT_IPAD_SIZE;
            }
        }
    }

    public UILabel Text {
        get { return _text; }
    }

    public CombatTextType TextType {
        get { return _textType; }
    }

    public float yOffset {
        get { return _yOffset; }
        set { _yOffset = value; }
    }

    public Vector3 BaseScale {
        get { return _startScale; }
    }

    private void Awake() {
        // Finds the child label when none was assigned; Activate repeats this check.
        if(!_text) {
            _text = gameObject.GetComponentInChildren<UILabel>();
        }
        _startScale.z = 1.0f;
    }

    public void Activate(string parentName, CombatTextType textType, Transform targetTransform, uint numericValue, bool useLargeText, string prefix, string suffix) {
        _textNumericValue = numericValue;
        // The value is stored first so later IncrementNumericValue calls build on it; "N0" groups
        // digits, e.g. 12345 becomes 12,345 in an English culture.
        Activate(parentName, textType, targetTransform, _textNumericValue.ToString("N0"), useLargeText, prefix, suffix);
    }

    public void Activate(string parentName, CombatTextType textType, Transform targetTransform, string text, bool useLargeText, string prefix, string suffix) {
        // Types with no case here, such as MITIGATION and NOTIFICATION, stay white.
        Color textColor = Color.white;
        switch(textType) {
            case CombatTextType.DAMAGE:
                textColor = Color.red;
                break;

            case CombatTextType.GOLD:
                textColor = ColorBank.Gold;
                break;

            case CombatTextType.HEAL:
                textColor = Color.green;
                break;

            case CombatTextType.XP:
                textColor = ColorBank.LightPurple;
                break;

            case CombatTextType.ENERGY:
                textColor = Color.yellow;
                break;

            default:
                break;
        }
        Activate(parentName, textType, targetTransform, textColor, text, useLargeText, prefix, suffix);
    }

    public void Activate(string parentName, CombatTextType textType, Transform targetTransform, Color textColor, string text, bool useLargeText, string prefix, string suffix) {
        if(!_text) {
            _text = gameObject.GetComponentInChildren<UILabel>();
        }

        this._age = 0.0f;
        this._yOffset = 0.0f;
        this._yOffsetFromAge = 0.0f;
        this._parentName = parentName;
        this._targetTransform = targetTransform;
        this._textPrefix = prefix;
        this._textSuffix = suffix;

        this._textType = textType;
        _text.text = this._textPrefix + text + this._textSuffix;
        // Keeps the label's current alpha so only the hue changes; the tick loop sets alpha each
        // frame.
        textColor.a = _text.alpha;
        _text.color = textColor;

        // Passes reset as true so cumulative mode starts from the base size rather than a larger
        // earlier one.
        SetStartScale(useLargeText, true);

        UpdatePosition();
        // A loop that is still running is reused. Since age was just reset, its lifetime restarts
        // instead of a second loop starting.
        if(this._tickRoutine == null) {
            _tickRoutine = ManagedCoroutine.Create(TickRoutine());
            _tickRoutine.onFinished += OnTickFinished;
        }
    }

    private System.Collections.IEnumerator TickRoutine() {
        // Runs until age passes the lifetime times the duration multiplier, i.e. 0.75 s for normal
        // text or 3 s for large.
        while(_age < ScrollingCombatText.TEXT_LIFETIME * _durationMultiplier) {
            _age += UnityEngine.Time.deltaTime;
            if(!Constants.useCumulativeText) {
                _yOffsetFromAge += SCROLL_SPEED * UnityEngine.Time.deltaTime;
            }
            UpdatePosition();

            Color col = _text.color;
            // Alpha comes from FuzzyLogic.IsItMin bounded by half and all of the lifetime, e.g.
            // 0.375 s and 0.75 s for normal text.
            col.a = AI.FuzzyLogic.IsItMin(_age, (ScrollingCombatText.TEXT_LIFETIME * _durationMultiplier) / 2.0f, ScrollingCombatText.TEXT_LIFETIME * _durationMultiplier, true);
            _text.color = col;

            Vector3 newScale;
            // The scale phases use the base lifetime without the multiplier. The first runs to
            // 0.15 s; the second runs from 0.15 s to 0.3 s, easing with twice the start scale and
            // its negation. After 0.3 s the last scale is kept.
            if(_age < (TEXT_LIFETIME * 0.2f)) {
                float fuzzyTime = AI.FuzzyLogic.IsItMax(_age, 0.0f, TEXT_LIFETIME * 0.2f, true);
                newScale.x = SoldaTia.Ease(SoldaTia.EasingMode.EaseOutQuad, _startScale.x, _startScale.x, fuzzyTime);
                newScale.y = SoldaTia.Ease(SoldaTia.EasingMode.EaseOutQuad, _startScale.y, _startScale.y, fuzzyTime);
                newScale.z = 1.0f;
                transform.localScale = newScale;
            }
            else if(_age < (TEXT_LIFETIME * 0.4f)) {
                float fuzzyTime = AI.FuzzyLogic.IsItMax(_age, TEXT_LIFETIME * 0.2f, TEXT_LIFETIME * 0.4f, true);
                newScale.x = SoldaTia.Ease(SoldaTia.EasingMode.EaseInOutQuad, _startScale.x * 2.0f, -_startScale.x, fuzzyTime);
                newScale.y = SoldaTia.Ease(SoldaTia.EasingMode.EaseInOutQuad, _startScale.y * 2.0f, -_startScale.y, fuzzyTime);
                newScale.z = 1.0f;
                transform.localScale = newScale;
            }

            yield return null;
        }
    }

    /// <summary>
    /// A killed routine only clears the routine reference. A normal finish parks the text in the
    /// dead zone and returns it with its parent name. Only then are type, name, alpha, value and
    /// affixes cleared, because the return call still needs the name.
    /// </summary>
    private void OnTickFinished(bool killed) {
        _tickRoutine = null;
        if(!killed) {
            transform.position = Constants.Instance.deadZone.position;

            InterfaceManager.GetInstance().DeactivateScrollingCombatText(this._parentName, this);

            _textType = ScrollingCombatText.CombatTextType.NONE;
            _parentName = null;

            _text.alpha = 0.0f;
            _textNumericValue = 0;
            _textPrefix = null;
            _textSuffix = null;
        }
    }

    /// <summary>
    /// Restarts the lifetime and scroll offset; the running loop reads the new age, so the text
    /// stays up longer.
    /// </summary>
    public void ResetDuration() {
        _age = 0.0f;
        _yOffsetFromAge = 0.0f;
    }

    /// <summary>
    /// A null override keeps the stored prefix or suffix.
    /// </summary>
    public void SetText(string text, string prefixOverride, string suffixOverride, bool useLargeText) {
        SetStartScale(useLargeText);
        if(prefixOverride != null) {
            _textPrefix = prefixOverride;
        }
        if(suffixOverride != null) {
            _textSuffix = suffixOverride;
        }

        _text.text = _textPrefix + text + _textSuffix;
    }

    public void IncrementNumericValue(uint amount, string prefixOverride, string suffixOverride, bool useLargeText) {
        if(prefixOverride != null) {
            _textPrefix = prefixOverride;
        }
        if(suffixOverride != null) {
            _textSuffix = suffixOverride;
        }
        SetStartScale(useLargeText);

        // Cumulative mode always adds. Otherwise only gold and XP add, and other types show the
        // latest amount: 100 then 50 shows 50 for damage but 150 for gold.
        if(Constants.useCumulativeText) {
            _textNumericValue += amount;
        }
        else {
            if(_textType == ScrollingCombatText.CombatTextType.GOLD || _textType == ScrollingCombatText.CombatTextType.XP) {
                _textNumericValue += amount;
            }
            else {
                _textNumericValue = amount;
            }
        }

        this._text.text = this._textPrefix + _textNumericValue.ToString("N0") + this._textSuffix;
    }

    /// <summary>
    /// Large text is 1.5 times the device base (34.5 on iPad, 60 otherwise) and quadruples the
    /// duration. In cumulative mode, a small update without reset keeps the larger of the current
    /// and base size, so text made large stays large.
    /// </summary>
    private void SetStartScale(bool useLargeText, bool reset = false) {
        if(Constants.useCumulativeText) {
            if(GameManager.DeviceIsIpad) {
                if(useLargeText) {
                    _startScale.x = DEFAULT_IPAD_SIZE + (DEFAULT_IPAD_SIZE * 0.5f);
                }
                else {
                    if(reset) {
                        _startScale.x = DEFAULT_IPAD_SIZE;
                    }
                    else {
                        _startScale.x = Mathf.Max(_startScale.x, DEFAULT_IPAD_SIZE);
                    }
                }
                _startScale.y = _startScale.x;
            } else {
                if(useLargeText) {
                    _startScale.x = DEFAULT_IPHONE_SIZE + (DEFAULT_IPHONE_SIZE * 0.5f);
                }
                else {
                    if(reset) {
                        _startScale.x = DEFAULT_IPHONE_SIZE;
                    }
                    else {
                        _startScale.x = Mathf.Max(_startScale.x, DEFAULT_IPHONE_SIZE);
                    }
                }
                _startScale.y = _startScale.x;

            }
        }
        else { // if not cumulative text
            if(GameManager.DeviceIsIpad) {
                _startScale.x = useLargeText ? DEFAULT_IPAD_SIZE + (DEFAULT_IPAD_SIZE * 0.5f) : DEFAULT_IPAD_SIZE;
            } else {
                _startScale.x = useLargeText ? DEFAULT_IPHONE_SIZE + (DEFAULT_IPHONE_SIZE * 0.5f) : DEFAULT_IPHONE_SIZE;
            }
            _startScale.y = _startScale.x;
        }
        _durationMultiplier = useLargeText ? 4.0f : 1.0f;
        transform.localScale = _startScale;
    }

    /// <summary>
    /// Does nothing without a target. The world point is mapped to interface space first, and the
    /// offsets are then added in local space so they count in interface units.
    /// </summary>
    public void UpdatePosition() {
        if(this._targetTransform != null) {
            Vector3 pos = this._targetTransform.position;
            pos = SoldaTia.WorldToInterfacePoint(pos);
            transform.position = pos;

            pos = transform.localPosition;
            pos.y += _yOffset + _yOffsetFromAge;
            transform.localPosition = pos;
        }
    }
}
