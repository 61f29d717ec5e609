using UnityEngine;
using System;

/// <summary>
/// One challenge with several ranks, each with its own goal, gold reward and status; only the
/// current rank is read by the properties.
/// </summary>
public class MiniQuest {
	/// <summary>
	/// Order matters: properties compare with &gt;=, so new values must keep this ordering.
	/// </summary>
	public enum Status {
		HIDDEN,
		DISCOVERED,
		COMPLETED,
		CLAIMED
	};

	private string _name;
	private string _description;
	private int[] _targetGoals;
	/// <summary>
	/// Progress is shared across ranks and only reset on rank-up when the next goal equals the
	/// previous one.
	/// </summary>
	private int _currentProgress;
	private uint[] _goldRewards;
	private Status[] _status;

	private int _numRanks;
	private int _currentRank;

	private string _previousQuestInChain;

	// Difficulty rank is where the quests are the exact same, only different goal targets and 
	// gold rewards and quests are the same (so names and descriptions aren't incremental
	private bool _difficultyRank;

	// Base rank is used for challenge style quests which range along the same reward level (such as tier 1
	// to tier 5 of a category)
	private int _baseRank;

	/// <summary>
	/// Initializes a new instance of the <see cref="MiniQuest"/> class.
	/// </summary>
	/// <param name="name">Name of the quest.</param>
	/// <param name="description">Description of the quest.</param>
	/// <param name="numRanks">The total number of ranks for this particular quest.</param>
	/// <param name="goals">An array of integers for the reach goals for each rank.</param>
	/// <param name="goldRewards">An array of unsigned integers for the gold rewards at each rank.</param>
	/// <param name="previousQuestInChain">String for the name of the previous quest in the chain</param>
	/// <param name="difficultyRank">Determines if this are different difficulties, instead of new quests</param>
	/// <param name="baseRank">Rank offset added to the displayed rank.</param>
	public MiniQuest( string name, string description, int numRanks, int[] goals, uint[] goldRewards, string previousQuestInChain = null, bool difficultyRank = false, int baseRank = 0) {
		_name = name;
		_description = description;
		_targetGoals = goals;
		_currentProgress = 0;
		_goldRewards = goldRewards;

		_numRanks = numRanks;
		_previousQuestInChain = previousQuestInChain;

		_baseRank = baseRank;

		// numRanks sizes the status array; goals and goldRewards are indexed by rank and need at
		// least numRanks entries.
		_status = new Status[_numRanks];
		for ( int i = 0; i < _numRanks; i++ )
		{
			// All ranks start DISCOVERED, so HIDDEN only appears through save data.
			_status[i] = Status.DISCOVERED;
		}

		_difficultyRank = difficultyRank;

		_currentRank = 0;
	}

	/// <summary>
	/// Gets the name.
	/// </summary>
	/// <value>The name.</value>
	public string Name {
		get {
			// This will display the proper format with the proper rank in the user string.
			return ( _status[ _currentRank ] >= Status.DISCOVERED ) ? String.Format( _name, _currentRank + _baseRank + 1 ) : "???";
		}
	}
	
	/// <summary>
	/// Gets the description.
	/// </summary>
	/// <value>The description.</value>
	public string Description {
		get {
			if ( !_difficultyRank ) {
				return ( _status[ _currentRank ] >= Status.DISCOVERED ) ? String.Format( _description, _targetGoals[ _currentRank ] ) : "???";
			} else {
				// Difficulty quests support three ranks only; rank 3 or higher shows "???".
				switch ( _currentRank )
				{
				case 0:
					return String.Format( _description, Localization.instance.Get("difficultyNormal"));
                case 1:
					return String.Format( _description, Localization.instance.Get("difficultyHard"));
                case 2:
					return String.Format( _description, Localization.instance.Get("difficultyVeryHard"));
				default:
					return "???";
				}
			}
		}
	}

	/// <summary>
	/// Can it be displayed to the user?
	/// </summary>
	/// <value>True if it can; otherwise false</value>
	public bool CanDisplay {
		get {
			if ( _previousQuestInChain != null )
			{
				// Visible only after the previous quest is complete and claimed, and hidden again
				// once this rank is claimed.
				return MiniQuestManager.MiniQuestIsCompleteAndClaimed( _previousQuestInChain ) && ( !IsComplete || ( IsComplete && !WasClaimed ) );
			}
			else
			{
				return !IsComplete || ( IsComplete && !WasClaimed );
			}
		}
	}

	/// <summary>
	/// Gets the goal amount for the miniquest.
	/// </summary>
	/// <value>The goal amount.</value>
	public int TargetGoal {
		get {
			return _targetGoals[ _currentRank ];
		}
	}

	/// <summary>
	/// Gets the current progress toward the goal.
	/// </summary>
	/// <value>The current progress.</value>
	public int CurrentProgress {
		get {
			return _currentProgress;
		}
	}

	/// <summary>
	/// Gets the normalized progress toward the goal.
	/// </summary>
	/// <value>The normalized progress.</value>
	public float NormalizedProgress {
		get {
			// Progress mapped over 0 to the current rank's goal.
			return AI.FuzzyLogic.IsItMax( _currentProgress, 0, _targetGoals[ _currentRank ], true );
		}
	}

	/// <summary>
	/// Gets the current status.
	/// </summary>
	/// <value>The current status.</value>
	public Status CurrentStatus {
		get {
			return _status[ _currentRank ];
		}
	}

	/// <summary>
	/// Is this quest complete?
	/// </summary>
	/// <value><c>true</c> if this instance complete; otherwise, <c>false</c>.</value>
	public bool IsComplete {
		get {
			return _status[ _currentRank ] >= Status.COMPLETED;
		}
	}

	/// <summary>
	/// Did the player cross the finish line and claim the reward toward their bank account?
	/// </summary>
	/// <value><c>true</c> if this instance was claimed; otherwise, <c>false</c>.</value>
	public bool WasClaimed {
		get {
			return _status[ _currentRank ] == Status.CLAIMED;
		}
	}

	/// <summary>
	/// Gets the reward amount for this quest.
	/// </summary>
	/// <value>The reward amount.</value>
	public uint RewardAmount {
		get {
			return _goldRewards[ _currentRank ];
		}
	}

	/// <summary>
	/// Gets the current rank for this quest.
	/// </summary>
	/// <value>The current rank.</value>
	public int CurrentRank {
		get {
			return _currentRank;
		}
	}

	/// <summary>
	/// Injects the save data.
	/// </summary>
	/// <param name="progress">Current travel on the goal.</param>
	/// <param name="currentRank">Current rank of the quest.</param>
	/// <param name="currentStatus">Current status of the quest.</param>
	public void InjectSaveData( int progress, int currentRank, Status currentStatus) {
		_currentProgress = progress;
		// currentRank is not range-checked; a value at or above numRanks makes later property
		// reads throw.
		_currentRank = currentRank;

		for ( int i = 0; i < _numRanks; i++ ) {
			// Earlier ranks are treated as claimed and later ranks as discovered, so only the
			// current rank's status comes from the save.
			if ( i < _currentRank ) {
				_status[i] = Status.CLAIMED;
			} else if ( i == _currentRank ) {
				_status[i] = currentStatus;
			} else {
				_status[i] = Status.DISCOVERED;
			}
		}
	}

	/// <summary>
	/// Marks a description as discovered.
	/// </summary>
	public void Discover() {
		_status[_currentRank] = Status.DISCOVERED;
	}

	/// <summary>
	/// Increments the goal by a given count.
	/// </summary>
	/// <param name="count">The amount that progress should advance.</param>
	public void IncrementGoal( int count ) {
		_currentProgress += count;

		// Checked against the current rank's goal; progress beyond the goal is kept for the next
		// rank.
		if ( _currentProgress >= _targetGoals[ _currentRank ] && _status[ _currentRank ] != Status.CLAIMED ) {
			// A CLAIMED rank is left as it is and never reset to COMPLETED.
			Complete();
		}
	}

	/// <summary>
	/// Claims the reward for completing this quest, marks this rank as claimed,
	/// and advances the player to the next rank if there is one.
	/// </summary>
	public void ClaimReward() {
		AudioManager.GetInstance().PlaySound( ActorManager.Player.transform, ResourceManager.GetResource("Sounds/Global/all_action_sfx_gold_01") as AudioClip, 0.5f, 1f );

		// Gold is added on every call; nothing here prevents claiming the same rank twice.
		ActorManager.Player.AddGold( _goldRewards[ _currentRank ] );
		_status[_currentRank] = Status.CLAIMED;
		// The last rank stays CLAIMED and does not advance.
		if ( _currentRank < _numRanks - 1 ) {
			RankUp();
		}
	}

	/// <summary>
	/// Marks a quest as completed (but not claimed).
	/// </summary>
	private void Complete() {
		_status[_currentRank] = Status.COMPLETED;
	}

	/// <summary>
	/// Marks a quest as having advanced to the next status.
	/// </summary>
	private void RankUp() {
		_currentRank++;

		// Equal goals mean a repeat of the same count, so progress restarts; rising goals keep
		// progress, for example 8 of goals 5 then 10 stays at 8.
		if ( _targetGoals[ _currentRank ] == _targetGoals[ _currentRank - 1 ] ) {
			_currentProgress = 0;
		}

		// Leftover progress can complete the new rank at once.
		if ( _currentProgress >= _targetGoals[ _currentRank ] ) {
			Complete();
		} else {
			Discover();
		}
	}
}
