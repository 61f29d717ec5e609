/*
 * Throws a growing snowball. After about 0.33 s it spawns the snowball particle 1.5 units in front
 * of the owner and hands it to SnowballRoutine, which moves it every frame for up to 2 seconds.
 * Over that time the ball grows, spins faster and speeds up, steers gently toward the player while
 * the player is ahead of it, and counts as a hit once the player is within half its scale. On a
 * hit, or when the time runs out, it leaves a break particle of the same size and stops the
 * snowball. The ability itself finishes with the animation, regardless of the ball's flight.
 */
using UnityEngine;
using System.Collections;
using AI;

public class EnemyAbility_Arctic_Magic_Snowball : EnemyAbility_Active
{
    public EnemyAbility_Arctic_Magic_Snowball (Enemy owner)
    {
        _owner = owner;
        _abilityStat = AbilStat.INTELLIGENCE;
        _damageType = DmgType.MAGICAL;

        _name = "Snowball";
        _description = "Basic ranged attack.";

        _triggerDelay = 0.1f / 0.3f;
        _cooldown = 2f;
        _wpnDmgMod = .5f;
        _animationName = "Snowball";
        _atkSpdCoeff = 1f;

        _triggerParticleReference = "Particles/Arctic_Magic_Snowball";
        _impactParticleReference = "Particles/Arctic_Magic_Snowball_Break";
    }

    public override void   OnActivate ()
    {
        base.OnActivate();

        _owner.AnimationComponent.CrossFade(_animationName, ANIMATION_CROSSFADE_TIME);
        _currentTriggerDelay = _triggerDelay;

        _isFinished = false;
    }
    public override void    OnDeactivate ()
    {
        base.OnDeactivate();

        _triggered = false;
    }

    public override void    ActiveTick   (float deltaTime)
    {
        if(_currentTriggerDelay <= 0f)
        {
            if(!_triggered)
            {
                _triggered = true;

                GameObject snowball = ParticleManager.GetInstance().SpawnParticle(_triggerParticleReference,
                    _owner.transform.position + _owner.transform.forward * 1.5f,
                    Quaternion.LookRotation(_owner.transform.forward),
                    true);
                // Reset to unit scale before the routine starts setting the scale on its first
                // frame.
                snowball.transform.localScale = Vector3.one;

                ManagedCoroutine.Create(SnowballRoutine(snowball.GetComponent<ReuseableParticle>()));
            }
            else
            {
                // Finishes at 90% of the clip or when the clip stops; the snowball keeps flying in
                // its coroutine after that.
                if(_owner.AnimationComponent[_animationName].normalizedTime >= 0.9f || !_owner.AnimationComponent.IsPlaying(_animationName))
                {
                    _isFinished = true;
                }
            }
        }
        else
        {
            _currentTriggerDelay -= deltaTime;
        }
    }

    /// <summary>
    /// dmgScale multiplies _wpnDmgMod, so the 1 passed by SnowballRoutine gives normal damage.
    /// </summary>
    protected void OnEnemyHit (CombatActor actor, float dmgScale)
    {
        if (actor != null)
        {
            bool isCrit = false;
            int dmg = CalculateDamage(_wpnDmgMod * dmgScale, out isCrit);

            if(actor.WillTakeDamage(_owner, dmg, true, true))
            {
                actor.TakeDamage(_owner, dmg, _damageType, isCrit);
                _owner.OnTargetHit();
            }
        }
    }

    IEnumerator SnowballRoutine (ReuseableParticle snowball)
    {
        // If the spawned object has no ReuseableParticle, the routine does nothing.
        if(snowball)
        {
            Rotator r = snowball.GetComponentInChildren<Rotator>();

            Vector3 dir = snowball.transform.forward;
            float speed = 15f;
            float turnSpeed = 10f;
            float homingFactor = .2f;

            float scaleTime = 2f;
            // The loop covers 2 seconds of flight. Each frame, FuzzyLogic maps the time left onto
            // a scale between 1 and 6, a spin between 200 and 525 and a speed between 6.3 and 12.
            while(scaleTime > 0f)
            {
                scaleTime -= Time.deltaTime;
                float fuzzyTime = FuzzyLogic.IsItMin(scaleTime, 0f, 2f);
                float fuzzyScale = FuzzyLogic.Defuzzify(fuzzyTime, 1f, 6f);

                snowball.transform.localScale = new Vector3(fuzzyScale, fuzzyScale, fuzzyScale);

                r.xRotationSpeed = FuzzyLogic.Defuzzify(fuzzyTime, 200f, 525f);
                speed = FuzzyLogic.Defuzzify(fuzzyTime, 6.3f, 12f);

                // Homing only happens while the player is in front of the ball (positive dot
                // product); once the ball has passed the player, it flies straight on.
                if(Vector3.Dot(snowball.transform.forward, Vector3.Normalize(ActorManager.Player.transform.position - snowball.transform.position)) > 0)
                {
                    // MoveTowards shifts dir by at most 10 × 0.2 = 2 per second, e.g. 0.04 in a
                    // 0.02 s frame, so turns are gradual.
                    dir = Vector3.MoveTowards(dir, Vector3.Normalize(ActorManager.Player.transform.position - snowball.transform.position), turnSpeed * Time.deltaTime * homingFactor);
                }

                snowball.transform.position += dir * speed * Time.deltaTime;
                snowball.transform.rotation = Quaternion.LookRotation(dir);

                // At scale 6 this is a hit within 3 units of the player's position. The break
                // skips the frame wait and goes straight to the impact effect.
                if(Vector3.Distance(snowball.transform.position, ActorManager.Player.transform.position) <= fuzzyScale / 2f)
                {
                    OnEnemyHit(ActorManager.Player, 1f);

                    break;
                }

                yield return null;
            }

            GameObject part = ParticleManager.GetInstance().SpawnParticle(_impactParticleReference,
                snowball.transform.position,
                snowball.transform.rotation,
                true);
            part.transform.localScale = snowball.transform.localScale;

            snowball.Stop();
        }
    }
}
