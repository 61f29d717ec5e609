/// <summary>
/// Buff_GCD_Reduction represents the buff for 
/// reducing an actor's GCD by half.
/// </summary>
public class Buff_GCD_Reduction : Buff
{
	/// <summary>
	/// This buff sets no buff type, power or stat change here; the constant is only declared.
	/// </summary>
	public const float GCD_REDUCTION_AMOUNT = 50f;
	
	//	CONSTRUCTORS
	public Buff_GCD_Reduction(CombatActor affected)
	{
		_name = "Efficiency";
		_duplicateResponse = DuplicateEffectResponse.REFRESH;
		_affectedActor = affected;
		_affectedActorName = _affectedActor.name;
		// Stays until cancelled, since no duration is given.
		_lastsUntilCancelled = true;
	}
}
