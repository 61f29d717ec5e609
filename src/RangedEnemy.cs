using UnityEngine;

/// <summary>
/// Represents a basic ranged enemy that maintains optimal distance from the player
/// </summary>
public abstract class RangedEnemy : Enemy
{

    #region Protected Methods

    /// <summary>
    /// Called when this enemy is added to the level
    /// </summary>
    public override void Initialize()
    {
        base.Initialize();
        _checkStateInterval = 0.5f;
        _currentCheckStateInterval = 0.5f;
        _rotateSpeed = 5f;
        InitializeHealth();
    }

    /// <summary>
    /// Initializes the AI states for this enemy
    /// </summary>
    protected override void InitializeStates()
    {
        base.InitializeStates();
    }

    /// <summary>
    /// Checks for changes in AI state
    /// </summary>
    /// <returns><c>true</c> if an AI state change was made, <c>false</c> otherwise</returns>
    protected override bool CheckForStateChange()
    {
        // No target means no distance to compare, so the state is kept.
        if (!_target)
            return false;

        if (DistanceToTarget < _desiredRange)
        {
            // The chance to back away falls from 0.5 as the target nears the edge of the desired
            // range, so a target at distance zero gives the highest roll chance and one at the
            // desired range gives none.
            float run = AI.FuzzyLogic.Defuzzify(AI.FuzzyLogic.IsItMin(DistanceToTarget, 0f, _desiredRange, true), 0f, 0.5f);
            if (SoldaTia.RollForSuccess(run))
            {
                GoToState("reposition");
                return true;
            }
        }

        return false;
    }

    #endregion

}
