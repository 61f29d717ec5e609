/// <summary>
/// Sets the stats of a boss ability with no animation or trigger particle: a 0.5 s trigger delay, a
/// 5 s cooldown and an impact particle. It overrides none of EnemyAbility_Active's behavior.
/// </summary>
public class EnemyAbility_DimensionalRift_Boss_DarkGrowth : EnemyAbility_Active
{
    public EnemyAbility_DimensionalRift_Boss_DarkGrowth(Enemy owner)
    {
        _abilityStat = AbilStat.INTELLIGENCE;
        _damageType = DmgType.MAGICAL;
        _owner = owner;
        _name = "Dark Growth";
        _animationName = null;
        _triggerDelay = 0.5f;
        _cooldown = 5.0f;
        _wpnDmgMod = 1f;
        _atkSpdCoeff = 1.0f;
        _triggerParticleReference = null;
        _impactParticleReference = "Particles/caveSwarm_growth";
    }
}
