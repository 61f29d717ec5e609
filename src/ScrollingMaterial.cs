/*
 * Scrolls the material's main texture offset by fixed speeds each physics step, wrapping each axis
 * back to zero once it passes 1.
 */
using UnityEngine;

public class ScrollingMaterial : MonoBehaviour
{
    public float xScrollSpeed;
    public float yScrollSpeed;
    private Vector2 _currentScroll;
    
    private void Start()
    {
        // Caps each speed so one fixed step moves at most 1; a 0.02 step gives a limit of 50.
        float maxSpeed = 1f / Time.fixedDeltaTime;
        xScrollSpeed = Mathf.Clamp(xScrollSpeed, -maxSpeed, maxSpeed);
        yScrollSpeed = Mathf.Clamp(yScrollSpeed, -maxSpeed, maxSpeed);
    }

    private void FixedUpdate ()
    {
        _currentScroll.x += xScrollSpeed * Time.fixedDeltaTime;
        if (_currentScroll.x > 1f)
        {
            _currentScroll.x = 0f;
        }
        _currentScroll.y += yScrollSpeed * Time.fixedDeltaTime;
        if (_currentScroll.y > 1f)
        {
            _currentScroll.y = 0f;
        }        
        renderer.material.mainTextureOffset = _currentScroll;
    }
}
