/// <summary>
/// Abstract base for primary abilities: when another ability that passes CanUseAbility is queued,
/// this one marks itself finished and stops its own animation.
/// </summary>
public abstract class PlayerAbility_Active_Primary : PlayerAbility_Active
{
    protected PlayerAbility_Active_Primary()
    {
    }

    public override void OnQueuedOtherAbility(PlayerAbility_Active _otherAbility)
    {
        base.OnQueuedOtherAbility(_otherAbility);

        if (_otherAbility.CanUseAbility && _otherAbility != this)
        {
            CancelAbility();
        }
    }

    private void CancelAbility()
    {
        _isFinished = true;
        Owner.AnimationComponent.Stop(_animationName);
    }
}
