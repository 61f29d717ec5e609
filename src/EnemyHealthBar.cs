/*
 * Shows a health bar above one enemy for a short time after it is set or updated. The owner calls
 * Tick each frame, and the bar follows the enemy's aboveHead point and fades out at the end. It
 * reports itself to InterfaceManager and parks in the dead zone when the enemy is gone or its time
 * runs out.
 */
using UnityEngine;

public class EnemyHealthBar : MonoBehaviour
{
    private const float _maxAge = 1f;
    private const float _fadeTime = 0.2f;

    private UISlider _slider;
    private UISprite _foregroundSprite;

    private Enemy _attachee;
    private string _attacheeName;
    private float _age;

    public void SetAttachee(Enemy attachee)
    {
        _attachee = attachee;
        // The name is cached so Kill can still report the bar after the enemy has been destroyed.
        _attacheeName = attachee.name;

        if (!_slider)
        {
            _slider = GetComponentInChildren<UISlider>();
            _foregroundSprite = _slider.foreground.GetComponent<UISprite>();
        }

        UpdateSliderValue();
    }
    public void UpdateSliderValue()
    {
        if (_attachee)
        {
            _slider.sliderValue = AI.FuzzyLogic.IsItMax(_attachee.GetCurrentHealth(), 0f, _attachee.Stats.MaxHealth, true);
            _age = 0f;
            _foregroundSprite.alpha = 1f;
        }
        else
        {
            Kill();
        }
    }

    public void Tick(float deltaTime)
    {
        if (_attachee == null)
        {
            Kill();
            return;
        }

        transform.position = SoldaTia.WorldToInterfacePoint(_attachee.aboveHead.position);
        _age += deltaTime;
        // With a 1 s life and a 0.2 s fade, fading starts at age 0.8 s and the bar is killed at 1
        // s.
        if (_age >= _maxAge - _fadeTime)
        {
            _foregroundSprite.alpha = AI.FuzzyLogic.IsItMin(_age, _maxAge - _fadeTime, _maxAge, true);
            if (_age >= _maxAge)
            {
                Kill();
            }
        }
    }

    public void Kill()
    {
        InterfaceManager.GetInstance().DeactivateEnemyHealthBar(_attacheeName);
        transform.position = Constants.Instance.deadZone.position;
        _attachee = null;
    }
}
