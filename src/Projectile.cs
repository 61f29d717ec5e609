/*
 * Pooled projectile that Launch activates and sends in a straight line, and that Tick advances by
 * direction times speed. Kill deregisters it with the ProjectileManager, moves it to the dead
 * zone, reparents it under the manager and deactivates it. A trigger hit calls the launcher's
 * callback and, unless the shot penetrates, kills it. Initialize must run before Launch for child
 * particle systems and trails to be started and stopped. isFree is cleared on launch and set on
 * kill.
 */
using UnityEngine;

public class Projectile : MonoBehaviour
{
    #region Members:

    [HideInInspector]
    public bool isFree;

    protected   DelegateBank.Void_GameObject _triggerEnter;

    protected   Vector3         _direction;
    protected   Vector3         _origPos;
    protected   float           _speed;
    protected   float           _maxDistance;
    protected   bool            _isPenetratingShot;

    protected   ParticleSystem[]    _particles;
    protected   TrailRenderer[]     _trails;

    #endregion

    #region Custom Functions:

    public void Initialize()
    {
        // Cached once so Launch and Kill do not search the children each time; while these arrays
        // are null, both skip the effects.
        _particles = GetComponentsInChildren<ParticleSystem>();
        _trails = GetComponentsInChildren<TrailRenderer>();
    }

    public void Launch(Vector3 dir, float speed, DelegateBank.Void_GameObject triggerEnter, bool legacyParticles,
                       bool isPenetratingShot = false, float maxDistance = Constants.MAX_PROJECTILE_DISTANCE)
    {
        if (!gameObject.activeSelf)
        {
            gameObject.SetActive(true);
        }

        if (_particles != null && _particles.Length > 0)
        {
            for (int i = 0; i < _particles.Length; i++)
            {
                _particles[i].Play();
            }
        }
        if (_trails != null && _trails.Length > 0)
        {
            for (int i = 0; i < _trails.Length; i++)
            {
                _trails[i].enabled = true;
            }
        }

        // Detaches from the pool parent for flight; Kill reattaches it under the manager.
        transform.parent = null;

        _direction = dir;
        _speed = speed;
        _origPos = transform.position;
        _triggerEnter = triggerEnter;
        _isPenetratingShot = isPenetratingShot;
        _maxDistance = maxDistance;

        isFree = false;
    }

    public virtual void Tick(float deltaTime)
    {
        transform.position += _direction * (_speed * deltaTime);

        // For example, with speed 20 and maxDistance 50, the shot is killed once the distance
        // passes 50, a little after 2.5 seconds of ticks.
        if (Vector3.Distance(_origPos, transform.position) > _maxDistance)
        {
            Kill();
        }
    }

    #endregion

    #region MonoBehaviours:

    protected void OnTriggerEnter(Collider other)
    {
        // The callback runs before the kill check, so it sees every contact, penetrating or not.
        if (_triggerEnter != null)
        {
            _triggerEnter(other.gameObject);
        }

        if (other.gameObject.GetComponent<CombatActor>() && !_isPenetratingShot)
        {
            Kill();
        }
    }

    #endregion

    #region Death:

    protected virtual void Kill()
    {
        isFree = true;

        ProjectileManager.RemoveActiveProjectile(this);

        if (_particles != null && _particles.Length > 0)
        {
            for (int i = 0; i < _particles.Length; i++)
            {
                _particles[i].Stop();
                // Cleared, not just stopped, so leftover particles do not show on the next launch.
                _particles[i].Clear();
            }
        }
        if (_trails != null && _trails.Length > 0)
        {
            for (int i = 0; i < _trails.Length; i++)
            {
                _trails[i].enabled = false;
            }
        }

        transform.parent = ProjectileManager.GetInstance().transform;

        transform.position = Constants.Instance.deadZone.position;
        gameObject.SetActive(false);
    }

    #endregion
}
