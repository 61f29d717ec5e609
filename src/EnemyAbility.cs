/*
 * Base for enemy abilities: it holds the owner and the resource paths of the trigger and impact
 * particles. On Equip it requests each set path from ResourceManager and skips null or empty ones.
 */
using UnityEngine;

public class EnemyAbility : BaseAbility {
    protected Enemy _owner;

    protected string _triggerParticleReference;
    protected string _impactParticleReference;

    public EnemyAbility() {}

    /// <summary>
    /// Looked up from ResourceManager on each access, not stored.
    /// </summary>
    protected Object _triggerParticleResource {
        get { return ResourceManager.GetResource(_triggerParticleReference); }
    }

    protected Object _impactParticleResource {
        get { return ResourceManager.GetResource(_impactParticleReference); }
    }

    public override void Equip() {
        base.Equip();

        // The result is discarded; the call is made only for what ResourceManager does on request.
        if (!string.IsNullOrEmpty(_triggerParticleReference)) {
            ResourceManager.GetResource(_triggerParticleReference);
        }

        if (!string.IsNullOrEmpty(_impactParticleReference)) {
            ResourceManager.GetResource(_impactParticleReference);
        }
    }
}
