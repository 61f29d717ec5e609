/*
 * Runs an arena scene either as an endless series of monster waves or as a one-on-one fight
 * against a PlayerEnemy, with the mode set through static setters before Start. In wave mode,
 * BeginWave advances the static wave counter, shuffles the spawn points and, after an alert,
 * spawns that wave's table of SpawnContainer entries. Each kill event lowers a remaining count,
 * and reaching zero runs EndWaveRoutine, which awards points and starts the next wave. In PvP mode
 * the opponent is spawned and an intro coroutine plays. Update then calls CompletePvpMatch on the
 * first death, which plays an outro and opens the end-of-match menu.
 */
using UnityEngine;
using System.Collections;

public class ArenaManager : MonoBehaviour
{
    /// <summary>
    /// Current wave number, shared statically and read by every spawn table. Start never resets it,
    /// so it carries over between arena scenes. BeginWave raises it by one before each wave and
    /// sets it back to 1 when it reaches 100, so wave 99 is followed by wave 1.
    /// </summary>
    public static int waveNum;

    /// <summary>
    /// Spawn points used by SpawnWave. Entry i of a wave's table spawns at arenaSpawnPoints[i], so
    /// the array needs at least as many points as the largest table, which has five entries.
    /// ShuffleSpawns reorders it in place before every wave, so which point gets which entry
    /// changes from wave to wave.
    /// </summary>
    public ArenaSpawnMessenger[] arenaSpawnPoints;

    /// <summary>
    /// Selects the mode that Start runs; it is set by SetAsPvpMatch or SetAsMonsterMatch. Because
    /// it is static, it keeps its value across scene loads until one of those setters is called
    /// again.
    /// </summary>
    private static bool _isPvpMatch = false;
    /// <summary>
    /// Opponent spawned for the current PvP match. Update checks for the end of a match only while
    /// this is non-null, which in wave mode it is not, unless a PvP match spawned one.
    /// </summary>
    private static PlayerEnemy _enemy = null;
    
    /// <summary>
    /// Opponent data for PvP. SetOpponent fills it. Start draws a random opponent for the player's
    /// current level only when it is still null, so a value set earlier is reused.
    /// </summary>
    private static PlayerEnemy.PlayerEnemyDataContainer _pvpOpponentData = null;
    public static PlayerEnemy.PlayerEnemyDataContainer pvpOpponentData
    {
        get
        {
            return _pvpOpponentData;
        }
    }

    /// <summary>
    /// Cleared by Start and BeginPvpMatch and set by CompletePvpMatch. Update checks it so that a
    /// match is completed only once.
    /// </summary>
    private static bool _matchIsOver = false;
    public static bool matchIsOver
    {
        get
        {
            return _matchIsOver;
        }
    }

    /// <summary>
    /// Result of the last PvP match. CompletePvpMatch writes it and PvpMatchEndRoutine reads it to
    /// pick its message; it keeps its previous value until a match ends.
    /// </summary>
    private static bool _matchWon = false;
    public static bool matchWon
    {
        get
        {
            return _matchWon;
        }
    }

    /// <summary>
    /// Countdown and result label, created in Start only for PvP matches, so wave mode leaves both
    /// fields null. When not in use, the parent sits at the position of Constants.Instance.deadZone
    /// rather than being deactivated.
    /// </summary>
    private GameObject _notificationParent = null;
    private UILabel _notificationLabel = null;

    /// <summary>
    /// Wave summary panel. It is created in both modes and stays inactive until EndWaveRoutine
    /// shows it.
    /// </summary>
    private Arena_WaveCompleteMessage _waveCompleteMessage;

    /// <summary>
    /// Kill events still needed to finish the wave. SpawnWave adds to it as enemies appear and
    /// OnEnemyKilled subtracts from it. It is back at zero whenever a wave ends, so it needs no
    /// reset between waves.
    /// </summary>
    private int _numEnemiesRemaining = 0;

    /// <summary>
    /// Time.timeSinceLevelLoad at the moment the current wave's enemies were spawned;
    /// EndWaveRoutine uses it to report the completion time.
    /// </summary>
    private float _timeStarted;

	private static ArenaManager _instance = null;
	/// <summary>
	/// Finds the scene's ArenaManager on first use and caches it. Unity's overloaded null
	/// comparison treats a destroyed object as null, so after a scene change the search runs again
	/// instead of returning the dead reference.
	/// </summary>
	public static ArenaManager GetInstance()
	{
		if ( _instance == null )
		{
			_instance = (ArenaManager) FindObjectOfType( typeof( ArenaManager ) );
		}
		
		return _instance;
	}

    void Start()
    {
        // Static state survives scene loads, so the over flag left by a previous match is cleared
        // before anything reads it.
        _matchIsOver = false;

        if ( _isPvpMatch )
        {
            // The label is spawned at the dead-zone position and parented under the interface
            // root. The PvP routines move it to the centre (localPosition zero) while it is shown
            // and back to the dead zone afterwards.
            _notificationParent = (GameObject) Instantiate( ResourceManager.GetResource( "GUI/Menus/PvpArena/notificationLabel" ), Constants.Instance.deadZone.position, Quaternion.identity );
            _notificationParent.transform.parent = InterfaceManager.GetInstance().transform;
            // Assigning transform.parent keeps the world scale, so the local scale is forced to
            // one here. The countdown later takes the z component of its scale from this value.
            _notificationParent.transform.localScale = Vector3.one;
            _notificationLabel = _notificationParent.GetComponentInChildren<UILabel>();
            // Cleared so that nothing shows until the intro writes the countdown.
            _notificationLabel.text = string.Empty;
        }

        // Spawned through ParticleManager under the interface root and deactivated at once.
        // EndWaveRoutine activates it and moves it into view.
        _waveCompleteMessage = ParticleManager.GetInstance().SpawnParticle( ResourceManager.GetResource( "GUI/Arenas/WaveCompleteMessage" ), Constants.Instance.deadZone.position, Quaternion.identity, InterfaceManager.GetInstance().transform ).GetComponent<Arena_WaveCompleteMessage>();
        _waveCompleteMessage.transform.localScale = Vector3.one;
        _waveCompleteMessage.gameObject.SetActive( false );

        if ( !_isPvpMatch )
        {
            // Wave mode counts kills through the player's enemy-killed event, while PvP polls both
            // fighters for death in Update.
            ActorManager.Player.onEnemyKilledEvent += OnEnemyKilled;
            BeginWave();
        }
        else
        {
            if ( _pvpOpponentData == null )
            {
                // The random pick is based on the player's current level and stored in the static
                // field, so pvpOpponentData also returns it.
                _pvpOpponentData = PlayerEnemy.GetRandomOpponent( ActorManager.Player.Stats.CurrentLevel );
            }
            BeginPvpMatch();
        }
    }

    void Update()
    {
        // Runs only while a PvP match is in progress. The opponent is checked first, so if both
        // fighters are dead on the same frame the match counts as a win. CompletePvpMatch sets
        // _matchIsOver, so later frames skip this block.
        if ( !_matchIsOver && _enemy != null )
        {
            if ( _enemy.IsDead() )
            {
                CompletePvpMatch( true );
            }
            else if ( ActorManager.Player.IsDead() )
            {
                CompletePvpMatch( false );
            }
        }
    }

    /// <summary>
    /// Must be called before the arena scene's Start runs, because Start reads the mode only once.
    /// </summary>
    public static void SetAsPvpMatch()
    {
        _isPvpMatch = true;
    }

    /// <summary>
    /// Like the mode, this must be set before Start. Passing null lets Start choose a random
    /// opponent.
    /// </summary>
    public static void SetOpponent( PlayerEnemy.PlayerEnemyDataContainer opponentData )
    {
        _pvpOpponentData = opponentData;
    }

    /// <summary>
    /// Spawns the opponent at the scene's SpawnPlayerEnemyMessenger and starts the intro. Storing
    /// the spawned enemy in _enemy arms the death checks in Update immediately, so those checks run
    /// while the intro is still playing.
    /// </summary>
    private void BeginPvpMatch()
    {
        _matchIsOver = false;

        SpawnPlayerEnemyMessenger spawner = (SpawnPlayerEnemyMessenger) FindObjectOfType( typeof( SpawnPlayerEnemyMessenger ) );
        // The PlayerEnemy returned by Spawn is the one that Update watches.
        _enemy = spawner.Spawn( _pvpOpponentData );

        ManagedCoroutine.Create( PvpMatchBeginRoutine() );
    }

    /// <summary>
    /// Ends the PvP match and records the result. _matchIsOver is set first, so Update stops
    /// polling from the next frame. Both fighters are then taken off StatusEffectManager's list and
    /// the HUD's player status icons are cleared before the outro coroutine starts.
    /// </summary>
    public void CompletePvpMatch( bool victory )
    {
        _matchIsOver = true;
        _matchWon = victory;

        StatusEffectManager.GetInstance().RemoveAffectedActor( _enemy );
        StatusEffectManager.GetInstance().RemoveAffectedActor( ActorManager.Player );

        InterfaceManager.GetInstance().HUD.RemoveAllPlayerStatusEffectIcons();

        ManagedCoroutine.Create( PvpMatchEndRoutine() );
    }

    /// <summary>
    /// Intro sequence. It locks input, spins the camera pivot around a point between the fighters
    /// for five seconds, returns the camera to the player, plays a 3-2-1-FIGHT countdown, and then
    /// restores everything it changed. The UI camera's touch and mouse settings are saved first and
    /// written back at the end, so the intro leaves them as it found them instead of forcing them
    /// on.
    /// </summary>
    private IEnumerator PvpMatchBeginRoutine()
    {
        bool prevTouch = Constants.Instance.uiCamera.useTouch;
        bool prevMouse = Constants.Instance.uiCamera.useMouse;

        Constants.Instance.uiCamera.useTouch = false;
        Constants.Instance.uiCamera.useMouse = false;

        // InputManager may not exist; the unblock at the end of the routine uses the same guard.
        if ( InputManager.hasInstance )
        {
            InputManager.Instance.BlockInput( true );
        }

        // The HUD stays hidden for the whole intro and is shown again once the countdown is done.
        InterfaceManager.GetInstance().HUD.Show( false );

        // The camera offset is turned off for the orbit, and EnableOffset near the end of the
        // routine turns it back on.
        CameraManager.GetInstance().DisableOffset();
        CameraManager.GetInstance().SetZoomDistance( 0.4f, 0.0f );

        // The opponent is found by a scene search rather than taken from _enemy. It stays in the
        // puppet state until the countdown ends and then goes to idle.
        PlayerEnemy enemy = (PlayerEnemy) FindObjectOfType( typeof( PlayerEnemy ) );
        enemy.GoToState( "puppet" );

        // Turns the player toward the opponent along the normalized direction between their
        // positions.
        ActorManager.Player.SetLookDirection( Vector3.Normalize( enemy.transform.position - ActorManager.Player.transform.position ), false );
        // preventIdle stays true through the intro and is cleared just before input returns.
        ActorManager.Player.preventIdle = true;
        ActorManager.Player.DrawWeapons();

        // A Rotator added to the camera's master pivot spins it about the y axis, with
        // yRotationSpeed set to 40, during the five-second wait. It is destroyed after the wait
        // and the pivot is then eased back.
        Rotator rot = CameraManager.GetInstance().masterPivotTransform.gameObject.AddComponent<Rotator>();
        rot.yRotationSpeed = 40.0f;

        // A temporary empty object at the midpoint (Lerp at 0.5) gives the camera a target between
        // the two fighters. For example, fighters at x = 0 and x = 10 put it at x = 5. It is
        // destroyed after the wait.
        Transform t = new GameObject( "tempTransform" ).transform;
        t.transform.position = Vector3.Lerp( ActorManager.Player.transform.position, enemy.transform.position, 0.5f );
        CameraManager.GetInstance().SetTarget( t, 0.0f );
        
        CameraManager.GetInstance().SetZoomDistance( 0.65f, 0.1f );
        // WaitForSeconds counts scaled time, so the length of this pause follows the current time
        // scale.
        yield return new WaitForSeconds( 5.0f );

        Destroy( rot );
        Destroy( t.gameObject );

        // After the orbit the camera follows the player again and the zoom goes back to 1.0.
        CameraManager.GetInstance().SetTarget( ActorManager.Player.transform, 0.5f );
        CameraManager.GetInstance().SetZoomDistance( 1.0f, 0.5f );

        // Eases the pivot back to identity rotation over 0.5 seconds, because the Rotator left it
        // turned at whatever angle it had reached. Each step slerps from the current rotation,
        // using a factor that AI.FuzzyLogic.IsItMin derives from the remaining time within the 0
        // to 0.5 range.
        float rotTime = 0.5f;
        while ( rotTime > 0.0f )
        {
            // GameManager's realTimeDelta is used when a GameManager exists; otherwise each frame
            // counts as one Time.fixedDeltaTime step.
            float deltaTime = GameManager.hasInstance ? GameManager.GetInstance().realTimeDelta : Time.fixedDeltaTime;
            rotTime -= deltaTime;

            CameraManager.GetInstance().masterPivotTransform.rotation = Quaternion.Slerp( CameraManager.GetInstance().masterPivotTransform.rotation, Quaternion.identity, AI.FuzzyLogic.IsItMin( rotTime, 0.0f, 0.5f, true ) );
            yield return null;
        }

        // The text is cleared before the label moves to the centre, so no stale text appears
        // there.
        _notificationLabel.text = string.Empty;
        _notificationParent.transform.localPosition = Vector3.zero;

        // Counts i = 3, 2, 1, 0 and shows "3...", "2...", "1..." and then "FIGHT!". Each step
        // lasts about one second of scaled time.
        for ( int i = 3; i >= 0; i-- )
        {
            if ( i == 0 )
            {
                _notificationLabel.text = "FIGHT!";
            }
            else
            {
                _notificationLabel.text = i + "...";
            }

            float scaleTime = 1.0f;
            // Resets the label scale at the start of each countdown step.
            _notificationLabel.transform.localScale = new Vector3( 50.0f, 50.0f, 1.0f );

            // Per-frame animation of scale and alpha over one second. It steps by Time.deltaTime,
            // which is scaled time, unlike the camera ease above.
            while ( scaleTime > 0.0f )
            {
                scaleTime -= Time.deltaTime;
                float fuzzyTime = AI.FuzzyLogic.IsItMin( scaleTime, 0.0f, 1.0f, true );
                // The z component comes from the parent's local scale, which Start set to one.
                // Only x and y are eased, both with the same SoldaTia.Ease call (value arguments
                // 75 and 50, progress fuzzyTime), so the text scales evenly.
                Vector3 scale = _notificationParent.transform.localScale;

                scale.x = SoldaTia.Ease( SoldaTia.EasingMode.EaseOutQuad, 75.0f, 50.0f, fuzzyTime );
                scale.y = SoldaTia.Ease( SoldaTia.EasingMode.EaseOutQuad, 75.0f, 50.0f, fuzzyTime );

                _notificationLabel.transform.localScale = scale;

                // Alpha is eased on the same progress value, with value arguments 1 and -1.
                _notificationLabel.alpha = SoldaTia.Ease( SoldaTia.EasingMode.EaseOutQuad, 1.0f, -1.0f, fuzzyTime );
                yield return null;
            }
        }

        // After FIGHT! the label is parked at the dead zone and its scale is reset, so the outro
        // starts from the same state.
        _notificationParent.transform.position = Constants.Instance.deadZone.position;
        _notificationLabel.transform.localScale = new Vector3( 50.0f, 50.0f, 1.0f );

        // Restoration mirrors the setup: the HUD, camera offset, idle behaviour, UI camera input
        // flags and input blocking are all put back before the opponent is released.
        InterfaceManager.GetInstance().HUD.Show( true );

        CameraManager.GetInstance().EnableOffset();

        ActorManager.Player.preventIdle = false;

        Constants.Instance.uiCamera.useTouch = prevTouch;
        Constants.Instance.uiCamera.useMouse = prevMouse;

        if ( InputManager.hasInstance )
        {
            InputManager.Instance.BlockInput( false );
        }

        // The opponent is released to idle last, after the player already has input again.
        enemy.GoToState( "idle" );
    }

    /// <summary>
    /// Outro sequence. It sets time scale 0.3 through GameManager, shows the result label with a
    /// one-second scale and fade animation, holds it for two seconds, restores time scale 1 and
    /// opens the end-of-match menu. The text uses NGUI colour markup, where [-] closes the colour.
    /// </summary>
    private IEnumerator PvpMatchEndRoutine()
    {
        GameManager.SetTimeScale( 0.3f );

        if ( _matchWon )
        {
            _notificationLabel.text = "[00FF00]YOU WON[-]";
        }
        else
        {
            _notificationLabel.text = "[FF0000]OPPONENT WON[-]";
        }

        float scaleTime = 1.0f;
        _notificationParent.transform.localPosition = Vector3.zero;

        _notificationLabel.transform.localScale = new Vector3( 50.0f, 50.0f, 1.0f );

        // This loop steps by scaled Time.deltaTime, while the hold below steps by realTimeDelta
        // when a GameManager exists.
        while ( scaleTime > 0.0f )
        {
            scaleTime -= Time.deltaTime;
            float fuzzyTime = AI.FuzzyLogic.IsItMin( scaleTime, 0.0f, 1.0f, true );
            Vector3 scale = _notificationParent.transform.localScale;

            scale.x = SoldaTia.Ease( SoldaTia.EasingMode.EaseOutQuad, 75.0f, 50.0f, fuzzyTime );
            scale.y = SoldaTia.Ease( SoldaTia.EasingMode.EaseOutQuad, 75.0f, 50.0f, fuzzyTime );

            _notificationLabel.transform.localScale = scale;

            // Alpha here uses value arguments 0 and 1, whereas the countdown uses 1 and -1.
            _notificationLabel.alpha = SoldaTia.Ease( SoldaTia.EasingMode.EaseOutQuad, 0.0f, 1.0f, fuzzyTime );
            yield return null;
        }

        // Two-second hold, stepped the same way as the intro's camera ease.
        float waitTime = 2.0f;
        while ( waitTime > 0.0f )
        {
            float deltaTime = GameManager.hasInstance ? GameManager.GetInstance().realTimeDelta : Time.fixedDeltaTime;
            waitTime -= deltaTime;
            yield return null;
        }

        _notificationParent.transform.position = Constants.Instance.deadZone.position;
        _notificationLabel.transform.localScale = new Vector3( 50.0f, 50.0f, 1.0f );

        // The time scale is set back to 1 before the end-of-match menu is pushed.
        GameManager.SetTimeScale( 1.0f );
        InterfaceManager.GetInstance().PushMenu( InterfaceManager.MenuType.PvpArenaEndMatch, null, null );
    }

    /// <summary>
    /// Selects wave mode for the next Start.
    /// </summary>
    public static void SetAsMonsterMatch()
    {
        _isPvpMatch = false;
    }

    /// <summary>
    /// Advances to the next wave and schedules its spawn. Starting from the default 0, the first
    /// wave is 1. After wave 99, waveNum becomes 100 and is immediately set to 1, so the next wave
    /// uses the wave-1 table. The spawn points are shuffled before the routine runs, so SpawnWave
    /// sees the new order.
    /// </summary>
    private void BeginWave()
    {
        waveNum++;
        if ( waveNum == 100 )
        {
            waveNum = 1;
        }

        ShuffleSpawns();
        ManagedCoroutine.Create( BeginWaveRoutine() );
    }

    /// <summary>
    /// Waits 2 s, shows the localized "waveAlert" text, waits 5 s more and then spawns. Both waits
    /// are in scaled time, so at normal speed a wave starts about seven seconds after BeginWave.
    /// The start time is recorded after spawning, so the reported duration leaves out these pauses.
    /// </summary>
    private IEnumerator BeginWaveRoutine()
    {
        yield return new WaitForSeconds( 2 );

        InterfaceManager.GetInstance().questAlert.ShowAlert( Localization.instance.Get( "waveAlert" ), false );

        yield return new WaitForSeconds( 5 );

        SpawnWave();

        _timeStarted = Time.timeSinceLevelLoad;
    }

    /// <summary>
    /// Reports the finished wave, rewards it and starts the next one. The duration is split into
    /// whole minutes and leftover seconds. For example, 135.6 s gives min = 2 and seconds = 15.6,
    /// which the label shows as "2 Minutes and 16 Seconds" because F0 rounds.
    /// </summary>
    private IEnumerator EndWaveRoutine()
    {
        float seconds = Time.timeSinceLevelLoad - _timeStarted;
        float min = Mathf.FloorToInt( seconds / 60.0f );
        seconds -= min * 60.0f;

        // The reward is five arena points per wave number, so wave 7 pays 35. The message below
        // shows the same product.
        ActorManager.Player.AddArenaPoints( (uint) ( 5 * waveNum ) );

        // Keeps the player's best wave. After the counter wraps to 1, the stored record keeps its
        // higher value.
        if ( waveNum > ActorManager.Player.highestArenaWave )
        {
            ActorManager.Player.highestArenaWave = waveNum;
        }

        _waveCompleteMessage.gameObject.SetActive( true );

        _waveCompleteMessage.detailsLabel.text = "Time: " + min.ToString( "F0" )+ " Minutes and " + seconds.ToString( "F0" ) + " Seconds\nArena Points: "  + ( waveNum * 5 );

        // Shown at the centre of its parent. After the 5.41 s scaled-time wait it goes back to the
        // dead zone and is deactivated.
        _waveCompleteMessage.transform.localPosition = Vector3.zero;

        yield return new WaitForSeconds( 5.41f );

        _waveCompleteMessage.transform.position = Constants.Instance.deadZone.position;
        _waveCompleteMessage.gameObject.SetActive( false );

        // Chains the next wave, which makes the wave loop endless. BeginWave is called only from
        // here and from Start.
        BeginWave();
    }

    /// <summary>
    /// Fisher–Yates shuffle in place. Walking n down from the last index, each slot swaps with a
    /// random index in 0..n, because Next(n + 1) excludes its upper bound. For example, with three
    /// points: n = 2 picks from 0..2, then n = 1 picks from 0..1. Arrays of zero or one element are
    /// left unchanged. A new System.Random is created on each call.
    /// </summary>
    private void ShuffleSpawns()
    {
        System.Random r = new System.Random();

        int n = arenaSpawnPoints.Length;

        while ( n > 1 )
        {
            n--;
            int k = r.Next( n + 1 );
            ArenaSpawnMessenger value = arenaSpawnPoints[k];
            arenaSpawnPoints[k] = arenaSpawnPoints[n];
            arenaSpawnPoints[n] = value;
        }
    }

    /// <summary>
    /// Kill handler registered in Start for wave mode; null reports are ignored. Only the step that
    /// lands exactly on zero starts EndWaveRoutine, so it fires once per wave. For example, a wave
    /// with one Alpha and one other enemy starts the count at 5 and ends on the fifth counted kill.
    /// </summary>
    private void OnEnemyKilled( Enemy e )
    {
        if ( e != null )
        {
            _numEnemiesRemaining--;
            if ( _numEnemiesRemaining == 0 )
            {                
                ManagedCoroutine.Create( EndWaveRoutine() );
            }
        }
    }

    /// <summary>
    /// Chooses the table for the current wave and spawns every entry, each at the shuffled spawn
    /// point with the same index. Waves 1–10 and 51–60 use the jungle table, 11–20 and 61–70
    /// desert, 21–30 and 71–80 cave, and 31–50 and 81–100 the mixed table. A wave outside those
    /// ranges gets no table and spawns nothing.
    /// </summary>
    private void SpawnWave()
    {
        SpawnContainer[] spawns = null;
        // && binds tighter than ||, so each condition reads as two separate inclusive ranges.
        if ( waveNum >= 1 && waveNum <= 10 || waveNum >= 51 && waveNum <= 60 )
        {
            spawns = GetJungleSpawns();
        }
        else if ( waveNum >= 11 && waveNum <= 20 || waveNum >= 61 && waveNum <= 70 )
        {
            spawns = GetDesertSpawns();
        }
        else if ( waveNum >= 21 && waveNum <= 30 || waveNum >= 71 && waveNum <= 80 )
        {
            spawns = GetCaveSpawns();
        }
        else if ( waveNum >= 31 && waveNum <= 50 || waveNum >= 81 && waveNum <= 100 )
        {
            spawns = GetAnySpawns();
        }

        // A null or empty table skips spawning, so nothing is added to the remaining count.
        if ( spawns != null && spawns.Length > 0 )
        {
            for ( int i = 0; i < spawns.Length; i++ )
            {
                // A Swarm entry spawns three enemies; every other type spawns one.
                int swarmCount = 1;
                if ( spawns[i].enemyType == Enemy.EnemyType.Swarm )
                {
                    swarmCount = 3;
                }

                while ( swarmCount > 0 )
                {
                    swarmCount--;

                    // Spawn points are indexed by table entry, not by enemy, so all three members
                    // of a swarm share point i.
                    Enemy enemy = arenaSpawnPoints[i].Spawn( spawns[i].level, spawns[i].enemyType, spawns[i].enemyDifficulty, spawns[i].enemyStyle );
                    // A failed spawn returns null and adds nothing to the remaining count.
                    if ( enemy != null )
                    {
                        // An Alpha adds four to the count rather than one, so four kill events are
                        // needed to clear it.
                        if ( enemy.enemyType == Enemy.EnemyType.Alpha )
                        {
                            _numEnemiesRemaining += 4;
                        }
                        else
                        {
                            _numEnemiesRemaining++;
                        }

                        // Each spawned enemy is marked as seen, given the player as its target and
                        // sent to CombatIdle, so it starts in combat with the player right away.
                        enemy.hasBeenSeenByPlayer = true;
                        enemy.OnBecameVisible();

                        enemy.SetTarget( ActorManager.Player );
                        enemy.GoToState( "CombatIdle" );
                    }

                    // In an Elite swarm only the first of the three is Elite, because the entry is
                    // rewritten to Normal after the first spawn. SpawnContainer is a struct, so
                    // assigning through spawns[i] changes the array slot itself and later
                    // iterations read Normal.
                    if ( spawns[i].enemyType == Enemy.EnemyType.Swarm && spawns[i].enemyDifficulty == Enemy.EnemyDifficulty.Elite )
                    {
                        spawns[i].enemyDifficulty = Enemy.EnemyDifficulty.Normal;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Builds the jungle table for waves 1–10 and 51–60; each pair, such as 1 and 51, shares one
    /// layout. Regular entries get level NGUITools.RandomRange(waveNum, waveNum), which with equal
    /// bounds is the wave number itself (level 57 on wave 57). Boss entries use the player's level
    /// plus two. Layouts grow from two Normal entries to five, then mix in Elites, and end with a
    /// jungle boss plus two Normal entries. Any other wave number returns null.
    /// </summary>
    private SpawnContainer[] GetJungleSpawns()
    {
        SpawnContainer[] spawns = null;
        int low = waveNum;
        int high = waveNum;

        // Weights passed to AI.FuzzyLogic.ChooseState, in the order named beside them. The chosen
        // index plus one is cast to Enemy.EnemyType. Swarm has weight 0.0 and Rusher 0.2, against
        // 1.0 for each of the others.
        float[] weights = {
                              1.0f, // REG
                              1.0f, // DOG
                              1.0f, // PITCHER
                              0.2f, // RUSHER
                              0.0f, // SWARM
                              1.0f // CASTER
                          };

        switch ( waveNum )
        {
            case 1:
            case 51:
                spawns = new SpawnContainer[2];
                // Each regular entry draws its type independently, so entries in one wave may
                // share a type.
                spawns[0] = new SpawnContainer( NGUITools.RandomRange( low, high ), ( Enemy.EnemyType ) ( AI.FuzzyLogic.ChooseState( weights.Length, weights ) + 1 ), Enemy.EnemyDifficulty.Normal, Constants.EnemyStyle.JUNGLE );
                spawns[1] = new SpawnContainer( NGUITools.RandomRange( low, high ), ( Enemy.EnemyType ) ( AI.FuzzyLogic.ChooseState( weights.Length, weights ) + 1 ), Enemy.EnemyDifficulty.Normal, Constants.EnemyStyle.JUNGLE );

                break;

            case 2:
            case 52:
                spawns = new SpawnContainer[3];
                spawns[0] = new SpawnContainer( NGUITools.RandomRange( low, high ), ( Enemy.EnemyType ) ( AI.FuzzyLogic.ChooseState( weights.Length, weights ) + 1 ), Enemy.EnemyDifficulty.Normal, Constants.EnemyStyle.JUNGLE );
                spawns[1] = new SpawnContainer( NGUITools.RandomRange( low, high ), ( Enemy.EnemyType ) ( AI.FuzzyLogic.ChooseState( weights.Length, weights ) + 1 ), Enemy.EnemyDifficulty.Normal, Constants.EnemyStyle.JUNGLE );
                spawns[2] = new SpawnContainer( NGUITools.RandomRange( low, high ), ( Enemy.EnemyType ) ( AI.FuzzyLogic.ChooseState( weights.Length, weights ) + 1 ), Enemy.EnemyDifficulty.Normal, Constants.EnemyStyle.JUNGLE );

                break;

            case 3:
            case 53:
                spawns = new SpawnContainer[4];
                spawns[0] = new SpawnContainer( NGUITools.RandomRange( low, high ), ( Enemy.EnemyType ) ( AI.FuzzyLogic.ChooseState( weights.Length, weights ) + 1 ), Enemy.EnemyDifficulty.Normal, Constants.EnemyStyle.JUNGLE );
                spawns[1] = new SpawnContainer( NGUITools.RandomRange( low, high ), ( Enemy.EnemyType ) ( AI.FuzzyLogic.ChooseState( weights.Length, weights ) + 1 ), Enemy.EnemyDifficulty.Normal, Constants.EnemyStyle.JUNGLE );
                spawns[2] = new SpawnContainer( NGUITools.RandomRange( low, high ), ( Enemy.EnemyType ) ( AI.FuzzyLogic.ChooseState( weights.Length, weights ) + 1 ), Enemy.EnemyDifficulty.Normal, Constants.EnemyStyle.JUNGLE );
                spawns[3] = new SpawnContainer( NGUITools.RandomRange( low, high ), ( Enemy.EnemyType ) ( AI.FuzzyLogic.ChooseState( weights.Length, weights ) + 1 ), Enemy.EnemyDifficulty.Normal, Constants.EnemyStyle.JUNGLE );

                break;

            case 4:
            case 54:
                spawns = new SpawnContainer[5];
                spawns[0] = new SpawnContainer( NGUITools.RandomRange( low, high ), ( Enemy.EnemyType ) ( AI.FuzzyLogic.ChooseState( weights.Length, weights ) + 1 ), Enemy.EnemyDifficulty.Normal, Constants.EnemyStyle.JUNGLE );
                spawns[1] = new SpawnContainer( NGUITools.RandomRange( low, high ), ( Enemy.EnemyType ) ( AI.FuzzyLogic.ChooseState( weights.Length, weights ) + 1 ), Enemy.EnemyDifficulty.Normal, Constants.EnemyStyle.JUNGLE );
                spawns[2] = new SpawnContainer( NGUITools.RandomRange( low, high ), ( Enemy.EnemyType ) ( AI.FuzzyLogic.ChooseState( weights.Length, weights ) + 1 ), Enemy.EnemyDifficulty.Normal, Constants.EnemyStyle.JUNGLE );
                spawns[3] = new SpawnContainer( NGUITools.RandomRange( low, high ), ( Enemy.EnemyType ) ( AI.FuzzyLogic.ChooseState( weights.Length, weights ) + 1 ), Enemy.EnemyDifficulty.Normal, Constants.EnemyStyle.JUNGLE );
                spawns[4] = new SpawnContainer( NGUITools.RandomRange( low, high ), ( Enemy.EnemyType ) ( AI.FuzzyLogic.ChooseState( weights.Length, weights ) + 1 ), Enemy.EnemyDifficulty.Normal, Constants.EnemyStyle.JUNGLE );

                break;

            case 5:
            case 55:
                spawns = new SpawnContainer[2];
                // From wave 5 on, the first entry is Elite. Waves 7 and 8 make two entries Elite,
                // and wave 9 makes all three Elite.
                spawns[0] = new SpawnContainer( NGUITools.RandomRange( low, high ), ( Enemy.EnemyType ) ( AI.FuzzyLogic.ChooseState( weights.Length, weights ) + 1 ), Enemy.EnemyDifficulty.Elite, Constants.EnemyStyle.JUNGLE );
                spawns[1] = new SpawnContainer( NGUITools.RandomRange( low, high ), ( Enemy.EnemyType ) ( AI.FuzzyLogic.ChooseState( weights.Length, weights ) + 1 ), Enemy.EnemyDifficulty.Normal, Constants.EnemyStyle.JUNGLE );

                break;

            case 6:
            case 56:
                spawns = new SpawnContainer[3];
                spawns[0] = new SpawnContainer( NGUITools.RandomRange( low, high ), ( Enemy.EnemyType ) ( AI.FuzzyLogic.ChooseState( weights.Length, weights ) + 1 ), Enemy.EnemyDifficulty.Elite, Constants.EnemyStyle.JUNGLE );
                spawns[1] = new SpawnContainer( NGUITools.RandomRange( low, high ), ( Enemy.EnemyType ) ( AI.FuzzyLogic.ChooseState( weights.Length, weights ) + 1 ), Enemy.EnemyDifficulty.Normal, Constants.EnemyStyle.JUNGLE );
                spawns[2] = new SpawnContainer( NGUITools.RandomRange( low, high ), ( Enemy.EnemyType ) ( AI.FuzzyLogic.ChooseState( weights.Length, weights ) + 1 ), Enemy.EnemyDifficulty.Normal, Constants.EnemyStyle.JUNGLE );

                break;

            case 7:
            case 57:
                spawns = new SpawnContainer[2];
                spawns[0] = new SpawnContainer( NGUITools.RandomRange( low, high ), ( Enemy.EnemyType ) ( AI.FuzzyLogic.ChooseState( weights.Length, weights ) + 1 ), Enemy.EnemyDifficulty.Elite, Constants.EnemyStyle.JUNGLE );
                spawns[1] = new SpawnContainer( NGUITools.RandomRange( low, high ), ( Enemy.EnemyType ) ( AI.FuzzyLogic.ChooseState( weights.Length, weights ) + 1 ), Enemy.EnemyDifficulty.Elite, Constants.EnemyStyle.JUNGLE );

                break;

            case 8:
            case 58:
                spawns = new SpawnContainer[3];
                spawns[0] = new SpawnContainer( NGUITools.RandomRange( low, high ), ( Enemy.EnemyType ) ( AI.FuzzyLogic.ChooseState( weights.Length, weights ) + 1 ), Enemy.EnemyDifficulty.Elite, Constants.EnemyStyle.JUNGLE );
                spawns[1] = new SpawnContainer( NGUITools.RandomRange( low, high ), ( Enemy.EnemyType ) ( AI.FuzzyLogic.ChooseState( weights.Length, weights ) + 1 ), Enemy.EnemyDifficulty.Elite, Constants.EnemyStyle.JUNGLE );
                spawns[2] = new SpawnContainer( NGUITools.RandomRange( low, high ), ( Enemy.EnemyType ) ( AI.FuzzyLogic.ChooseState( weights.Length, weights ) + 1 ), Enemy.EnemyDifficulty.Normal, Constants.EnemyStyle.JUNGLE );

                break;

            case 9:
            case 59:
                spawns = new SpawnContainer[3];
                spawns[0] = new SpawnContainer( NGUITools.RandomRange( low, high ), ( Enemy.EnemyType ) ( AI.FuzzyLogic.ChooseState( weights.Length, weights ) + 1 ), Enemy.EnemyDifficulty.Elite, Constants.EnemyStyle.JUNGLE );
                spawns[1] = new SpawnContainer( NGUITools.RandomRange( low, high ), ( Enemy.EnemyType ) ( AI.FuzzyLogic.ChooseState( weights.Length, weights ) + 1 ), Enemy.EnemyDifficulty.Elite, Constants.EnemyStyle.JUNGLE );
                spawns[2] = new SpawnContainer( NGUITools.RandomRange( low, high ), ( Enemy.EnemyType ) ( AI.FuzzyLogic.ChooseState( weights.Length, weights ) + 1 ), Enemy.EnemyDifficulty.Elite, Constants.EnemyStyle.JUNGLE );

                break;

            case 10:
            case 60:
                spawns = new SpawnContainer[3];
                // Boss entry with a fixed type and Boss difficulty, levelled from the player
                // rather than from the wave.
                spawns[0] = new SpawnContainer( ActorManager.Player.Stats.CurrentLevel + 2, Enemy.EnemyType.JungleBoss, Enemy.EnemyDifficulty.Boss, Constants.EnemyStyle.JUNGLE );
                spawns[1] = new SpawnContainer( NGUITools.RandomRange( low, high ), ( Enemy.EnemyType ) ( AI.FuzzyLogic.ChooseState( weights.Length, weights ) + 1 ), Enemy.EnemyDifficulty.Normal, Constants.EnemyStyle.JUNGLE );
                spawns[2] = new SpawnContainer( NGUITools.RandomRange( low, high ), ( Enemy.EnemyType ) ( AI.FuzzyLogic.ChooseState( weights.Length, weights ) + 1 ), Enemy.EnemyDifficulty.Normal, Constants.EnemyStyle.JUNGLE );

                break;
        }

        return spawns;
    }

    /// <summary>
    /// Desert table for waves 11–20 and 61–70, with the same structure and weights as the jungle
    /// table but the DESERT style. It differs at 18 and 68, which have four entries (two Elite, two
    /// Normal) instead of three, and at 20 and 70, which put a DesertBoss first. Any other wave
    /// number returns null.
    /// </summary>
    private SpawnContainer[] GetDesertSpawns()
    {
        SpawnContainer[] spawns = null;
        int low = waveNum;
        int high = waveNum;

        float[] weights = {
                              1.0f, // REG
                              1.0f, // DOG
                              1.0f, // PITCHER
                              0.2f, // RUSHER
                              0.0f, // SWARM
                              1.0f // CASTER
                          };

        switch ( waveNum )
        {
            case 11:
            case 61:
                spawns = new SpawnContainer[2];
                spawns[0] = new SpawnContainer( NGUITools.RandomRange( low, high ), ( Enemy.EnemyType ) ( AI.FuzzyLogic.ChooseState( weights.Length, weights ) + 1 ), Enemy.EnemyDifficulty.Normal, Constants.EnemyStyle.DESERT );
                spawns[1] = new SpawnContainer( NGUITools.RandomRange( low, high ), ( Enemy.EnemyType ) ( AI.FuzzyLogic.ChooseState( weights.Length, weights ) + 1 ), Enemy.EnemyDifficulty.Normal, Constants.EnemyStyle.DESERT );

                break;

            case 12:
            case 62:
                spawns = new SpawnContainer[3];
                spawns[0] = new SpawnContainer( NGUITools.RandomRange( low, high ), ( Enemy.EnemyType ) ( AI.FuzzyLogic.ChooseState( weights.Length, weights ) + 1 ), Enemy.EnemyDifficulty.Normal, Constants.EnemyStyle.DESERT );
                spawns[1] = new SpawnContainer( NGUITools.RandomRange( low, high ), ( Enemy.EnemyType ) ( AI.FuzzyLogic.ChooseState( weights.Length, weights ) + 1 ), Enemy.EnemyDifficulty.Normal, Constants.EnemyStyle.DESERT );
                spawns[2] = new SpawnContainer( NGUITools.RandomRange( low, high ), ( Enemy.EnemyType ) ( AI.FuzzyLogic.ChooseState( weights.Length, weights ) + 1 ), Enemy.EnemyDifficulty.Normal, Constants.EnemyStyle.DESERT );

                break;

            case 13:
            case 63:
                spawns = new SpawnContainer[4];
                spawns[0] = new SpawnContainer( NGUITools.RandomRange( low, high ), ( Enemy.EnemyType ) ( AI.FuzzyLogic.ChooseState( weights.Length, weights ) + 1 ), Enemy.EnemyDifficulty.Normal, Constants.EnemyStyle.DESERT );
                spawns[1] = new SpawnContainer( NGUITools.RandomRange( low, high ), ( Enemy.EnemyType ) ( AI.FuzzyLogic.ChooseState( weights.Length, weights ) + 1 ), Enemy.EnemyDifficulty.Normal, Constants.EnemyStyle.DESERT );
                spawns[2] = new SpawnContainer( NGUITools.RandomRange( low, high ), ( Enemy.EnemyType ) ( AI.FuzzyLogic.ChooseState( weights.Length, weights ) + 1 ), Enemy.EnemyDifficulty.Normal, Constants.EnemyStyle.DESERT );
                spawns[3] = new SpawnContainer( NGUITools.RandomRange( low, high ), ( Enemy.EnemyType ) ( AI.FuzzyLogic.ChooseState( weights.Length, weights ) + 1 ), Enemy.EnemyDifficulty.Normal, Constants.EnemyStyle.DESERT );

                break;

            case 14:
            case 64:
                spawns = new SpawnContainer[5];
                spawns[0] = new SpawnContainer( NGUITools.RandomRange( low, high ), ( Enemy.EnemyType ) ( AI.FuzzyLogic.ChooseState( weights.Length, weights ) + 1 ), Enemy.EnemyDifficulty.Normal, Constants.EnemyStyle.DESERT );
                spawns[1] = new SpawnContainer( NGUITools.RandomRange( low, high ), ( Enemy.EnemyType ) ( AI.FuzzyLogic.ChooseState( weights.Length, weights ) + 1 ), Enemy.EnemyDifficulty.Normal, Constants.EnemyStyle.DESERT );
                spawns[2] = new SpawnContainer( NGUITools.RandomRange( low, high ), ( Enemy.EnemyType ) ( AI.FuzzyLogic.ChooseState( weights.Length, weights ) + 1 ), Enemy.EnemyDifficulty.Normal, Constants.EnemyStyle.DESERT );
                spawns[3] = new SpawnContainer( NGUITools.RandomRange( low, high ), ( Enemy.EnemyType ) ( AI.FuzzyLogic.ChooseState( weights.Length, weights ) + 1 ), Enemy.EnemyDifficulty.Normal, Constants.EnemyStyle.DESERT );
                spawns[4] = new SpawnContainer( NGUITools.RandomRange( low, high ), ( Enemy.EnemyType ) ( AI.FuzzyLogic.ChooseState( weights.Length, weights ) + 1 ), Enemy.EnemyDifficulty.Normal, Constants.EnemyStyle.DESERT );

                break;

            case 15:
            case 65:
                spawns = new SpawnContainer[2];
                spawns[0] = new SpawnContainer( NGUITools.RandomRange( low, high ), ( Enemy.EnemyType ) ( AI.FuzzyLogic.ChooseState( weights.Length, weights ) + 1 ), Enemy.EnemyDifficulty.Elite, Constants.EnemyStyle.DESERT );
                spawns[1] = new SpawnContainer( NGUITools.RandomRange( low, high ), ( Enemy.EnemyType ) ( AI.FuzzyLogic.ChooseState( weights.Length, weights ) + 1 ), Enemy.EnemyDifficulty.Normal, Constants.EnemyStyle.DESERT );

                break;

            case 16:
            case 66:
                spawns = new SpawnContainer[3];
                spawns[0] = new SpawnContainer( NGUITools.RandomRange( low, high ), ( Enemy.EnemyType ) ( AI.FuzzyLogic.ChooseState( weights.Length, weights ) + 1 ), Enemy.EnemyDifficulty.Elite, Constants.EnemyStyle.DESERT );
                spawns[1] = new SpawnContainer( NGUITools.RandomRange( low, high ), ( Enemy.EnemyType ) ( AI.FuzzyLogic.ChooseState( weights.Length, weights ) + 1 ), Enemy.EnemyDifficulty.Normal, Constants.EnemyStyle.DESERT );
                spawns[2] = new SpawnContainer( NGUITools.RandomRange( low, high ), ( Enemy.EnemyType ) ( AI.FuzzyLogic.ChooseState( weights.Length, weights ) + 1 ), Enemy.EnemyDifficulty.Normal, Constants.EnemyStyle.DESERT );

                break;

            case 17:
            case 67:
                spawns = new SpawnContainer[2];
                spawns[0] = new SpawnContainer( NGUITools.RandomRange( low, high ), ( Enemy.EnemyType ) ( AI.FuzzyLogic.ChooseState( weights.Length, weights ) + 1 ), Enemy.EnemyDifficulty.Elite, Constants.EnemyStyle.DESERT );
                spawns[1] = new SpawnContainer( NGUITools.RandomRange( low, high ), ( Enemy.EnemyType ) ( AI.FuzzyLogic.ChooseState( weights.Length, weights ) + 1 ), Enemy.EnemyDifficulty.Elite, Constants.EnemyStyle.DESERT );

                break;

            case 18:
            case 68:
                spawns = new SpawnContainer[4];
                spawns[0] = new SpawnContainer( NGUITools.RandomRange( low, high ), ( Enemy.EnemyType ) ( AI.FuzzyLogic.ChooseState( weights.Length, weights ) + 1 ), Enemy.EnemyDifficulty.Elite, Constants.EnemyStyle.DESERT );
                spawns[1] = new SpawnContainer( NGUITools.RandomRange( low, high ), ( Enemy.EnemyType ) ( AI.FuzzyLogic.ChooseState( weights.Length, weights ) + 1 ), Enemy.EnemyDifficulty.Elite, Constants.EnemyStyle.DESERT );
                spawns[2] = new SpawnContainer( NGUITools.RandomRange( low, high ), ( Enemy.EnemyType ) ( AI.FuzzyLogic.ChooseState( weights.Length, weights ) + 1 ), Enemy.EnemyDifficulty.Normal, Constants.EnemyStyle.DESERT );
                spawns[3] = new SpawnContainer( NGUITools.RandomRange( low, high ), ( Enemy.EnemyType ) ( AI.FuzzyLogic.ChooseState( weights.Length, weights ) + 1 ), Enemy.EnemyDifficulty.Normal, Constants.EnemyStyle.DESERT );

                break;

            case 19:
            case 69:
                spawns = new SpawnContainer[3];
                spawns[0] = new SpawnContainer( NGUITools.RandomRange( low, high ), ( Enemy.EnemyType ) ( AI.FuzzyLogic.ChooseState( weights.Length, weights ) + 1 ), Enemy.EnemyDifficulty.Elite, Constants.EnemyStyle.DESERT );
                spawns[1] = new SpawnContainer( NGUITools.RandomRange( low, high ), ( Enemy.EnemyType ) ( AI.FuzzyLogic.ChooseState( weights.Length, weights ) + 1 ), Enemy.EnemyDifficulty.Elite, Constants.EnemyStyle.DESERT );
                spawns[2] = new SpawnContainer( NGUITools.RandomRange( low, high ), ( Enemy.EnemyType ) ( AI.FuzzyLogic.ChooseState( weights.Length, weights ) + 1 ), Enemy.EnemyDifficulty.Elite, Constants.EnemyStyle.DESERT );

                break;

            case 20:
            case 70:
                spawns = new SpawnContainer[3];
                // The DesertBoss is levelled at the player's level plus two, like every boss
                // entry.
                spawns[0] = new SpawnContainer( ActorManager.Player.Stats.CurrentLevel + 2, Enemy.EnemyType.DesertBoss, Enemy.EnemyDifficulty.Boss, Constants.EnemyStyle.DESERT );
                spawns[1] = new SpawnContainer( NGUITools.RandomRange( low, high ), ( Enemy.EnemyType ) ( AI.FuzzyLogic.ChooseState( weights.Length, weights ) + 1 ), Enemy.EnemyDifficulty.Normal, Constants.EnemyStyle.DESERT );
                spawns[2] = new SpawnContainer( NGUITools.RandomRange( low, high ), ( Enemy.EnemyType ) ( AI.FuzzyLogic.ChooseState( weights.Length, weights ) + 1 ), Enemy.EnemyDifficulty.Normal, Constants.EnemyStyle.DESERT );

                break;
        }

        return spawns;
    }

    /// <summary>
    /// Cave table for waves 21–30 and 71–80 with the CAVE style. It matches the desert layouts
    /// entry for entry, with a CaveBoss first at 30 and 80. Any other wave number returns null.
    /// </summary>
    private SpawnContainer[] GetCaveSpawns()
    {
        SpawnContainer[] spawns = null;
        int low = waveNum;
        int high = waveNum;

        float[] weights = {
                              1.0f, // REG
                              1.0f, // DOG
                              1.0f, // PITCHER
                              0.2f, // RUSHER
                              0.0f, // SWARM
                              1.0f // CASTER
                          };

        switch ( waveNum )
        {
            case 21:
            case 71:
                spawns = new SpawnContainer[2];
                spawns[0] = new SpawnContainer( NGUITools.RandomRange( low, high ), ( Enemy.EnemyType ) ( AI.FuzzyLogic.ChooseState( weights.Length, weights ) + 1 ), Enemy.EnemyDifficulty.Normal, Constants.EnemyStyle.CAVE );
                spawns[1] = new SpawnContainer( NGUITools.RandomRange( low, high ), ( Enemy.EnemyType ) ( AI.FuzzyLogic.ChooseState( weights.Length, weights ) + 1 ), Enemy.EnemyDifficulty.Normal, Constants.EnemyStyle.CAVE );

                break;

            case 22:
            case 72:
                spawns = new SpawnContainer[3];
                spawns[0] = new SpawnContainer( NGUITools.RandomRange( low, high ), ( Enemy.EnemyType ) ( AI.FuzzyLogic.ChooseState( weights.Length, weights ) + 1 ), Enemy.EnemyDifficulty.Normal, Constants.EnemyStyle.CAVE );
                spawns[1] = new SpawnContainer( NGUITools.RandomRange( low, high ), ( Enemy.EnemyType ) ( AI.FuzzyLogic.ChooseState( weights.Length, weights ) + 1 ), Enemy.EnemyDifficulty.Normal, Constants.EnemyStyle.CAVE );
                spawns[2] = new SpawnContainer( NGUITools.RandomRange( low, high ), ( Enemy.EnemyType ) ( AI.FuzzyLogic.ChooseState( weights.Length, weights ) + 1 ), Enemy.EnemyDifficulty.Normal, Constants.EnemyStyle.CAVE );

                break;

            case 23:
            case 73:
                spawns = new SpawnContainer[4];
                spawns[0] = new SpawnContainer( NGUITools.RandomRange( low, high ), ( Enemy.EnemyType ) ( AI.FuzzyLogic.ChooseState( weights.Length, weights ) + 1 ), Enemy.EnemyDifficulty.Normal, Constants.EnemyStyle.CAVE );
                spawns[1] = new SpawnContainer( NGUITools.RandomRange( low, high ), ( Enemy.EnemyType ) ( AI.FuzzyLogic.ChooseState( weights.Length, weights ) + 1 ), Enemy.EnemyDifficulty.Normal, Constants.EnemyStyle.CAVE );
                spawns[2] = new SpawnContainer( NGUITools.RandomRange( low, high ), ( Enemy.EnemyType ) ( AI.FuzzyLogic.ChooseState( weights.Length, weights ) + 1 ), Enemy.EnemyDifficulty.Normal, Constants.EnemyStyle.CAVE );
                spawns[3] = new SpawnContainer( NGUITools.RandomRange( low, high ), ( Enemy.EnemyType ) ( AI.FuzzyLogic.ChooseState( weights.Length, weights ) + 1 ), Enemy.EnemyDifficulty.Normal, Constants.EnemyStyle.CAVE );

                break;

            case 24:
            case 74:
                spawns = new SpawnContainer[5];
                spawns[0] = new SpawnContainer( NGUITools.RandomRange( low, high ), ( Enemy.EnemyType ) ( AI.FuzzyLogic.ChooseState( weights.Length, weights ) + 1 ), Enemy.EnemyDifficulty.Normal, Constants.EnemyStyle.CAVE );
                spawns[1] = new SpawnContainer( NGUITools.RandomRange( low, high ), ( Enemy.EnemyType ) ( AI.FuzzyLogic.ChooseState( weights.Length, weights ) + 1 ), Enemy.EnemyDifficulty.Normal, Constants.EnemyStyle.CAVE );
                spawns[2] = new SpawnContainer( NGUITools.RandomRange( low, high ), ( Enemy.EnemyType ) ( AI.FuzzyLogic.ChooseState( weights.Length, weights ) + 1 ), Enemy.EnemyDifficulty.Normal, Constants.EnemyStyle.CAVE );
                spawns[3] = new SpawnContainer( NGUITools.RandomRange( low, high ), ( Enemy.EnemyType ) ( AI.FuzzyLogic.ChooseState( weights.Length, weights ) + 1 ), Enemy.EnemyDifficulty.Normal, Constants.EnemyStyle.CAVE );
                spawns[4] = new SpawnContainer( NGUITools.RandomRange( low, high ), ( Enemy.EnemyType ) ( AI.FuzzyLogic.ChooseState( weights.Length, weights ) + 1 ), Enemy.EnemyDifficulty.Normal, Constants.EnemyStyle.CAVE );

                break;

            case 25:
            case 75:
                spawns = new SpawnContainer[2];
                spawns[0] = new SpawnContainer( NGUITools.RandomRange( low, high ), ( Enemy.EnemyType ) ( AI.FuzzyLogic.ChooseState( weights.Length, weights ) + 1 ), Enemy.EnemyDifficulty.Elite, Constants.EnemyStyle.CAVE );
                spawns[1] = new SpawnContainer( NGUITools.RandomRange( low, high ), ( Enemy.EnemyType ) ( AI.FuzzyLogic.ChooseState( weights.Length, weights ) + 1 ), Enemy.EnemyDifficulty.Normal, Constants.EnemyStyle.CAVE );

                break;

            case 26:
            case 76:
                spawns = new SpawnContainer[3];
                spawns[0] = new SpawnContainer( NGUITools.RandomRange( low, high ), ( Enemy.EnemyType ) ( AI.FuzzyLogic.ChooseState( weights.Length, weights ) + 1 ), Enemy.EnemyDifficulty.Elite, Constants.EnemyStyle.CAVE );
                spawns[1] = new SpawnContainer( NGUITools.RandomRange( low, high ), ( Enemy.EnemyType ) ( AI.FuzzyLogic.ChooseState( weights.Length, weights ) + 1 ), Enemy.EnemyDifficulty.Normal, Constants.EnemyStyle.CAVE );
                spawns[2] = new SpawnContainer( NGUITools.RandomRange( low, high ), ( Enemy.EnemyType ) ( AI.FuzzyLogic.ChooseState( weights.Length, weights ) + 1 ), Enemy.EnemyDifficulty.Normal, Constants.EnemyStyle.CAVE );

                break;

            case 27:
            case 77:
                spawns = new SpawnContainer[2];
                spawns[0] = new SpawnContainer( NGUITools.RandomRange( low, high ), ( Enemy.EnemyType ) ( AI.FuzzyLogic.ChooseState( weights.Length, weights ) + 1 ), Enemy.EnemyDifficulty.Elite, Constants.EnemyStyle.CAVE );
                spawns[1] = new SpawnContainer( NGUITools.RandomRange( low, high ), ( Enemy.EnemyType ) ( AI.FuzzyLogic.ChooseState( weights.Length, weights ) + 1 ), Enemy.EnemyDifficulty.Elite, Constants.EnemyStyle.CAVE );

                break;

            case 28:
            case 78:
                spawns = new SpawnContainer[4];
                spawns[0] = new SpawnContainer( NGUITools.RandomRange( low, high ), ( Enemy.EnemyType ) ( AI.FuzzyLogic.ChooseState( weights.Length, weights ) + 1 ), Enemy.EnemyDifficulty.Elite, Constants.EnemyStyle.CAVE );
                spawns[1] = new SpawnContainer( NGUITools.RandomRange( low, high ), ( Enemy.EnemyType ) ( AI.FuzzyLogic.ChooseState( weights.Length, weights ) + 1 ), Enemy.EnemyDifficulty.Elite, Constants.EnemyStyle.CAVE );
                spawns[2] = new SpawnContainer( NGUITools.RandomRange( low, high ), ( Enemy.EnemyType ) ( AI.FuzzyLogic.ChooseState( weights.Length, weights ) + 1 ), Enemy.EnemyDifficulty.Normal, Constants.EnemyStyle.CAVE );
                spawns[3] = new SpawnContainer( NGUITools.RandomRange( low, high ), ( Enemy.EnemyType ) ( AI.FuzzyLogic.ChooseState( weights.Length, weights ) + 1 ), Enemy.EnemyDifficulty.Normal, Constants.EnemyStyle.CAVE );

                break;

            case 29:
            case 79:
                spawns = new SpawnContainer[3];
                spawns[0] = new SpawnContainer( NGUITools.RandomRange( low, high ), ( Enemy.EnemyType ) ( AI.FuzzyLogic.ChooseState( weights.Length, weights ) + 1 ), Enemy.EnemyDifficulty.Elite, Constants.EnemyStyle.CAVE );
                spawns[1] = new SpawnContainer( NGUITools.RandomRange( low, high ), ( Enemy.EnemyType ) ( AI.FuzzyLogic.ChooseState( weights.Length, weights ) + 1 ), Enemy.EnemyDifficulty.Elite, Constants.EnemyStyle.CAVE );
                spawns[2] = new SpawnContainer( NGUITools.RandomRange( low, high ), ( Enemy.EnemyType ) ( AI.FuzzyLogic.ChooseState( weights.Length, weights ) + 1 ), Enemy.EnemyDifficulty.Elite, Constants.EnemyStyle.CAVE );

                break;

            case 30:
            case 80:
                spawns = new SpawnContainer[3];
                spawns[0] = new SpawnContainer( ActorManager.Player.Stats.CurrentLevel + 2, Enemy.EnemyType.CaveBoss, Enemy.EnemyDifficulty.Boss, Constants.EnemyStyle.CAVE );
                spawns[1] = new SpawnContainer( NGUITools.RandomRange( low, high ), ( Enemy.EnemyType ) ( AI.FuzzyLogic.ChooseState( weights.Length, weights ) + 1 ), Enemy.EnemyDifficulty.Normal, Constants.EnemyStyle.CAVE );
                spawns[2] = new SpawnContainer( NGUITools.RandomRange( low, high ), ( Enemy.EnemyType ) ( AI.FuzzyLogic.ChooseState( weights.Length, weights ) + 1 ), Enemy.EnemyDifficulty.Normal, Constants.EnemyStyle.CAVE );

                break;
        }

        return spawns;
    }

    /// <summary>
    /// Mixed table for waves 31–50 and 81–100. Waves 31–39 follow the same Normal-then-Elite
    /// pattern with the ANY style. Wave 40 is a lone FinalBoss, 41–43 pair one area boss with an
    /// Elite regular, 44–49 pair two different bosses, and 50 spawns three FinalBoss entries. Each
    /// area boss keeps its own area's style, while FinalBoss uses ANY.
    /// </summary>
    private SpawnContainer[] GetAnySpawns()
    {
        SpawnContainer[] spawns = null;
        int low = waveNum;
        int high = waveNum;

        float[] weights = {
                              1.0f, // REG
                              1.0f, // DOG
                              1.0f, // PITCHER
                              0.2f, // RUSHER
                              0.0f, // SWARM
                              1.0f // CASTER
                          };

        switch ( waveNum )
        {
            case 31:
            case 81:
                spawns = new SpawnContainer[2];
                spawns[0] = new SpawnContainer( NGUITools.RandomRange( low, high ), ( Enemy.EnemyType ) ( AI.FuzzyLogic.ChooseState( weights.Length, weights ) + 1 ), Enemy.EnemyDifficulty.Normal, Constants.EnemyStyle.ANY );
                spawns[1] = new SpawnContainer( NGUITools.RandomRange( low, high ), ( Enemy.EnemyType ) ( AI.FuzzyLogic.ChooseState( weights.Length, weights ) + 1 ), Enemy.EnemyDifficulty.Normal, Constants.EnemyStyle.ANY );

                break;

            case 32:
            case 82:
                spawns = new SpawnContainer[3];
                spawns[0] = new SpawnContainer( NGUITools.RandomRange( low, high ), ( Enemy.EnemyType ) ( AI.FuzzyLogic.ChooseState( weights.Length, weights ) + 1 ), Enemy.EnemyDifficulty.Normal, Constants.EnemyStyle.ANY );
                spawns[1] = new SpawnContainer( NGUITools.RandomRange( low, high ), ( Enemy.EnemyType ) ( AI.FuzzyLogic.ChooseState( weights.Length, weights ) + 1 ), Enemy.EnemyDifficulty.Normal, Constants.EnemyStyle.ANY );
                spawns[2] = new SpawnContainer( NGUITools.RandomRange( low, high ), ( Enemy.EnemyType ) ( AI.FuzzyLogic.ChooseState( weights.Length, weights ) + 1 ), Enemy.EnemyDifficulty.Normal, Constants.EnemyStyle.ANY );

                break;

            case 33:
            case 83:
                spawns = new SpawnContainer[4];
                spawns[0] = new SpawnContainer( NGUITools.RandomRange( low, high ), ( Enemy.EnemyType ) ( AI.FuzzyLogic.ChooseState( weights.Length, weights ) + 1 ), Enemy.EnemyDifficulty.Normal, Constants.EnemyStyle.ANY );
                spawns[1] = new SpawnContainer( NGUITools.RandomRange( low, high ), ( Enemy.EnemyType ) ( AI.FuzzyLogic.ChooseState( weights.Length, weights ) + 1 ), Enemy.EnemyDifficulty.Normal, Constants.EnemyStyle.ANY );
                spawns[2] = new SpawnContainer( NGUITools.RandomRange( low, high ), ( Enemy.EnemyType ) ( AI.FuzzyLogic.ChooseState( weights.Length, weights ) + 1 ), Enemy.EnemyDifficulty.Normal, Constants.EnemyStyle.ANY );
                spawns[3] = new SpawnContainer( NGUITools.RandomRange( low, high ), ( Enemy.EnemyType ) ( AI.FuzzyLogic.ChooseState( weights.Length, weights ) + 1 ), Enemy.EnemyDifficulty.Normal, Constants.EnemyStyle.ANY );

                break;

            case 34:
            case 84:
                spawns = new SpawnContainer[5];
                spawns[0] = new SpawnContainer( NGUITools.RandomRange( low, high ), ( Enemy.EnemyType ) ( AI.FuzzyLogic.ChooseState( weights.Length, weights ) + 1 ), Enemy.EnemyDifficulty.Normal, Constants.EnemyStyle.ANY );
                spawns[1] = new SpawnContainer( NGUITools.RandomRange( low, high ), ( Enemy.EnemyType ) ( AI.FuzzyLogic.ChooseState( weights.Length, weights ) + 1 ), Enemy.EnemyDifficulty.Normal, Constants.EnemyStyle.ANY );
                spawns[2] = new SpawnContainer( NGUITools.RandomRange( low, high ), ( Enemy.EnemyType ) ( AI.FuzzyLogic.ChooseState( weights.Length, weights ) + 1 ), Enemy.EnemyDifficulty.Normal, Constants.EnemyStyle.ANY );
                spawns[3] = new SpawnContainer( NGUITools.RandomRange( low, high ), ( Enemy.EnemyType ) ( AI.FuzzyLogic.ChooseState( weights.Length, weights ) + 1 ), Enemy.EnemyDifficulty.Normal, Constants.EnemyStyle.ANY );
                spawns[4] = new SpawnContainer( NGUITools.RandomRange( low, high ), ( Enemy.EnemyType ) ( AI.FuzzyLogic.ChooseState( weights.Length, weights ) + 1 ), Enemy.EnemyDifficulty.Normal, Constants.EnemyStyle.ANY );

                break;

            case 35:
            case 85:
                spawns = new SpawnContainer[2];
                spawns[0] = new SpawnContainer( NGUITools.RandomRange( low, high ), ( Enemy.EnemyType ) ( AI.FuzzyLogic.ChooseState( weights.Length, weights ) + 1 ), Enemy.EnemyDifficulty.Elite, Constants.EnemyStyle.ANY );
                spawns[1] = new SpawnContainer( NGUITools.RandomRange( low, high ), ( Enemy.EnemyType ) ( AI.FuzzyLogic.ChooseState( weights.Length, weights ) + 1 ), Enemy.EnemyDifficulty.Normal, Constants.EnemyStyle.ANY );

                break;

            case 36:
            case 86:
                spawns = new SpawnContainer[3];
                spawns[0] = new SpawnContainer( NGUITools.RandomRange( low, high ), ( Enemy.EnemyType ) ( AI.FuzzyLogic.ChooseState( weights.Length, weights ) + 1 ), Enemy.EnemyDifficulty.Elite, Constants.EnemyStyle.ANY );
                spawns[1] = new SpawnContainer( NGUITools.RandomRange( low, high ), ( Enemy.EnemyType ) ( AI.FuzzyLogic.ChooseState( weights.Length, weights ) + 1 ), Enemy.EnemyDifficulty.Normal, Constants.EnemyStyle.ANY );
                spawns[2] = new SpawnContainer( NGUITools.RandomRange( low, high ), ( Enemy.EnemyType ) ( AI.FuzzyLogic.ChooseState( weights.Length, weights ) + 1 ), Enemy.EnemyDifficulty.Normal, Constants.EnemyStyle.ANY );

                break;

            case 37:
            case 87:
                spawns = new SpawnContainer[2];
                spawns[0] = new SpawnContainer( NGUITools.RandomRange( low, high ), ( Enemy.EnemyType ) ( AI.FuzzyLogic.ChooseState( weights.Length, weights ) + 1 ), Enemy.EnemyDifficulty.Elite, Constants.EnemyStyle.ANY );
                spawns[1] = new SpawnContainer( NGUITools.RandomRange( low, high ), ( Enemy.EnemyType ) ( AI.FuzzyLogic.ChooseState( weights.Length, weights ) + 1 ), Enemy.EnemyDifficulty.Elite, Constants.EnemyStyle.ANY );

                break;

            case 38:
            case 88:
                spawns = new SpawnContainer[4];
                spawns[0] = new SpawnContainer( NGUITools.RandomRange( low, high ), ( Enemy.EnemyType ) ( AI.FuzzyLogic.ChooseState( weights.Length, weights ) + 1 ), Enemy.EnemyDifficulty.Elite, Constants.EnemyStyle.ANY );
                spawns[1] = new SpawnContainer( NGUITools.RandomRange( low, high ), ( Enemy.EnemyType ) ( AI.FuzzyLogic.ChooseState( weights.Length, weights ) + 1 ), Enemy.EnemyDifficulty.Elite, Constants.EnemyStyle.ANY );
                spawns[2] = new SpawnContainer( NGUITools.RandomRange( low, high ), ( Enemy.EnemyType ) ( AI.FuzzyLogic.ChooseState( weights.Length, weights ) + 1 ), Enemy.EnemyDifficulty.Normal, Constants.EnemyStyle.ANY );
                spawns[3] = new SpawnContainer( NGUITools.RandomRange( low, high ), ( Enemy.EnemyType ) ( AI.FuzzyLogic.ChooseState( weights.Length, weights ) + 1 ), Enemy.EnemyDifficulty.Normal, Constants.EnemyStyle.ANY );

                break;

            case 39:
            case 89:
                spawns = new SpawnContainer[3];
                spawns[0] = new SpawnContainer( NGUITools.RandomRange( low, high ), ( Enemy.EnemyType ) ( AI.FuzzyLogic.ChooseState( weights.Length, weights ) + 1 ), Enemy.EnemyDifficulty.Elite, Constants.EnemyStyle.ANY );
                spawns[1] = new SpawnContainer( NGUITools.RandomRange( low, high ), ( Enemy.EnemyType ) ( AI.FuzzyLogic.ChooseState( weights.Length, weights ) + 1 ), Enemy.EnemyDifficulty.Elite, Constants.EnemyStyle.ANY );
                spawns[2] = new SpawnContainer( NGUITools.RandomRange( low, high ), ( Enemy.EnemyType ) ( AI.FuzzyLogic.ChooseState( weights.Length, weights ) + 1 ), Enemy.EnemyDifficulty.Elite, Constants.EnemyStyle.ANY );

                break;

            case 40:
            case 90:
                // Single-entry table, so only spawn point 0 is used this wave.
                spawns = new SpawnContainer[1];
                spawns[0] = new SpawnContainer( ActorManager.Player.Stats.CurrentLevel + 2, Enemy.EnemyType.FinalBoss, Enemy.EnemyDifficulty.Boss, Constants.EnemyStyle.ANY );
                break;

            case 41:
            case 91:
                spawns = new SpawnContainer[2];
                // The boss keeps its area style while the Elite regular beside it draws from the
                // ANY style.
                spawns[0] = new SpawnContainer( ActorManager.Player.Stats.CurrentLevel + 2, Enemy.EnemyType.JungleBoss, Enemy.EnemyDifficulty.Boss, Constants.EnemyStyle.JUNGLE );
                spawns[1] = new SpawnContainer( NGUITools.RandomRange( low, high ), ( Enemy.EnemyType ) ( AI.FuzzyLogic.ChooseState( weights.Length, weights ) + 1 ), Enemy.EnemyDifficulty.Elite, Constants.EnemyStyle.ANY );

                break;

            case 42:
            case 92:
                spawns = new SpawnContainer[2];
                spawns[0] = new SpawnContainer( ActorManager.Player.Stats.CurrentLevel + 2, Enemy.EnemyType.DesertBoss, Enemy.EnemyDifficulty.Boss, Constants.EnemyStyle.DESERT );
                spawns[1] = new SpawnContainer( NGUITools.RandomRange( low, high ), ( Enemy.EnemyType ) ( AI.FuzzyLogic.ChooseState( weights.Length, weights ) + 1 ), Enemy.EnemyDifficulty.Elite, Constants.EnemyStyle.ANY );

                break;

            case 43:
            case 93:
                spawns = new SpawnContainer[2];
                spawns[0] = new SpawnContainer( ActorManager.Player.Stats.CurrentLevel + 2, Enemy.EnemyType.CaveBoss, Enemy.EnemyDifficulty.Boss, Constants.EnemyStyle.CAVE );
                spawns[1] = new SpawnContainer( NGUITools.RandomRange( low, high ), ( Enemy.EnemyType ) ( AI.FuzzyLogic.ChooseState( weights.Length, weights ) + 1 ), Enemy.EnemyDifficulty.Elite, Constants.EnemyStyle.ANY );
                
                break;

            case 44:
            case 94:
                spawns = new SpawnContainer[2];
                // From here on, both entries are bosses at the player's level plus two and no
                // regular enemies appear.
                spawns[0] = new SpawnContainer( ActorManager.Player.Stats.CurrentLevel + 2, Enemy.EnemyType.JungleBoss, Enemy.EnemyDifficulty.Boss, Constants.EnemyStyle.JUNGLE );
                spawns[1] = new SpawnContainer( ActorManager.Player.Stats.CurrentLevel + 2, Enemy.EnemyType.DesertBoss, Enemy.EnemyDifficulty.Boss, Constants.EnemyStyle.DESERT );
                
                break;

            case 45:
            case 95:
                spawns = new SpawnContainer[2];
                spawns[0] = new SpawnContainer( ActorManager.Player.Stats.CurrentLevel + 2, Enemy.EnemyType.JungleBoss, Enemy.EnemyDifficulty.Boss, Constants.EnemyStyle.JUNGLE );
                spawns[1] = new SpawnContainer( ActorManager.Player.Stats.CurrentLevel + 2, Enemy.EnemyType.CaveBoss, Enemy.EnemyDifficulty.Boss, Constants.EnemyStyle.CAVE );
                
                break;

            case 46:
            case 96:
                spawns = new SpawnContainer[2];
                spawns[0] = new SpawnContainer( ActorManager.Player.Stats.CurrentLevel + 2, Enemy.EnemyType.JungleBoss, Enemy.EnemyDifficulty.Boss, Constants.EnemyStyle.JUNGLE );
                spawns[1] = new SpawnContainer( ActorManager.Player.Stats.CurrentLevel + 2, Enemy.EnemyType.FinalBoss, Enemy.EnemyDifficulty.Boss, Constants.EnemyStyle.ANY );
                
                break;

            case 47:
            case 97:
                spawns = new SpawnContainer[2];
                spawns[0] = new SpawnContainer( ActorManager.Player.Stats.CurrentLevel + 2, Enemy.EnemyType.DesertBoss, Enemy.EnemyDifficulty.Boss, Constants.EnemyStyle.DESERT );
                spawns[1] = new SpawnContainer( ActorManager.Player.Stats.CurrentLevel + 2, Enemy.EnemyType.CaveBoss, Enemy.EnemyDifficulty.Boss, Constants.EnemyStyle.CAVE );
                
                break;

            case 48:
            case 98:
                spawns = new SpawnContainer[2];
                spawns[0] = new SpawnContainer( ActorManager.Player.Stats.CurrentLevel + 2, Enemy.EnemyType.DesertBoss, Enemy.EnemyDifficulty.Boss, Constants.EnemyStyle.DESERT );
                spawns[1] = new SpawnContainer( ActorManager.Player.Stats.CurrentLevel + 2, Enemy.EnemyType.FinalBoss, Enemy.EnemyDifficulty.Boss, Constants.EnemyStyle.ANY );
                
                break;

            case 49:
            case 99:
                spawns = new SpawnContainer[2];
                spawns[0] = new SpawnContainer( ActorManager.Player.Stats.CurrentLevel + 2, Enemy.EnemyType.CaveBoss, Enemy.EnemyDifficulty.Boss, Constants.EnemyStyle.CAVE );
                spawns[1] = new SpawnContainer( ActorManager.Player.Stats.CurrentLevel + 2, Enemy.EnemyType.FinalBoss, Enemy.EnemyDifficulty.Boss, Constants.EnemyStyle.ANY );
                
                break;

            case 50:
            case 100:
                // Three entries with identical values; each spawns at its own shuffled point.
                spawns = new SpawnContainer[3];
                spawns[0] = new SpawnContainer( ActorManager.Player.Stats.CurrentLevel + 2, Enemy.EnemyType.FinalBoss, Enemy.EnemyDifficulty.Boss, Constants.EnemyStyle.ANY );
                spawns[1] = new SpawnContainer( ActorManager.Player.Stats.CurrentLevel + 2, Enemy.EnemyType.FinalBoss, Enemy.EnemyDifficulty.Boss, Constants.EnemyStyle.ANY );
                spawns[2] = new SpawnContainer( ActorManager.Player.Stats.CurrentLevel + 2, Enemy.EnemyType.FinalBoss, Enemy.EnemyDifficulty.Boss, Constants.EnemyStyle.ANY );
                
                break;
        }

        return spawns;
    }

    /// <summary>
    /// One spawn request holding level, type, difficulty and style, which SpawnWave passes to
    /// ArenaSpawnMessenger.Spawn. Because it is a struct, the tables hold the values directly, and
    /// SpawnWave's in-place difficulty change affects only the table built for that wave.
    /// </summary>
    private struct SpawnContainer
    {
        public int level;
        public Enemy.EnemyType enemyType;
        public Enemy.EnemyDifficulty enemyDifficulty;
        public Constants.EnemyStyle enemyStyle;

        public SpawnContainer( int level, Enemy.EnemyType enemyType, Enemy.EnemyDifficulty enemyDifficulty, Constants.EnemyStyle enemyStyle )
        {
            this.level = level;
            this.enemyType = enemyType;
            this.enemyDifficulty = enemyDifficulty;
            this.enemyStyle = enemyStyle;
        }
    }
}
