/// <summary>
/// Abstract base that groups passive abilities and adds no state or behavior.
/// </summary>
public abstract class PlayerAbility_Passive : PlayerAbility {
	protected PlayerAbility_Passive() {}
}
