/*
 * Runs the game's scripted main story as a chain of objectives, each a QuestObjective value backed
 * by a pair of handlers in a dictionary that Initialize builds once. BeginObjective records the
 * previous and current objective and runs the begin handler, which sets quest text, saves a
 * per-difficulty checkpoint and subscribes to game, menu or cutscene callbacks. When the awaited
 * thing happens, a callback calls CompleteMainObjective, and the end handler usually plays a
 * cutscene whose callback begins the next objective. Begin handlers compare their argument with
 * NOTHING to tell a start with no prior objective in this session from a step reached through the
 * chain. Initialize must run before any other call, since every lookup indexes its dictionary.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Everything here is static, so quest state lasts across Unity scene loads, and every handler this
/// class adds to another manager's event stays attached until it removes itself or an end handler
/// removes it.
/// </summary>
public static class QuestManager
{
    /// <summary>
    /// Upper bound of the build loop in Initialize. Only enum values from 0 to
    /// QUEST_OBJECTIVE_TOTAL - 1 are tried, so an objective gets a container only if its int is
    /// below this bound and the switch has a case for it.
    /// </summary>
    public const int QUEST_OBJECTIVE_TOTAL = 103;

    /// <summary>
    /// Members have no explicit numbers, so each member's int is its position in this list, with
    /// FIRST_PLAY as 0. That position is what the build loop casts from and what the checkpoint
    /// fields hold.
    /// </summary>
    public enum QuestObjective
    {
        /// <summary>
        /// -1 lies outside the build loop's range, so it never gets a container. It is the default
        /// for every begin handler's parameter and the value BeginObjective passes as the previous
        /// objective on the first call after Initialize.
        /// </summary>
        NOTHING = -1,
        FIRST_PLAY,
        APPROACH_DRAWBRIDGE_01,
        APPROACH_TOWN,
        APPROACH_JUNGLE_PYLON,
        TALK_TO_NEZNARF_02,
        ENTER_JUNGLE_LVL_01_01,
        KILL_RANGED_ENEMY,
        PICKUP_ITEMS,
        TALK_TO_NEZNARF_03,
        OPEN_MAIN_MENU,
        OPEN_EQUIPMENT_MENU,
        OPEN_GEM_MENU,
        OPEN_ABILITY_MENU_01,
        TALK_TO_NEZNARF_04,
        RETURN_TO_TOWN_01,
        APPROACH_PICADORS_PARISH,
        TALK_TO_NEZNARF_05,
        TALK_TO_GYPSY_01,
        USE_POTION,
        TALK_TO_MERCHANT,
        TALK_TO_NEZNARF_06,
        ENTER_JUNGLE_LVL_01_02,
        OPEN_MINIMAP_MENU,
        LEVEL_UP,
        OPEN_ABILITY_MENU_02,
        EQUIP_ACTIVE_ABILITY,
        FIND_PLANT,
        USE_TOWN_PORTAL,
        TALK_TO_GYPSY_02,
        TALK_TO_TOWNSFOLK,
        OPEN_MINIQUEST_MENU,
        TALK_TO_NEZNARF_07,
        ENTER_JUNGLE_LVL_01_03,
        ENTER_JUNGLE_LVL_02,
        RETURN_TO_TOWN_02,
        TALK_TO_NEZNARF_08,
        TALK_TO_BLACKSMITH_01,
        APPROACH_JUNGLE_LVL_03,
        KILL_ALPHA,
        USE_CONSUME,
        PICKUP_CONSUME_ITEM,
        TALK_TO_NEZNARF_09,
        ENTER_JUNGLE_LVL_03,
        APPROACH_THRONE,
        APPROACH_JUNGLE_BOSS,
        KILL_JUNGLE_BOSS,
        TAP_RUNE_PIECE_01,
        TALK_TO_NEZNARF_10,
        RETURN_TO_TOWN_03,
        TALK_TO_NEZNARF_11,
        ENTER_DESERT_LVL_01,
        APPROACH_CANYON,
        ENTER_DESERT_LVL_02,
        APPROACH_RAMPART,
        ENTER_DESERT_LVL_03,
        APPROACH_DESERT_RING,
        ENTER_DESERT_LVL_04,
        APPROACH_DESERT_BOSS,
        KILL_DESERT_BOSS,
        TAP_RUNE_PIECE_02,
        RETURN_TO_TOWN_04,
        TALK_TO_NEZNARF_12,
        APPROACH_DRAWBRIDGE_02,
        ENTER_CAVE_LVL_01,
        APPROACH_CAVE_STATUE,
        APPROACH_CAVE_CRYSTAL,
        ENTER_CAVE_LVL_02,
        ENTER_CAVE_LVL_03,
        CONTINUE_OR_TALK_TO_NEZNARF,
        APPROACH_CRYSTAL_ALTAR,
        ENTER_CAVE_LVL_04,
        APPROACH_CAVE_BOSS,
        KILL_CAVE_BOSS,
        TAP_RUNE_PIECE_03,
        RETURN_TO_TOWN_05,
        TALK_TO_NEZNARF_13,
        TALK_TO_BLACKSMITH_02,
        APPROACH_NEZNARFS_CAMP,
        ENTER_DIMENSIONAL_RIFT,
        APPROACH_STAFF_ALTAR,
        KILL_FINAL_BOSS,
        RETURN_TO_TOWN_06,
        TALK_TO_BLACKSMITH_03,
        END_GAME_1,
        APPROACH_NORTHERN_PYLON,
        ENTER_ARCTIC_LVL_01,
        APPROACH_ARCTIC_LVL_01_01,
        APPROACH_ARCTIC_LVL_01_02,
        ENTER_ARCTIC_LVL_02,
        APPROACH_ARCTIC_LVL_02_01,
        APPROACH_ARCTIC_LVL_02_02,
        ENTER_ARCTIC_LVL_03,
        CONTINUE_OR_TALK_TO_BLACKSMITH,
        APPROACH_ARCTIC_LVL_03_01,
        APPROACH_ARCTIC_LVL_03_02,
        DEFEND_THE_BLACKSMITH,
        TALK_TO_BLACKSMITH_04,
        APPROACH_ARCTIC_LVL_03_03,
        APPROACH_ARCTIC_LVL_03_04,
        ENTER_ARCTIC_LVL_04,
        APPROACH_ARCTIC_BOSS,
        KILL_ARCTIC_BOSS,
        INTERACT_WITH_FORGE,
        END_GAME_2,
    } // changing these ints will break old save games, make sure to append new ones!!!

    /// <summary>
    /// Holds the callbacks for one objective. Because it is a struct, each dictionary lookup
    /// returns a copy, so assigning a field on a looked-up value does not change the stored entry;
    /// replace the whole entry instead. Initialize sets only OnBegin and OnComplete.
    /// </summary>
    public struct QuestContainer
    {
        public QuestStart OnBegin;
        public QuestEnd OnComplete;
        public QuestSubObjectiveComplete OnSubObjectiveComplete;
        /// <summary>
        /// Not filled by Initialize, so it is null in every container built there.
        /// </summary>
        public List<string> subObjectives;
    }

    /// <summary>
    /// Signature of a begin handler. The argument is the objective that was current before this
    /// one. NOTHING means no objective had begun since Initialize, and several handlers use that to
    /// replay setup cutscenes or skip tutorial UI.
    /// </summary>
    public delegate void QuestStart(QuestObjective previousObjective = QuestObjective.NOTHING);
    /// <summary>
    /// Signature of an end handler, run by CompleteMainObjective. Most end handlers either play a
    /// cutscene whose callback begins the next objective, or call BeginObjective directly.
    /// </summary>
    public delegate void QuestEnd();
    /// <summary>
    /// Called by CompleteSubObjective with the string it was given.
    /// </summary>
    public delegate void QuestSubObjectiveComplete(string subObjective);

    /// <summary>
    /// Raised by BeginObjective after the begin handler returns. It carries whatever objective is
    /// current at that moment, which is not the requested one if the handler itself began another
    /// objective.
    /// </summary>
    public static event System.Action<QuestObjective> onQuestBeginEvent;
    /// <summary>
    /// Raised by CompleteMainObjective after the end handler returns. When that end handler begins
    /// the next objective directly, listeners see the next objective's begin event first and this
    /// completion event second.
    /// </summary>
    public static event System.Action<QuestObjective> onQuestCompleteEvent;

    /// <summary>
    /// Written only by BeginObjective, before the begin handler runs, so a handler that reads it
    /// sees its own objective.
    /// </summary>
    public static QuestObjective currentQuestObjective;
    /// <summary>
    /// Set in BeginObjective to the value currentQuestObjective held just before. Nested
    /// BeginObjective calls overwrite it, so it always reflects the latest transition.
    /// </summary>
    public static QuestObjective previousObjective;

    /// <summary>
    /// One checkpoint per difficulty. SaveQuestCheckpoint writes the field matching
    /// Constants.gameDifficulty at the time of the call and leaves the other two as they were.
    /// </summary>
    public static QuestObjective checkpointObjective_normal;
    public static QuestObjective checkpointObjective_hard;
    public static QuestObjective checkpointObjective_veryHard;

    /// <summary>
    /// Last text given to SetCurrentQuestText. Initialize resets it to empty.
    /// </summary>
    public static string currentQuestText;

    /// <summary>
    /// Guards Initialize, so the dictionary is built once per run of the program. Later calls leave
    /// the current objective, the previous objective and the text unchanged.
    /// </summary>
    private static bool _initialized = false;
    /// <summary>
    /// Maps each objective to its callbacks. It is null until Initialize runs, so any lookup before
    /// that throws NullReferenceException.
    /// </summary>
    private static Dictionary<QuestObjective, QuestContainer> _questDict;
    /// <summary>
    /// Spawned on first use by ShowGuideWisp and reused afterwards. HideGuideWisp only hides it and
    /// never clears this field.
    /// </summary>
    private static GuideWisp _guideWisp;
    private static ManagedCoroutine _guideWispRoutine;

    /// <summary>
    /// Only the first call does anything. It resets the current and previous objective and the
    /// text, then fills the dictionary. It must run before BeginObjective, CompleteMainObjective or
    /// CompleteSubObjective.
    /// </summary>
    public static void Initialize()
    {
        if (_initialized == false)
        {
            _initialized = true;

            // Both fields start at NOTHING, so the first BeginObjective after this passes NOTHING
            // to its begin handler, which takes the fresh-start branch where one exists.
            currentQuestObjective = QuestObjective.NOTHING;
            previousObjective = QuestObjective.NOTHING;

            currentQuestText = string.Empty;

            // build quests
            _questDict = new Dictionary<QuestObjective, QuestContainer>();
            // Each int from 0 up to QUEST_OBJECTIVE_TOTAL - 1 is cast and matched. NOTHING (-1) is
            // never reached.
            for (int i=0; i < QUEST_OBJECTIVE_TOTAL; i++)
            {
                // A member with no case below falls through the switch and gets no entry.
                // BeginObjective or CompleteMainObjective on such a value throws
                // KeyNotFoundException from the dictionary indexer.
                QuestObjective objective = (QuestObjective) i;
                switch (objective)
                {
                    case QuestObjective.FIRST_PLAY:
                        // Dictionary.Add throws on a duplicate key. Each loop value is matched
                        // once and each case adds only its own key, so no key is added twice.
                        _questDict.Add(QuestObjective.FIRST_PLAY, new QuestContainer()
                        {
                            OnBegin = FirstPlayBegin,
                            OnComplete = FirstPlayComplete,
                        });
                        break;
                    case QuestObjective.APPROACH_DRAWBRIDGE_01:
                        _questDict.Add(objective, new QuestContainer()
                        {
                            OnBegin = ApproachDrawbridge_01_Begin, // after FirstPlay
                            OnComplete = ApproachDrawbridge_01_End, // when player picks up yellow particle, get off moving platform
                        });
                        break;
                    case QuestObjective.APPROACH_TOWN:
                        _questDict.Add(objective, new QuestContainer()
                        {
                            OnBegin = ApproachTown_Begin, // after ApproachDrawbridge_01
                            OnComplete = ApproachTown_End, // when player reachs Silverwood 
                        });
                        break;
                    case QuestObjective.APPROACH_JUNGLE_PYLON:
                        _questDict.Add(objective, new QuestContainer()
                        {
                            OnBegin = ApproachJunglePylon_Begin, // after ApproachTown
                            OnComplete = ApproachJunglePylon_End, // when player reachs Silverwood 
                        });
                        break;
                    case QuestObjective.TALK_TO_NEZNARF_02:
                        _questDict.Add(objective, new QuestContainer()
                        {
                            OnBegin = TalkToNeznarf_02_Begin, // after ApproachTown
                            OnComplete = TalkToNeznarf_02_End, // after TalkToNeznarf_02_OnCutsceneEnd
                        });
                        break;
                    case QuestObjective.ENTER_JUNGLE_LVL_01_01:
                        _questDict.Add(objective, new QuestContainer()
                        {
                            OnBegin = EnterJungleLvl01_01_Begin, // after TalkToNeznarf_01
                            OnComplete = EnterJungleLvl01_01_End, 
                        });
                        break;
                    case QuestObjective.KILL_RANGED_ENEMY:
                        _questDict.Add(objective, new QuestContainer()
                        {
                            OnBegin = KillRangedEnemy_Begin, // after ApproachTown
                            OnComplete = KillRangedEnemy_End, // after Enemy X is killed
                        });
                        break;
                    case QuestObjective.PICKUP_ITEMS:
                        _questDict.Add(objective, new QuestContainer()
                        {
                            OnBegin = PickupItems_Begin, // after KillRangedEnemy_End
                            OnComplete = PickupItems_End, // when player is hit the flag, but after all the items have been picked up
                        });
                        break;
                    case QuestObjective.TALK_TO_NEZNARF_03:
                        _questDict.Add(objective, new QuestContainer()
                        {
                            OnBegin = TalkToNeznarf_03_Begin, // after PickupItems_End
                            OnComplete = TalkToNeznarf_03_End, // after TalkToNeznarf_03_OnCutsceneEnd
                        });
                        break;
                    case QuestObjective.OPEN_MAIN_MENU:
                        _questDict.Add(objective, new QuestContainer()
                        {
                            OnBegin = OpenMainMenu_Begin, // after TalkToNeznarf_01
                            OnComplete = OpenMainMenu_End, // after main menu opens
                        });
                        break;
                    case QuestObjective.OPEN_EQUIPMENT_MENU:
                        _questDict.Add(objective, new QuestContainer()
                        {
                            OnBegin = OpenEquipmentMenu_Begin, // after OpenMainMenu_OnInput
                            OnComplete = OpenEquipmentMenu_End, // after equipment menu opens
                        });
                        break;
                    case QuestObjective.OPEN_GEM_MENU:
                        _questDict.Add(objective, new QuestContainer()
                        {
                            OnBegin = OpenGemMenu_Begin, // after OpenMainMenu_OnInput
                            OnComplete = OpenGemMenu_End, // after a gem has been equipped
                        });
                        break;
                    case QuestObjective.OPEN_ABILITY_MENU_01:
                        _questDict.Add(objective, new QuestContainer()
                        {
                            OnBegin = OpenAbilityMenu_01_Begin, // after OpenMainMenu_OnInput
                            OnComplete = OpenAbilityMenu_01_End, // after ability menu opens
                        });
                        break;
                    case QuestObjective.TALK_TO_NEZNARF_04:
                        _questDict.Add(objective, new QuestContainer()
                        {
                            OnBegin = TalkToNeznarf_04_Begin, // after PickupItems_End, OR after if the player dies (if we want to reset the player, put the call on the corpse in the cutscene)
                            OnComplete = TalkToNeznarf_04_End, // after TalkToNeznarf_04_OnCutsceneEnd
                        });
                        break;
                    case QuestObjective.RETURN_TO_TOWN_01:
                        _questDict.Add(objective, new QuestContainer()
                        {
                            OnBegin = ReturnToTown_01_Begin, // after TalkToNeznarf_02
                            OnComplete = ReturnToTown_01_End, // when player portals back to RovadoTown
                        });
                        break;
                    case QuestObjective.APPROACH_PICADORS_PARISH:
                        _questDict.Add(objective, new QuestContainer()
                        {
                            OnBegin = ApproachPicadorsParish_Begin, // after ApproachTown
                            OnComplete = ApproachPicadorsParish_End, // when player reachs Silverwood 
                        });
                        break;
                    case QuestObjective.TALK_TO_NEZNARF_05:
                        _questDict.Add(objective, new QuestContainer()
                        {
                            OnBegin = TalkToNeznarf_05_Begin, // after ApproachPicadorsParish_End
                            OnComplete = TalkToNeznarf_05_End, // after TalkToNeznarf_05_OnCutsceneEnd
                        });
                        break;
                    case QuestObjective.TALK_TO_GYPSY_01:
                        _questDict.Add(objective, new QuestContainer()
                        {
                            OnBegin = TalkToGypsy_01_Begin, // after ApproachTown
                            OnComplete = TalkToGypsy_01_End, // after TalkToGypsy_01_OnCutsceneEnd
                        });
                        break;
                    case QuestObjective.USE_POTION:
                        _questDict.Add(objective, new QuestContainer()
                        {
                            OnBegin = UsePotion_Begin, // after ApproachTown
                            OnComplete = UsePotion_End,
                        });
                        break;
                    case QuestObjective.TALK_TO_MERCHANT:
                        _questDict.Add(objective, new QuestContainer()
                        {
                            OnBegin = TalkToMerchant_Begin, // after ApproachTown
                            OnComplete = TalkToMerchant_End, // after TalkToMerchant_OnCutsceneEnd
                        });
                        break;
                    case QuestObjective.TALK_TO_NEZNARF_06:
                        _questDict.Add(objective, new QuestContainer()
                        {
                            OnBegin = TalkToNeznarf_06_Begin, // after ApproachTown
                            OnComplete = TalkToNeznarf_06_End, // after TalkToNeznarf_06_OnCutsceneEnd
                        });
                        break;
                    case QuestObjective.ENTER_JUNGLE_LVL_01_02:
                        _questDict.Add(objective, new QuestContainer()
                        {
                            OnBegin = EnterJungleLvl01_02_Begin, // after TalkToMerchant_End
                            OnComplete = EnterJungleLvl01_02_End, // after quest complete audio.... 
                        });
                        break;
                    case QuestObjective.OPEN_MINIMAP_MENU:
                        _questDict.Add(objective, new QuestContainer()
                        {
                            OnBegin = OpenMiniMap_Begin, // after LEVEL_01_CUT_SCENE_02_A
                            OnComplete = OpenMiniMap_End, // when the player finds the plant
                        });
                        break;
                    case QuestObjective.LEVEL_UP:
                        _questDict.Add(objective, new QuestContainer()
                        {
                            OnBegin = LevelUp_Begin, // after LEVEL_01_CUT_SCENE_02_A
                            OnComplete = LevelUp_End, // when the player finds the plant
                        });
                        break;
                    case QuestObjective.OPEN_ABILITY_MENU_02:
                        _questDict.Add(objective, new QuestContainer()
                        {
                            OnBegin = OpenAbilityMenu_02_Begin, // after LEVEL_01_CUT_SCENE_02_A
                            OnComplete = OpenAbilityMenu_02_End, // when the player finds the plant
                        });
                        break;
                    case QuestObjective.EQUIP_ACTIVE_ABILITY:
                        _questDict.Add(objective, new QuestContainer()
                        {
                            OnBegin = EquipActiveAbility_Begin, // after LEVEL_01_CUT_SCENE_02_A
                            OnComplete = EquipActiveAbility_End, // when the player finds the plant
                        });
                        break;
                    case QuestObjective.FIND_PLANT:
                        _questDict.Add(objective, new QuestContainer()
                        {
                            OnBegin = FindPlant_Begin, // after LEVEL_01_CUT_SCENE_02_A
                            OnComplete = FindPlant_End, // when the player finds the plant
                        });
                        break;
                    case QuestObjective.USE_TOWN_PORTAL:
                        _questDict.Add(objective, new QuestContainer()
                        {
                            OnBegin = UseTownPortal_Begin, // when the player finds the plant
                            OnComplete = UseTownPortal_End, // when the player cast town portal
                        });
                        break;
                    case QuestObjective.TALK_TO_GYPSY_02:
                        _questDict.Add(objective, new QuestContainer() 
                        {
                            OnBegin = TalkToGypsy_02_Begin, // after player is near plant (find_plant objective)
                            OnComplete = TalkToGypsy_02_End, // at the end of this cutscene 
                        });
                        break;
                    case QuestObjective.TALK_TO_TOWNSFOLK:
                        _questDict.Add(objective, new QuestContainer()
                        {
                            OnBegin = TalkToTownsfolk_Begin, // after player is returns to town
                            OnComplete = TalkToTownsfolk_End, // after player speaks to Gretchen
                        });
                        break;
                    case QuestObjective.OPEN_MINIQUEST_MENU:
                        _questDict.Add(objective, new QuestContainer() 
                        {
                            OnBegin = OpenMiniQuestMenu_Begin, // after player speaks to Gretchen
                            OnComplete = OpenMiniQuestMenu_End, // when the player opens MiniQuest menu
                        });
                        break;
                    case QuestObjective.TALK_TO_NEZNARF_07:
                        _questDict.Add(objective, new QuestContainer() 
                        {
                            OnBegin = TalkToNeznarf_07_Begin, // after the minimap icon shows up
                            OnComplete = TalkToNeznarf_07_End, // when Neznarf is talked to
                        });
                        break;
                    case QuestObjective.ENTER_JUNGLE_LVL_01_03:
                        _questDict.Add(objective, new QuestContainer() 
                        {
                            OnBegin = EnterJungleLvl01_03_Begin, // after LEVEL_01_CUT_SCENE_03
                            OnComplete = EnterJungleLvl01_03_End, // when the player opens the world map / waypoint menu
                        });
                        break;
                    case QuestObjective.ENTER_JUNGLE_LVL_02:
                        _questDict.Add(objective, new QuestContainer() 
                        {
                            OnBegin = EnterJungleLvl02_Begin, // after world map is opened
                            OnComplete = EnterJungleLvl02_End, // when the player clears JUNGE level 2
                        });
                        break;
                    case QuestObjective.RETURN_TO_TOWN_02:
                        _questDict.Add(objective, new QuestContainer() 
                        {
                            OnBegin = ReturnToTown_02_Begin, // after LEVEL_02_CUT_SCENE_02
                            OnComplete = ReturnToTown_02_End, // when the player portals back to the town
                        });
                        break;
                    case QuestObjective.TALK_TO_NEZNARF_08:
                        _questDict.Add(objective, new QuestContainer() 
                        {
                            OnBegin = TalkToNeznarf_08_Begin, // after RETURN_TO_TOWN_2
                            OnComplete = TalkToNeznarf_08_End, // when Neznarf is talked to
                        });
                        break;
                    case QuestObjective.TALK_TO_BLACKSMITH_01:
                        _questDict.Add(objective, new QuestContainer()
                        {
                            OnBegin = TalkToBlacksmith_01_Begin, // after TALK_TO_NEZNARF_4
                            OnComplete = TalkToBlacksmith_01_End, // after TALK_TO_NEZNARF_8
                        });
                        break;
                    case QuestObjective.USE_CONSUME:
                        _questDict.Add(objective, new QuestContainer()
                        {
                            OnBegin = UseConsume_Begin, // after EXPLAIN_MYSTERY
                            OnComplete = UseConsume_End, // when the player uses a consume
                        });
                        break;
                    case QuestObjective.PICKUP_CONSUME_ITEM:
                        _questDict.Add(objective, new QuestContainer()
                        {
                            OnBegin = PickupConsumeItem_Begin, // after USE_CONSUME_MYSTERY
                            OnComplete = PickupConsumeItem_End, // when the player picks up a consume item
                        });
                        break;
                    case QuestObjective.TALK_TO_NEZNARF_09:
                        _questDict.Add(objective, new QuestContainer()
                        {
                            OnBegin = TalkToNeznarf_09_Begin, // after PICKUP_CONSUME_ITEMS
                            OnComplete = TalkToNeznarf_09_End, // when the player talks to Neznarf
                        });
                        break;
                    case QuestObjective.ENTER_JUNGLE_LVL_03:
                        _questDict.Add(objective, new QuestContainer()
                        {
                            OnBegin = EnterJungleLvl03_Begin, // after TALK_TO_NEZNARF_9
                            OnComplete = EnterJungleLvl03_End, // when you clear the last level of the forest
                        });
                        break;
                    case QuestObjective.APPROACH_THRONE:
                        _questDict.Add(objective, new QuestContainer()
                        {
                            OnBegin = ApproachThrone_Begin, // after RETURN_TO_TOWN_2
                            OnComplete = ApproachThrone_End, // after talking near the throne
                        });
                        break;
                    case QuestObjective.APPROACH_JUNGLE_BOSS:
                        _questDict.Add(objective, new QuestContainer()
                        {
                            OnBegin = ApproachJungleBoss_Begin, // after APPROACH_THRONE
                            OnComplete = ApproachJungleBoss_End, // after approaching the boss, and speaking to Neznarf 
                        });
                        break;
                    case QuestObjective.KILL_JUNGLE_BOSS:
                        _questDict.Add(objective, new QuestContainer()
                        {
                            OnBegin = KillJungleBoss_Begin, // after APPROACH_JUNGLE_BOSS
                            OnComplete = KillJungleBoss_End, // after the boss is killed, and explanation occurs
                        });
                        break;
                    case QuestObjective.TAP_RUNE_PIECE_01:
                        _questDict.Add(objective, new QuestContainer()
                        {
                            OnBegin = TapRunePiece_01_Begin, // after KILL_JUNGLE_BOSS
                            OnComplete = TapRunePiece_01_End, // after the player taps the rune piece, cut scene plays
                        });
                        break;
                    // The handlers registered here are both empty; see TalkToNeznarf_10_Begin.
                    case QuestObjective.TALK_TO_NEZNARF_10:
                        _questDict.Add(objective, new QuestContainer()
                        {
                            OnBegin = TalkToNeznarf_10_Begin, 
                            OnComplete = TalkToNeznarf_10_End, 
                        });
                        break;
                    case QuestObjective.RETURN_TO_TOWN_03:
                        _questDict.Add(objective, new QuestContainer()
                        {
                            OnBegin = ReturnToTown_03_Begin, // after TAP_RUNE_PIECE_01
                            OnComplete = ReturnToTown_03_End, // after the player returns to Rovado
                        });
                        break;
                    case QuestObjective.TALK_TO_NEZNARF_11:
                        _questDict.Add(objective, new QuestContainer()
                        {
                            OnBegin = TalkToNeznarf_11_Begin, // after RETURN_TO_TOWN_3
                            OnComplete = TalkToNeznarf_11_End, // after the player talks to Neznarf
                        });
                        break;
                    case QuestObjective.ENTER_DESERT_LVL_01:
                        _questDict.Add(objective, new QuestContainer()
                        {
                            OnBegin = EnterDesertLvl_01_Begin, // after TALK_TO_NEZNARF_11_OnCutsceneEnd
                            OnComplete = EnterDesertLvl_01_End, // when the player steps on the new bridge, first desert level
                        });
                        break;
                    case QuestObjective.APPROACH_CANYON:
                        _questDict.Add(objective, new QuestContainer()
                        {
                            OnBegin = ApproachCanyon_Begin, // after ENTER_DESERT_LVL_01
                            OnComplete = ApproachCanyon_End, // when the player steps near the boss one final time and stops
                        });
                        break;
                    case QuestObjective.ENTER_DESERT_LVL_02:
                        _questDict.Add(objective, new QuestContainer()
                        {
                            OnBegin = EnterDesertLvl_02_Begin, // after APPROACH_CANYON_CUTSCENE
                            OnComplete = EnterDesertLvl_02_End, // when the player enters the second level of the desert
                        });
                        break;
                    case QuestObjective.APPROACH_RAMPART:
                        _questDict.Add(objective, new QuestContainer()
                        {
                            OnBegin = ApproachRampart_Begin, // after ENTER_DESERT_LVL_02_END
                            OnComplete = ApproachRampart_End, // after the player steps near the trade depot, cut scene plays
                        });
                        break;
                    case QuestObjective.ENTER_DESERT_LVL_03:
                        _questDict.Add(objective, new QuestContainer()
                        {
                            OnBegin = EnterDesertLvl_03_Begin, // after APPROACH_RAMPART_CUTSCENE_2
                            OnComplete = EnterDesertLvl_03_End, // after the player enters level 3 of the desert
                        });
                        break;
                    case QuestObjective.APPROACH_DESERT_RING:
                        _questDict.Add(objective, new QuestContainer()
                        {
                            OnBegin = ApproachDesertRing_Begin, // after ENTER_DESERT_LVL_03
                            OnComplete = ApproachDesertRing_End, // after the player steps near the trade depot, cut scene plays
                        });
                        break;
                    case QuestObjective.ENTER_DESERT_LVL_04:
                        _questDict.Add(objective, new QuestContainer()
                        {
                            OnBegin = EnterDesertLvl_04_Begin, // after APPROACH_DESERT_RING
                            OnComplete = EnterDesertLvl_04_End, // after the player enters level 4 of the desert
                        });
                        break;
                    case QuestObjective.APPROACH_DESERT_BOSS:
                        _questDict.Add(objective, new QuestContainer()
                        {
                            OnBegin = ApproachDesertBoss_Begin, // after ENTER_DESERT_LVL_04
                            OnComplete = ApproachDesertBoss_End, // after the player steps near the boss one final time
                        });
                        break;
                    case QuestObjective.KILL_DESERT_BOSS:
                        _questDict.Add(objective, new QuestContainer()
                        {
                            OnBegin = KillDesertBoss_Begin, // after APPROACH_DESERT_BOSS
                            OnComplete = KillDesertBoss_End, // after killing the boss
                        });
                        break;
                    case QuestObjective.TAP_RUNE_PIECE_02:
                        _questDict.Add(objective, new QuestContainer()
                        {
                            OnBegin = TapRunePiece_02_Begin, // after KILL_DESERT_BOSS
                            OnComplete = TapRunePiece_02_End, // after the player taps the rune piece
                        });
                        break;
                    case QuestObjective.RETURN_TO_TOWN_04:
                        _questDict.Add(objective, new QuestContainer()
                        {
                            OnBegin = ReturnToTown_04_Begin, // after TAP_RUNE_PIECE_02
                            OnComplete = ReturnToTown_04_End, // after the player returns to town
                        });
                        break;
                    case QuestObjective.TALK_TO_NEZNARF_12:
                        _questDict.Add(objective, new QuestContainer()
                        {
                            OnBegin = TalkToNeznarf_12_Begin, // after RETURN_TO_TOWN_04
                            OnComplete = TalkToNeznarf_12_End, // after the player talks to neznarf
                        });
                        break;
                    case QuestObjective.APPROACH_DRAWBRIDGE_02:
                        _questDict.Add(objective, new QuestContainer()
                        {
                            OnBegin = ApproachDrawbridge_Begin, // after TALK_TO_NEZNARF_12
                            OnComplete = ApproachDrawbridge_End, // after the player steps onto the new draw bridge
                        });
                        break;
                    case QuestObjective.ENTER_CAVE_LVL_01:
                        _questDict.Add(objective, new QuestContainer()
                        {
                            OnBegin = EnterCaveLvl_01_Begin, // after APPROACH_DRAWBRIDGE_02_CUTSCENE_END
                            OnComplete = EnterCaveLvl_01_End, // after the player steps onto the rock to cave cutscene
                        });
                        break;
                    case QuestObjective.APPROACH_CAVE_STATUE:
                        _questDict.Add(objective, new QuestContainer()
                        {
                            OnBegin = ApproachCaveStatue_Begin, // after ENTER_CAVE_LVL_01_END
                            OnComplete = ApproachCaveStatue_End, // after the player steps in front of the statue
                        });
                        break;
                    case QuestObjective.APPROACH_CAVE_CRYSTAL:
                        _questDict.Add(objective, new QuestContainer()
                        {
                            OnBegin = ApproachCaveCrystal_Begin, // after APPROACH_CAVE_STATUE_END
                            OnComplete = ApproachCaveCrystal_End, // after the player steps in front of the crystal depot
                        });
                        break;
                    case QuestObjective.ENTER_CAVE_LVL_02:
                        _questDict.Add(objective, new QuestContainer()
                        {
                            OnBegin = EnterCaveLvl_02_Begin, // after APPROACH_CAVE_CRYSTAL_CUTSCENE
                            OnComplete = EnterCaveLvl_02_End, // after the player enters
                        });
                        break;
                    case QuestObjective.ENTER_CAVE_LVL_03:
                        _questDict.Add(objective, new QuestContainer()
                        {
                            OnBegin = EnterCaveLvl_03_Begin, // after ENTER_CAVE_LVL_02_CUTSCENE
                            OnComplete = EnterCaveLvl_03_End, // after the player enters
                        });
                        break;
                    case QuestObjective.CONTINUE_OR_TALK_TO_NEZNARF:
                        _questDict.Add(objective, new QuestContainer()
                        {
                            OnBegin = ContinueOrTalkToNeznarf_Begin, // after ENTER_CAVE_LVL_03
                            OnComplete = ContinueOrTalkToNeznarf_End, // after the player makes a selection
                        });
                        break;
                    case QuestObjective.APPROACH_CRYSTAL_ALTAR:
                        _questDict.Add(objective, new QuestContainer()
                        {
                            OnBegin = ApproachCrystalAltar_Begin, // after CONTINUE_OR_TALK_TO_NEZNARF
                            OnComplete = ApproachCrystalAltar_End, // after the player approaches the crystal altar
                        });
                        break;
                    case QuestObjective.ENTER_CAVE_LVL_04:
                        _questDict.Add(objective, new QuestContainer()
                        {
                            OnBegin = EnterCaveLvl_04_Begin, // after APPROACH_CRYSTAL_ALTAR
                            OnComplete = EnterCaveLvl_04_End, // after the player steps into the 4th level of the cave
                        });
                        break;
                    case QuestObjective.APPROACH_CAVE_BOSS:
                        _questDict.Add(objective, new QuestContainer()
                        {
                            OnBegin = ApproachCaveBoss_Begin, // after ENTER_CAVE_LVL_04
                            OnComplete = ApproachCaveBoss_End, // after the player approaches the cave boss
                        });
                        break;
                    case QuestObjective.KILL_CAVE_BOSS:
                        _questDict.Add(objective, new QuestContainer()
                        {
                            OnBegin = KillCaveBoss_Begin, // after the player approaches the cave boss
                            OnComplete = KillCaveBoss_End, // after the cave boss is killed
                        });
                        break;
                    case QuestObjective.TAP_RUNE_PIECE_03:
                        _questDict.Add(objective, new QuestContainer()
                        {
                            OnBegin = TapRunePiece_03_Begin, // after the cave boss is killed
                            OnComplete = TapRunePiece_03_End, // after the last rune is tapped
                        });
                        break;
                    case QuestObjective.RETURN_TO_TOWN_05:
                        _questDict.Add(objective, new QuestContainer()
                        {
                            OnBegin = ReturnToTown_05_Begin, // after TAP_RUNE_PIECE_03
                            OnComplete = ReturnToTown_05_End, // after the player returns to town
                        });
                        break;
                    case QuestObjective.TALK_TO_NEZNARF_13:
                        _questDict.Add(objective, new QuestContainer()
                        {
                            OnBegin = TalkToNeznarf_13_Begin, // after RETURN_TO_TOWN_05
                            OnComplete = TalkToNeznarf_13_End, // after the player talks to neznarf
                        });
                        break;
                    case QuestObjective.TALK_TO_BLACKSMITH_02:
                        _questDict.Add(objective, new QuestContainer()
                        {
                            OnBegin = TalkToBlacksmith_02_Begin, // after RETURN_TO_TOWN_05
                            OnComplete = TalkToBlacksmith_02_End, // after the player talks to the blacksmith
                        });
                        break;
                    case QuestObjective.APPROACH_NEZNARFS_CAMP:
                        _questDict.Add(objective, new QuestContainer()
                        {
                            OnBegin = ApproachNeznarfsCamp_Begin, // after TALK_TO_BLACKSMITH_02
                            OnComplete = ApproachNeznarfsCamp_End, // after the player exits the town with his group
                        });
                        break;
                    case QuestObjective.ENTER_DIMENSIONAL_RIFT:
                        _questDict.Add(objective, new QuestContainer()
                        {
                            OnBegin = EnterDimensionalRift_Begin, // after APPROACH_NEZNARFS_CAMP
                            OnComplete = EnterDimensionalRift_End, // after they enter the dimension 
                        });
                        break;
                    case QuestObjective.APPROACH_STAFF_ALTAR:
                        _questDict.Add(objective, new QuestContainer()
                        {
                            OnBegin = ApproachStaffAltar_Begin, // after ENTER_DIMENSIONAL_RIFT
                            OnComplete = ApproachStaffAltar_End, // after the player approaches the altar
                        });
                        break;
                    case QuestObjective.KILL_FINAL_BOSS:
                        _questDict.Add(objective, new QuestContainer()
                        {
                            OnBegin = KillFinalBoss_Begin, // after APPROACH_STAFF_ALTAR
                            OnComplete = KillFinalBoss_End, // after the final boss is killed
                        });
                        break;
                    case QuestObjective.RETURN_TO_TOWN_06:
                        _questDict.Add(objective, new QuestContainer()
                        {
                            OnBegin = ReturnToTown_06_Begin, // after KILL_FINAL_BOSS
                            OnComplete = ReturnToTown_06_End, // after the player returns to town
                        });
                        break;
                    case QuestObjective.TALK_TO_BLACKSMITH_03:
                        _questDict.Add(objective, new QuestContainer()
                        {
                            OnBegin = TalkToBlacksmith_03_Begin, // after RETURN_TO_TOWN_06
                            OnComplete = TalkToBlacksmith_03_End, // after the player talks to the blacksmith
                        });
                        break;
                    case QuestObjective.END_GAME_1:
                        _questDict.Add(objective, new QuestContainer()
                        {
                            OnBegin = EndGame_1_Begin,
                            OnComplete = EndGame_1_End,
                        });
                        break;
                    // From this case on, the handlers are in the SIDE QUESTS region. Most are
                    // empty, and only some early arctic end handlers move the chain forward.
                    case QuestObjective.APPROACH_NORTHERN_PYLON:
                        _questDict.Add(objective, new QuestContainer() 
                        {
                            OnBegin = ApproachNorthernPylon_Begin, 
                            OnComplete = ApproachNorthernPylon_End,     
                        });
                        break;
                    case QuestObjective.ENTER_ARCTIC_LVL_01:
                        _questDict.Add(objective, new QuestContainer()
                        {
                            OnBegin = EnterArcticLvl_01_Begin, 
                            OnComplete = EnterArcticLvl_01_End,     
                        });
                        break;
                    case QuestObjective.APPROACH_ARCTIC_LVL_01_01:
                        _questDict.Add(objective, new QuestContainer() 
                        {
                            OnBegin = ApproachArcticLvl_01_01_Begin, 
                            OnComplete = ApproachArcticLvl_01_01_End,       
                        });
                        break;
                    case QuestObjective.APPROACH_ARCTIC_LVL_01_02:
                        _questDict.Add(objective, new QuestContainer()
                        {
                            OnBegin = ApproachArcticLvl_01_02_Begin, 
                            OnComplete = ApproachArcticLvl_01_02_End,       
                        });
                        break;
                    case QuestObjective.ENTER_ARCTIC_LVL_02:
                        _questDict.Add(objective, new QuestContainer()
                        {
                            OnBegin = EnterArcticLvl_02_Begin, 
                            OnComplete = EnterArcticLvl_02_End,     
                        });
                        break;
                    case QuestObjective.APPROACH_ARCTIC_LVL_02_01:
                        _questDict.Add(objective, new QuestContainer() 
                        {
                            OnBegin = ApproachArcticLvl_02_01_Begin, 
                            OnComplete = ApproachArcticLvl_02_01_End,       
                        });
                        break;
                    case QuestObjective.APPROACH_ARCTIC_LVL_02_02:
                        _questDict.Add(objective, new QuestContainer() 
                        {
                            OnBegin = ApproachArcticLvl_02_02_Begin, 
                            OnComplete = ApproachArcticLvl_02_02_End,       
                        });
                        break;
                    case QuestObjective.ENTER_ARCTIC_LVL_03:
                        _questDict.Add(objective, new QuestContainer()
                        {
                            OnBegin = EnterArcticLvl_03_Begin, 
                            OnComplete = EnterArcticLvl_03_End,     
                        });
                        break;
                    case QuestObjective.CONTINUE_OR_TALK_TO_BLACKSMITH:
                        _questDict.Add(objective, new QuestContainer()
                        {
                            OnBegin = ContinueOrTalkToBlacksmith_Begin, 
                            OnComplete = ContinueOrTalkToBlacksmith_End,    
                        });
                        break;
                    case QuestObjective.APPROACH_ARCTIC_LVL_03_01:
                        _questDict.Add(objective, new QuestContainer()
                        {
                            OnBegin = ApproachArcticLvl_03_01_Begin, 
                            OnComplete = ApproachArcticLvl_03_01_End,       
                        });
                        break;
                    case QuestObjective.APPROACH_ARCTIC_LVL_03_02:
                        _questDict.Add(objective, new QuestContainer()
                        {
                            OnBegin = ApproachArcticLvl_03_02_Begin, 
                            OnComplete = ApproachArcticLvl_03_02_End,       
                        });
                        break;
                    case QuestObjective.DEFEND_THE_BLACKSMITH:
                        _questDict.Add(objective, new QuestContainer()
                        {
                            OnBegin = DefendTheBlacksmith_Begin, 
                            OnComplete = DefendTheBlacksmith_End,   
                        });
                        break;
                    case QuestObjective.TALK_TO_BLACKSMITH_04:
                        _questDict.Add(objective, new QuestContainer()
                        {
                            OnBegin = TalkToBlacksmith_04_Begin, 
                            OnComplete = TalkToBlacksmith_04_End,       
                        });
                        break;
                    case QuestObjective.APPROACH_ARCTIC_LVL_03_03:
                        _questDict.Add(objective, new QuestContainer()
                        {
                            OnBegin = ApproachArcticLvl_03_03_Begin, 
                            OnComplete = ApproachArcticLvl_03_03_End,       
                        });
                        break;
                    case QuestObjective.APPROACH_ARCTIC_LVL_03_04:
                        _questDict.Add(objective, new QuestContainer()
                        {
                            OnBegin = ApproachArcticLvl_03_04_Begin, 
                            OnComplete = ApproachArcticLvl_03_04_End,       
                        });
                        break;
                    case QuestObjective.ENTER_ARCTIC_LVL_04:
                        _questDict.Add(objective, new QuestContainer()
                        {
                            OnBegin = EnterArcticLvl_04_Begin, 
                            OnComplete = EnterArcticLvl_04_End,     
                        });
                        break;
                    case QuestObjective.APPROACH_ARCTIC_BOSS:
                        _questDict.Add(objective, new QuestContainer()
                        {
                            OnBegin = ApproachArcticBoss_Begin, 
                            OnComplete = ApproachArcticBoss_End,       
                        });
                        break;
                    case QuestObjective.KILL_ARCTIC_BOSS:
                        _questDict.Add(objective, new QuestContainer()
                        {
                            OnBegin = KillArcticBoss_Begin, 
                            OnComplete = KillArcticBoss_End,       
                        });
                        break;
                    case QuestObjective.INTERACT_WITH_FORGE:
                        _questDict.Add(objective, new QuestContainer()
                        {
                            OnBegin = InteractWithForge_Begin, 
                            OnComplete = InteractWithForge_End,       
                        });
                        break;
                    case QuestObjective.END_GAME_2:
                        _questDict.Add(objective, new QuestContainer()
                        {
                            OnBegin = EndGame_2_Begin,
                            OnComplete = EndGame_2_End,
                        });
                        break;
                }
            }
        }
    }

    /// <summary>
    /// Order matters. Previous and current are updated before the begin handler runs, and the begin
    /// event fires after it returns. If the handler calls BeginObjective itself, the inner call
    /// updates both fields and raises its own event first. Example: ApproachDrawbridge_01_Begin
    /// given NOTHING begins FIRST_PLAY, so listeners receive FIRST_PLAY twice, once from the inner
    /// call and once from this outer one.
    /// </summary>
    public static void BeginObjective(QuestObjective objective)
    {
        previousObjective = currentQuestObjective;
        currentQuestObjective = objective;
        // Throws KeyNotFoundException for an objective without a container. The argument is the
        // field just assigned, the objective that was current before this call.
        _questDict[objective].OnBegin(previousObjective);

        if (onQuestBeginEvent != null)
        {
            onQuestBeginEvent(currentQuestObjective);
        }
    }

    /// <summary>
    /// Does not check that the objective is the current one. It runs that objective's end handler
    /// whatever is current, and end handlers usually begin the next objective, so any completion
    /// call moves the story forward from wherever it stands.
    /// </summary>
    public static void CompleteMainObjective(QuestObjective objective)
    {
        _questDict[objective].OnComplete();

        if (onQuestCompleteEvent != null)
        {
            onQuestCompleteEvent(objective);
        }
    }

    /// <summary>
    /// Looks up the container twice and calls the handler only when one is assigned. Containers
    /// built by Initialize never assign it, so for them the call does nothing.
    /// </summary>
    public static void CompleteSubObjective(QuestObjective parentObjective, string subObjective)
    {
        if (_questDict[parentObjective].OnSubObjectiveComplete != null)
        {
            _questDict[parentObjective].OnSubObjectiveComplete(subObjective);
        }
    }

    /// <summary>
    /// Stores the text, refreshes the main menu only while it is open, and shows an alert only when
    /// showAlert is true. showPermenantly is passed unchanged to ShowAlert. Passing string.Empty
    /// with showAlert true, as OpenEquipmentMenu_Begin does, still calls ShowAlert with empty text.
    /// </summary>
    public static void SetCurrentQuestText(string questText, bool showAlert, bool showPermenantly)
    {
        currentQuestText = questText;

        if (InterfaceManager.GetInstance().mainMenu.isOpen == true)
        {
            InterfaceManager.GetInstance().mainMenu.UpdateQuestText();
        }

        if (showAlert == true)
        {
            InterfaceManager.GetInstance().questAlert.ShowAlert(currentQuestText, showPermenantly);
            // If an overlay screen is already active when the alert is raised, the alert is paused
            // right after ShowAlert.
            if (InterfaceManager.GetInstance().OverlayScreenActive() == true)
            {
                InterfaceManager.GetInstance().questAlert.PauseAlert();
            }
        }
    }

    /// <summary>
    /// Writes the objective only into the field for the current difficulty; a difficulty value with
    /// no case writes nothing. Example: on HARD, SaveQuestCheckpoint(FIND_PLANT) sets
    /// checkpointObjective_hard and leaves the normal and veryHard fields unchanged. Begin handlers
    /// that skip this call leave the checkpoint at the last objective that saved one.
    /// </summary>
    public static void SaveQuestCheckpoint(QuestObjective objective)
    {
        switch(Constants.gameDifficulty)
        {
            case Constants.Difficulty.NORMAL:
                checkpointObjective_normal = objective;
                break;
            case Constants.Difficulty.HARD:
                checkpointObjective_hard = objective;
                break;
            case Constants.Difficulty.VERY_HARD:
                checkpointObjective_veryHard = objective;
                break;
        }
    }

    /// <summary>
    /// Drops every subscriber of the two quest events. Subscriptions this class made to other
    /// managers' events are not touched.
    /// </summary>
    public static void ClearEvents()
    {
        onQuestBeginEvent = null;
        onQuestCompleteEvent = null;
    }

    /// <summary>
    /// Always hides first. It then spawns a wisp if none is stored or the stored one was destroyed,
    /// since Unity's overloaded null comparison treats a destroyed object as null, for example
    /// after a scene unload. Finally it shows the wisp from the player to destination.
    /// ActorManager.Player must be set.
    /// </summary>
    public static void ShowGuideWisp(Transform destination)
    {
        HideGuideWisp();

        if (_guideWisp == null)
        {
            _guideWisp = SpawnGuideWisp();
        }

        _guideWisp.Show(ActorManager.Player.transform, destination);
    }

    /// <summary>
    /// Hides without destroying, so the next ShowGuideWisp reuses the same instance.
    /// </summary>
    public static void HideGuideWisp()
    {
        if(_guideWisp != null)
        {
            _guideWisp.Hide();
        }
    }

    /// <summary>
    /// Instantiates the Particles/GuideWisp resource at the player's position with no rotation and
    /// returns its GuideWisp component, which is null if the prefab has none.
    /// </summary>
    private static GuideWisp SpawnGuideWisp()
    {
        GameObject go = (GameObject) GameObject.Instantiate(ResourceManager.GetResource("Particles/GuideWisp"),
            ActorManager.Player.transform.position, Quaternion.identity);
        return go.GetComponent<GuideWisp>();
    }

    #region MAIN QUEST
    /// <summary>
    /// Saves the FIRST_PLAY checkpoint, clears the quest text without an alert and starts the intro
    /// cutscene. The objective finishes only after the cutscene ends and the player gives input in
    /// FirstPlay_OnInput.
    /// </summary>
    private static void FirstPlayBegin(QuestObjective previousObjective = QuestObjective.NOTHING)
    {
        SaveQuestCheckpoint(QuestObjective.FIRST_PLAY);
        SetCurrentQuestText(string.Empty, false, false);
        CutSceneManager.GetInstance().PlayCutScene("FirstPlay_New", FirstPlay_OnCutSceneEnd);
    }

    /// <summary>
    /// Shows the cutscene HUD, waits for input with a 1.0 argument, displays the FirstPlay overlay
    /// and the joystick, then pauses the game. FirstPlay_OnInput undoes the pause and the overlay.
    /// </summary>
    private static void FirstPlay_OnCutSceneEnd()
    {
        InterfaceManager.GetInstance().cutSceneHUD.Show();
        InterfaceManager.GetInstance().cutSceneHUD.WaitForInput(FirstPlay_OnInput, 1.0f);
        InterfaceManager.GetInstance().DisplayOverlayScreen(InterfaceManager.TutorialOverlay.FirstPlay);
        InterfaceManager.GetInstance().HUD.Joystick.ShowJoystick();
        GameManager.PauseGame();
    }

    /// <summary>
    /// Reached through CompleteMainObjective(FIRST_PLAY) in FirstPlay_OnInput. It begins
    /// APPROACH_DRAWBRIDGE_01 with FIRST_PLAY as the previous objective, so that handler skips its
    /// restart branch.
    /// </summary>
    private static void FirstPlayComplete()
    {
        BeginObjective(QuestObjective.APPROACH_DRAWBRIDGE_01);
    }

    /// <summary>
    /// Resumes before anything else, so the next objective begins with the game running. The
    /// joystick is reset, then shown again only when LOCK_JOYSTICK is true.
    /// </summary>
    private static void FirstPlay_OnInput()
    {
        GameManager.ResumeGame();
        InterfaceManager.GetInstance().DisplayOverlayScreen(InterfaceManager.TutorialOverlay.None);
        InterfaceManager.GetInstance().HUD.ResetJoystick();
        if (Constants.LOCK_JOYSTICK == true)
        {
            InterfaceManager.GetInstance().HUD.Joystick.ShowJoystick();
        }
        InterfaceManager.GetInstance().cutSceneHUD.Hide();
        // Completing last means APPROACH_DRAWBRIDGE_01 begins only after the overlay and the
        // cutscene HUD are gone.
        CompleteMainObjective(QuestObjective.FIRST_PLAY);
    }

    /// <summary>
    /// Given NOTHING, no objective came before this one, so FIRST_PLAY is begun first to play the
    /// intro. That nested call sets currentQuestObjective to FIRST_PLAY and clears the text, and
    /// then this method sets questPrompt1. Through the normal chain the argument is FIRST_PLAY, and
    /// only the text and alert are set.
    /// </summary>
    public static void ApproachDrawbridge_01_Begin(QuestObjective previousObjective = QuestObjective.NOTHING)
    {
        if (previousObjective == QuestObjective.NOTHING)
        {
            BeginObjective(QuestObjective.FIRST_PLAY);
        }

        SetCurrentQuestText(Localization.instance.Get("questPrompt1"), true, true);
    }

    /// <summary>
    /// Plays the ApproachBridge_FirstPlay cutscene. Its callback,
    /// ApproachJunglePlyon_OnCutSceneEnd, begins APPROACH_TOWN.
    /// </summary>
    public static void ApproachDrawbridge_01_End()
    {
        CutSceneManager.GetInstance().PlayCutScene("ApproachBridge_FirstPlay", ApproachJunglePlyon_OnCutSceneEnd);
    }

    /// <summary>
    /// Callback of the ApproachBridge_FirstPlay cutscene. It begins APPROACH_TOWN.
    /// </summary>
    private static void ApproachJunglePlyon_OnCutSceneEnd()
    {
        BeginObjective(QuestObjective.APPROACH_TOWN);
    }

    /// <summary>
    /// Sets no text and no checkpoint. Given NOTHING, it restarts the story at FIRST_PLAY, the same
    /// fallback ApproachDrawbridge_01_Begin uses.
    /// </summary>
    public static void ApproachTown_Begin(QuestObjective previousObjective = QuestObjective.NOTHING)
    {
        if (previousObjective == QuestObjective.NOTHING)
        {
            BeginObjective(QuestObjective.FIRST_PLAY);
        }
    }

    /// <summary>
    /// Plays TalkToMerchant_FirstPlay. Its callback, TalkToNeznarf_01_OnCutSceneEnd, begins
    /// APPROACH_JUNGLE_PYLON.
    /// </summary>
    public static void ApproachTown_End()
    {
        CutSceneManager.GetInstance().PlayCutScene("TalkToMerchant_FirstPlay", TalkToNeznarf_01_OnCutSceneEnd);
    }

    public static void TalkToNeznarf_01_OnCutSceneEnd()
    {
        BeginObjective(QuestObjective.APPROACH_JUNGLE_PYLON);
    }

    /// <summary>
    /// Saves the checkpoint and sets the prompt first. A start at this objective with NOTHING plays
    /// the TalkToNeznarf02_Setup cutscene with no callback. The wisp points at the actor named
    /// Neznarf only if that actor exists in the loaded scene.
    /// </summary>
    public static void ApproachJunglePylon_Begin(QuestObjective previousObjective = QuestObjective.NOTHING)
    {
        SaveQuestCheckpoint(QuestObjective.APPROACH_JUNGLE_PYLON);
        SetCurrentQuestText(Localization.instance.Get("questPrompt2"), true, true);

        if (previousObjective == QuestObjective.NOTHING)
        {
            CutSceneManager.GetInstance().PlayCutScene("TalkToNeznarf02_Setup");
        }

        // May find nothing. In that case the truth test on the returned object skips the wisp and
        // the objective goes on without one.
        BaseActor actorRef = ActorManager.GetInstance().GetActorByName("Neznarf");
        if (actorRef)
        {
            ShowGuideWisp(actorRef.transform);
        }
    }

    /// <summary>
    /// Begins TALK_TO_NEZNARF_02 directly, with no cutscene in between.
    /// </summary>
    public static void ApproachJunglePylon_End()
    {
        BeginObjective(QuestObjective.TALK_TO_NEZNARF_02);
    }

    /// <summary>
    /// A fresh start at this objective steps back: it plays the setup cutscene, then begins
    /// APPROACH_JUNGLE_PYLON. That handler then sees TALK_TO_NEZNARF_02 as its previous objective,
    /// so it does not play the setup cutscene a second time. Reached through the chain, this
    /// handler plays the TalkToNeznarf_02 cutscene instead.
    /// </summary>
    public static void TalkToNeznarf_02_Begin(QuestObjective previousObjective = QuestObjective.NOTHING)
    {
        if (previousObjective == QuestObjective.NOTHING)
        {
            CutSceneManager.GetInstance().PlayCutScene("TalkToNeznarf02_Setup");    
            BeginObjective(QuestObjective.APPROACH_JUNGLE_PYLON); // a little bit of a hack, try and go to approach_jungle_pylon if they quit this cutscene
        }
        else
        {
            CutSceneManager.GetInstance().PlayCutScene("TalkToNeznarf_02", TalkToNeznarf_02_OnCutSceneEnd); 
        }
    }

    /// <summary>
    /// Empty. TalkToNeznarf_02_OnCutSceneEnd begins ENTER_JUNGLE_LVL_01_01 directly without calling
    /// CompleteMainObjective, so on that path onQuestCompleteEvent is never raised for
    /// TALK_TO_NEZNARF_02.
    /// </summary>
    public static void TalkToNeznarf_02_End()
    {
    }

    public static void TalkToNeznarf_02_OnCutSceneEnd()
    {
        BeginObjective(QuestObjective.ENTER_JUNGLE_LVL_01_01);
    }

    /// <summary>
    /// The checkpoint is written first in every case. A fresh start then plays
    /// EnterJungle_01_01_Setup before the prompt is set.
    /// </summary>
    public static void EnterJungleLvl01_01_Begin(QuestObjective previousObjective = QuestObjective.NOTHING)
    {
        SaveQuestCheckpoint(QuestObjective.ENTER_JUNGLE_LVL_01_01);

        if (previousObjective == QuestObjective.NOTHING)
        {
            CutSceneManager.GetInstance().PlayCutScene("EnterJungle_01_01_Setup");            
        }

        SetCurrentQuestText(Localization.instance.Get("questPrompt5"), true, true);
    }

    /// <summary>
    /// Hides the wisp that ApproachJunglePylon_Begin pointed at Neznarf, then plays
    /// EnterJungle_01_01. That cutscene's callback begins KILL_RANGED_ENEMY.
    /// </summary>
    public static void EnterJungleLvl01_01_End()
    {
        HideGuideWisp();
        CutSceneManager.GetInstance().PlayCutScene("EnterJungle_01_01", EnterJungleLvl01_01_OnCutSceneEnd);
    }

    public static void EnterJungleLvl01_01_OnCutSceneEnd()
    {
        BeginObjective(QuestObjective.KILL_RANGED_ENEMY);
    }

    /// <summary>
    /// Turns off XP and loot on the actor named Spearman, so killing it awards neither;
    /// KillRangedEnemy_SpawnItems drops the quest items instead. The cast to Enemy throws
    /// InvalidCastException if that actor is another BaseActor type. Loot pickup stays off until
    /// PickupItems_Begin turns it back on.
    /// </summary>
    public static void KillRangedEnemy_Begin(QuestObjective previousObjective = QuestObjective.NOTHING)
    {
        BaseActor actor = ActorManager.GetInstance().GetActorByName("Spearman");
        if (actor)
        {
            ((Enemy)actor).CanAwardXP = false;
            ((Enemy)actor).CanDropLoot = false;
        }

        // KillRangedEnemy_OnEnemyKilled removes this subscription only once the Spearman dies.
        // Every other kill leaves it attached.
        ActorManager.Player.onEnemyKilledEvent += KillRangedEnemy_OnEnemyKilled;
        SetCurrentQuestText(Localization.instance.Get("questPrompt6"), true, false);

        LootManager.canPickupLoot = false;
    }

    /// <summary>
    /// Plays KillRangedEnemyEnd. Its callback begins PICKUP_ITEMS.
    /// </summary>
    public static void KillRangedEnemy_End()
    {
        CutSceneManager.GetInstance().PlayCutScene("KillRangedEnemyEnd", KillRangedEnemy_OnCutSceneEnd);
    }

    public static void KillRangedEnemy_OnCutSceneEnd()
    {
        BeginObjective(QuestObjective.PICKUP_ITEMS);
    }

    /// <summary>
    /// Only a non-null enemy whose GameObject is named exactly Spearman counts. Items spawn at that
    /// enemy's characterCenter before the handler unsubscribes and completes the objective, so the
    /// loot exists when PICKUP_ITEMS begins through the cutscene.
    /// </summary>
    public static void KillRangedEnemy_OnEnemyKilled(Enemy enemy)
    {
        if (enemy != null && enemy.gameObject.name == "Spearman")
        {
            KillRangedEnemy_SpawnItems(enemy.characterCenter.position);
            ActorManager.Player.onEnemyKilledEvent -= KillRangedEnemy_OnEnemyKilled;
            CompleteMainObjective(QuestObjective.KILL_RANGED_ENEMY);
        }
    }

    /// <summary>
    /// Builds a two-slot array. Slot 0 gets a common level-1 gem only if storage holds no gem. Slot
    /// 1 gets a level-1 magic chest piece with the tier-one drop mesh only if ShouldSpawnChestPiece
    /// returns true. Unfilled slots stay null and go to SpawnLoot as they are. Example: a player
    /// with one gem and a non-starting chest equipped gets two nulls.
    /// </summary>
    private static void KillRangedEnemy_SpawnItems(Vector3 spawnPos)
    {
        InvBaseItem[] items = new InvBaseItem[2];

        if (ActorManager.Player.storage.GetGemCount() == 0)
        {
            items[0] = LootManager.RollNewGem(1, LootManager.ItemQuality.Common);
        }

        if (ShouldSpawnChestPiece() == true)
        {
            items[1] = LootManager.RollNewArmorItem(1, LootManager.ItemQuality.Magic, LootManager.ItemSlot.Chest);
            items[1].lootDropMeshRef = LootManager.t1GearRef.GetLootDropMeshRef(LootManager.ItemSlot.Chest);
        }

        LootManager.SpawnLoot(items, null, spawnPos);
    }

    /// <summary>
    /// Returns false when the chest slot holds non-starting gear. Otherwise it returns true unless
    /// storage already has a chest item. Example: a starting chest equipped and no chest in storage
    /// gives true; an empty chest slot with a chest in storage gives false.
    /// </summary>
    private static bool ShouldSpawnChestPiece()
    {
        // *if* the player has actually equipped an item before, check to see if it's a spawn in piece
        InvEquipmentItem playerEquipment = ActorManager.Player.equipment.GetItemFromSlot(LootManager.ItemSlot.Chest);
        if (playerEquipment != null && playerEquipment.isStartingGear == false)
        {
            return false;
        }

        // nope, make sure the player doesn't already have one in his inventory
        return !ActorManager.Player.storage.HasEquipmentItemInStorage(LootManager.ItemSlot.Chest);
    }

    /// <summary>
    /// Pickup is re-enabled and both handlers are subscribed before the check below, because the
    /// check may complete the objective at once, and PickupItems_End then removes them. If
    /// completion came first, the later subscriptions would stay attached. The joystick and ability
    /// icons stay disabled until PickupItems_End.
    /// </summary>
    public static void PickupItems_Begin(QuestObjective previousObjective = QuestObjective.NOTHING)
    {
        LootManager.canPickupLoot = true;

        // set up pickup checks
        ActorManager.Player.storage.onItemPickup += PickupItems_OnPlayerPickup;
        ActorManager.Player.lootCache.onItemAddedToCache += PickupItems_OnAddedToLootCache;

        // hide flag arrows
        InterfaceManager.GetInstance().HUD.DisableJoystick();
        InterfaceManager.GetInstance().HUD.DisableAbilityIcons();

        // if we're still missing an item, we don't need to wait for an objective
        if (ShouldSpawnChestPiece() == true ||
           ActorManager.Player.storage.GetGemCount() <= 0)
        {
            // Waiting case: questPrompt7 stays up until PickupItems_OnPlayerPickup finds both an
            // equipment item and a gem in storage.
            SetCurrentQuestText(Localization.instance.Get("questPrompt7"), true, true);
        }
        else
        {
            // Nothing is missing, so the objective completes inside its own begin handler.
            // PickupItems_End then begins OPEN_MAIN_MENU, nested inside this BeginObjective call.
            CompleteMainObjective(QuestObjective.PICKUP_ITEMS);
        }
    }

    /// <summary>
    /// Undoes PickupItems_Begin by removing both handlers and restoring the joystick and ability
    /// icons. It then begins OPEN_MAIN_MENU, so TALK_TO_NEZNARF_03 is not visited on this path.
    /// </summary>
    public static void PickupItems_End()
    {
        // remove events
        ActorManager.Player.storage.onItemPickup -= PickupItems_OnPlayerPickup;
        ActorManager.Player.lootCache.onItemAddedToCache -= PickupItems_OnAddedToLootCache;

        // show flag arrows
        InterfaceManager.GetInstance().HUD.EnableJoystick();
        InterfaceManager.GetInstance().HUD.EnableAbilityIcons();

        // begin next objective
        BeginObjective(QuestObjective.OPEN_MAIN_MENU);
    }

    /// <summary>
    /// Ignores which item arrived and checks the storage totals instead, so the first pickup after
    /// both counts are above zero completes the objective. The unsubscription happens in
    /// PickupItems_End, not here.
    /// </summary>
    private static void PickupItems_OnPlayerPickup(InvBaseItem item)
    {
        // check for equipment piece + gem piece
        if (ActorManager.Player.storage.GetEquipmentCount() > 0 &&
           ActorManager.Player.storage.GetGemCount() > 0)
        {
            CompleteMainObjective(QuestObjective.PICKUP_ITEMS);
        }
    }

    /// <summary>
    /// Calls ClaimAll on every addition to the loot cache, so during this step nothing waits in the
    /// cache for the player to claim it.
    /// </summary>
    private static void PickupItems_OnAddedToLootCache(InvBaseItem item)
    {
        ActorManager.Player.lootCache.ClaimAll();
    }

    /// <summary>
    /// Completes itself at once, and TalkToNeznarf_03_End begins OPEN_MAIN_MENU, all inside one
    /// BeginObjective call. Listeners see, in order, the begin event for OPEN_MAIN_MENU, the
    /// complete event for TALK_TO_NEZNARF_03, and then the outer begin event carrying whatever
    /// objective is current by then.
    /// </summary>
    public static void TalkToNeznarf_03_Begin(QuestObjective previousObjective = QuestObjective.NOTHING)
    {
        CompleteMainObjective(QuestObjective.TALK_TO_NEZNARF_03);
    }

    public static void TalkToNeznarf_03_End()
    {
        BeginObjective(QuestObjective.OPEN_MAIN_MENU);
    }

    /// <summary>
    /// Saves the checkpoint first. A player who already wears any non-starting gear skips the menu
    /// tutorials and goes straight to ENTER_JUNGLE_LVL_01_02. Otherwise the HUD is shown with
    /// joystick and abilities off and the character portrait highlighted, until the main menu
    /// opens.
    /// </summary>
    public static void OpenMainMenu_Begin(QuestObjective previousObjective = QuestObjective.NOTHING)
    {
        SaveQuestCheckpoint(QuestObjective.OPEN_MAIN_MENU);

        if (HasEquippedAnItemBefore() == true)
        {
            BeginObjective(QuestObjective.ENTER_JUNGLE_LVL_01_02);
        }
        else
        {
            SetCurrentQuestText(Localization.instance.Get("questPrompt9"), true, true);
            InterfaceManager.GetInstance().HUD.DisableJoystick();
            InterfaceManager.GetInstance().HUD.DisableAbilityIcons();
            InterfaceManager.GetInstance().HUD.Show(true);
            InterfaceManager.GetInstance().HUD.ShowHighlight(HeadsUpDisplay.HudPiece.CharacterPortrait, true);
            InterfaceManager.GetInstance().postMenuOpenedEvent += OpenMainMenu_OnMenuOpened;
        }
    }

    /// <summary>
    /// Shows the MainMenu overlay and waits for input. OpenMainMenu_OnInput then clears it and
    /// begins OPEN_EQUIPMENT_MENU.
    /// </summary>
    public static void OpenMainMenu_End()
    {
        InterfaceManager.GetInstance().cutSceneHUD.Show();
        InterfaceManager.GetInstance().cutSceneHUD.WaitForInput(OpenMainMenu_OnInput, 1.0f);
        InterfaceManager.GetInstance().DisplayOverlayScreen(InterfaceManager.TutorialOverlay.MainMenu);
    }

    /// <summary>
    /// Reacts only to the main menu. It unsubscribes first, and it disables the menu's close button
    /// after completing, so the player cannot close the menu during the equipment and gem steps.
    /// OpenGemMenu_OnMenuOpened re-enables the button.
    /// </summary>
    public static void OpenMainMenu_OnMenuOpened(InterfaceManager.MenuType menu)
    {
        if (menu == InterfaceManager.MenuType.MainMenu)
        {
            InterfaceManager.GetInstance().postMenuOpenedEvent -= OpenMainMenu_OnMenuOpened;
            InterfaceManager.GetInstance().HUD.HideHighlight();
            CompleteMainObjective(QuestObjective.OPEN_MAIN_MENU);
            InterfaceManager.GetInstance().mainMenu.DisableCloseButton();
        }
    }

    public static void OpenMainMenu_OnInput()
    {
        InterfaceManager.GetInstance().DisplayOverlayScreen(InterfaceManager.TutorialOverlay.None);
        InterfaceManager.GetInstance().cutSceneHUD.Hide();
        BeginObjective(QuestObjective.OPEN_EQUIPMENT_MENU);
    }

    /// <summary>
    /// Returns true when the main-hand slot is empty or holds non-starting gear, or when any of
    /// helm, chest, gloves, legs or boots holds non-starting gear. Empty armour slots count as
    /// nothing equipped. Example: a starting main hand, empty helm, starting chest and non-starting
    /// gloves return true at the gloves check. A starting main hand with every armour slot empty or
    /// starting returns false.
    /// </summary>
    private static bool HasEquippedAnItemBefore()
    {
        InvEquipmentItem mainHand = ActorManager.Player.equipment.GetItemFromSlot(LootManager.ItemSlot.MainHand);
        if (mainHand == null ||
           (mainHand != null && mainHand.isStartingGear == false))
        {
            return true;
        }

        InvEquipmentItem helm = ActorManager.Player.equipment.GetItemFromSlot(LootManager.ItemSlot.Helm);
        if (helm != null &&
           helm.isStartingGear == false)
        {
            return true;
        }

        InvEquipmentItem chest = ActorManager.Player.equipment.GetItemFromSlot(LootManager.ItemSlot.Chest);
        if (chest != null &&
           chest.isStartingGear == false)
        {
            return true;
        }

        InvEquipmentItem gloves = ActorManager.Player.equipment.GetItemFromSlot(LootManager.ItemSlot.Gloves);
        if (gloves != null &&
           gloves.isStartingGear == false)
        {
            return true;
        }

        InvEquipmentItem legs = ActorManager.Player.equipment.GetItemFromSlot(LootManager.ItemSlot.Legs);
        if (legs != null &&
           legs.isStartingGear == false)
        {
            return true;
        }

        InvEquipmentItem boots = ActorManager.Player.equipment.GetItemFromSlot(LootManager.ItemSlot.Boots);
        if (boots != null &&
           boots.isStartingGear == false)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Shows an alert with empty text, then highlights the equipment button in the main menu that
    /// OpenMainMenu_OnMenuOpened left open without a close button.
    /// </summary>
    public static void OpenEquipmentMenu_Begin(QuestObjective previousObjective = QuestObjective.NOTHING)
    {
        SetCurrentQuestText(string.Empty, true, false);
        InterfaceManager.GetInstance().mainMenu.HighlightButton(MainMenu.HighlightTarget.Equipment, true);
        InterfaceManager.GetInstance().postMenuOpenedEvent += OpenEquipmentMenu_OnMenuOpened;
    }

    /// <summary>
    /// Shows the EquipmentMenu overlay. OpenEquipmentMenu_OnInput then decides whether to wait for
    /// an equip.
    /// </summary>
    public static void OpenEquipmentMenu_End()
    {
        InterfaceManager.GetInstance().cutSceneHUD.Show();
        InterfaceManager.GetInstance().cutSceneHUD.WaitForInput(OpenEquipmentMenu_OnInput, 1.0f);
        InterfaceManager.GetInstance().DisplayOverlayScreen(InterfaceManager.TutorialOverlay.EquipmentMenu);
    }

    /// <summary>
    /// When the equipment menu opens, it locks that menu's close button with the preventClose0
    /// reason, shows the chest slot, completes, and then unsubscribes. Going back to the main menu
    /// re-highlights the equipment button. Any other menu only hides the arrow and leaves the
    /// handler attached.
    /// </summary>
    public static void OpenEquipmentMenu_OnMenuOpened(InterfaceManager.MenuType menu)
    {
        if (menu == InterfaceManager.MenuType.Equipment)
        {
            InterfaceManager.GetInstance().equipmentMenu.DisableCloseButton(Localization.instance.Get("preventClose0"));
            InterfaceManager.GetInstance().equipmentMenu.RefreshMenu(LootManager.ItemSlot.Chest);
            InterfaceManager.GetInstance().HideHighlightArrow();
            CompleteMainObjective(QuestObjective.OPEN_EQUIPMENT_MENU);
            InterfaceManager.GetInstance().postMenuOpenedEvent -= OpenEquipmentMenu_OnMenuOpened;
        }
        else if (menu == InterfaceManager.MenuType.MainMenu)
        {
            InterfaceManager.GetInstance().mainMenu.HighlightButton(MainMenu.HighlightTarget.Equipment, true);
        }
        else
        {
            InterfaceManager.GetInstance().HideHighlightArrow();
        }
    }

    /// <summary>
    /// Continues at once when the chest slot holds an item whose name does not contain the
    /// case-sensitive text Jane. Otherwise it waits for the next equip event. Both paths re-enable
    /// the equipment menu's close button before beginning OPEN_GEM_MENU.
    /// </summary>
    public static void OpenEquipmentMenu_OnInput()
    {
        InterfaceManager.GetInstance().DisplayOverlayScreen(InterfaceManager.TutorialOverlay.None);
        InterfaceManager.GetInstance().cutSceneHUD.Hide();

        // continue after the player equips a new item 
        InvEquipmentItem item = ActorManager.Player.equipment.GetItemFromSlot(LootManager.ItemSlot.Chest);
        if (item != null && item.name.Contains("Jane") == false)
        {
            InterfaceManager.GetInstance().equipmentMenu.EnableCloseButton();
            BeginObjective(QuestObjective.OPEN_GEM_MENU);
        }
        else
        {
            ActorManager.Player.onEquipItemEvent += OpenEquipmentMenu_OnItemEquipped;
        }
    }

    /// <summary>
    /// Accepts any non-null equipped item, not only a chest piece. A null item leaves the handler
    /// attached.
    /// </summary>
    public static void OpenEquipmentMenu_OnItemEquipped(InvBaseItem item)
    {
        if (item != null)
        {
            ActorManager.Player.onEquipItemEvent -= OpenEquipmentMenu_OnItemEquipped;
            InterfaceManager.GetInstance().equipmentMenu.EnableCloseButton();
            BeginObjective(QuestObjective.OPEN_GEM_MENU);
        }
    }

    /// <summary>
    /// Adds two listeners. One prompts when the equipment menu closes; the other completes the step
    /// when the gem menu opens.
    /// </summary>
    public static void OpenGemMenu_Begin(QuestObjective previousObjective = QuestObjective.NOTHING)
    {
        InterfaceManager.GetInstance().postMenuOpenedEvent += OpenGemMenu_OnMenuOpened;
        InterfaceManager.GetInstance().postMenuClosedEvent += OpenGemMenu_OnMenuClosed1;
    }

    public static void OpenGemMenu_End()
    {
        InterfaceManager.GetInstance().cutSceneHUD.Show();
        InterfaceManager.GetInstance().cutSceneHUD.WaitForInput(OpenGemMenu_OnInput, 1.0f);
        InterfaceManager.GetInstance().DisplayOverlayScreen(InterfaceManager.TutorialOverlay.GemMenu);
    }

    /// <summary>
    /// The prompt is set only after the equipment menu closes, and the handler then removes itself,
    /// so it fires once.
    /// </summary>
    public static void OpenGemMenu_OnMenuClosed1(InterfaceManager.MenuType menu)
    {
        if (menu == InterfaceManager.MenuType.Equipment)
        {
            SetCurrentQuestText(Localization.instance.Get("questPrompt11"), true, true);
            InterfaceManager.GetInstance().postMenuClosedEvent -= OpenGemMenu_OnMenuClosed1;
        }
    }

    /// <summary>
    /// Completing here also re-enables the main menu's close button that OpenMainMenu_OnMenuOpened
    /// disabled. Opening the main menu again re-highlights the gems button, and other menus hide
    /// the arrow.
    /// </summary>
    public static void OpenGemMenu_OnMenuOpened(InterfaceManager.MenuType menu)
    {
        if (menu == InterfaceManager.MenuType.Gems)
        {
            InterfaceManager.GetInstance().HideHighlightArrow();
            CompleteMainObjective(QuestObjective.OPEN_GEM_MENU);
            InterfaceManager.GetInstance().postMenuOpenedEvent -= OpenGemMenu_OnMenuOpened;
            InterfaceManager.GetInstance().mainMenu.EnableCloseButton();
        }
        else if (menu == InterfaceManager.MenuType.MainMenu)
        {
            InterfaceManager.GetInstance().mainMenu.HighlightButton(MainMenu.HighlightTarget.Gems, true);
        }
        else
        {
            InterfaceManager.GetInstance().HideHighlightArrow();
        }
    }

    /// <summary>
    /// After the overlay input, the next objective waits for the main menu to close, handled by
    /// OpenGemMenu_OnMenuClosed2.
    /// </summary>
    public static void OpenGemMenu_OnInput()
    {
        InterfaceManager.GetInstance().DisplayOverlayScreen(InterfaceManager.TutorialOverlay.None);
        InterfaceManager.GetInstance().cutSceneHUD.Hide();

        InterfaceManager.GetInstance().postMenuClosedEvent += OpenGemMenu_OnMenuClosed2;
    }

    /// <summary>
    /// Acts only when the main menu closes with no menu pending, so closing it to switch to another
    /// menu does not count. It then removes itself and starts the delayed begin.
    /// </summary>
    public static void OpenGemMenu_OnMenuClosed2(InterfaceManager.MenuType menu)
    {
        if (menu == InterfaceManager.MenuType.MainMenu)
        {
            if (InterfaceManager.GetInstance().pendingMenuType == InterfaceManager.MenuType.None)
            {
                InterfaceManager.GetInstance().postMenuClosedEvent -= OpenGemMenu_OnMenuClosed2;

                // start the next quest (i have to add the delay so the google analytics beging objective, doesn't happen on the same frame)
                ManagedCoroutine.Create(OpenGemMenu_BeginQuestDelay());
            }
        }
    }

    /// <summary>
    /// Waits 0.1 seconds of scaled game time, then begins ENTER_JUNGLE_LVL_01_02 with OPEN_GEM_MENU
    /// as the previous objective.
    /// </summary>
    private static IEnumerator OpenGemMenu_BeginQuestDelay()
    {
        yield return new WaitForSeconds(.1f);
        BeginObjective(QuestObjective.ENTER_JUNGLE_LVL_01_02);
    }

    /// <summary>
    /// Same immediate pass-through as TalkToNeznarf_03_Begin. OpenAbilityMenu_01_End forwards to
    /// ENTER_JUNGLE_LVL_01_02.
    /// </summary>
    public static void OpenAbilityMenu_01_Begin(QuestObjective previousObjective = QuestObjective.NOTHING)
    {
        CompleteMainObjective(QuestObjective.OPEN_ABILITY_MENU_01);
    }

    public static void OpenAbilityMenu_01_End()
    {
        BeginObjective(QuestObjective.ENTER_JUNGLE_LVL_01_02);
    }

    /// <summary>
    /// Pass-through: completes at once, and TalkToNeznarf_04_End forwards to
    /// ENTER_JUNGLE_LVL_01_02.
    /// </summary>
    public static void TalkToNeznarf_04_Begin(QuestObjective previousObjective = QuestObjective.NOTHING)
    {
        CompleteMainObjective(QuestObjective.TALK_TO_NEZNARF_04);
    }

    public static void TalkToNeznarf_04_End()
    { 
        BeginObjective(QuestObjective.ENTER_JUNGLE_LVL_01_02);
    }

    /// <summary>
    /// Same pass-through. ENTER_JUNGLE_LVL_01_02 receives RETURN_TO_TOWN_01 as its previous
    /// objective rather than NOTHING, so even when the story starts here, that handler takes its
    /// continuation branch.
    /// </summary>
    public static void ReturnToTown_01_Begin(QuestObjective previousObjective = QuestObjective.NOTHING)
    {
        CompleteMainObjective(QuestObjective.RETURN_TO_TOWN_01);
    }

    public static void ReturnToTown_01_End()
    {
        BeginObjective(QuestObjective.ENTER_JUNGLE_LVL_01_02);
    }

    /// <summary>
    /// Pass-through to ENTER_JUNGLE_LVL_01_02 through ApproachPicadorsParish_End.
    /// </summary>
    public static void ApproachPicadorsParish_Begin(QuestObjective previousObjective = QuestObjective.NOTHING)
    {
        CompleteMainObjective(QuestObjective.APPROACH_PICADORS_PARISH);
    }

    public static void ApproachPicadorsParish_End()
    {
        BeginObjective(QuestObjective.ENTER_JUNGLE_LVL_01_02);
    }

    /// <summary>
    /// Pass-through to ENTER_JUNGLE_LVL_01_02 through TalkToNeznarf_05_End.
    /// </summary>
    public static void TalkToNeznarf_05_Begin(QuestObjective previousObjective = QuestObjective.NOTHING)
    {
        CompleteMainObjective(QuestObjective.TALK_TO_NEZNARF_05);
    }

    public static void TalkToNeznarf_05_End()
    {
        BeginObjective(QuestObjective.ENTER_JUNGLE_LVL_01_02);
    }

    /// <summary>
    /// Pass-through to ENTER_JUNGLE_LVL_01_02 through TalkToGypsy_01_End.
    /// </summary>
    public static void TalkToGypsy_01_Begin(QuestObjective previousObjective = QuestObjective.NOTHING)
    {
        CompleteMainObjective(QuestObjective.TALK_TO_GYPSY_01);
    }

    public static void TalkToGypsy_01_End()
    {
        BeginObjective(QuestObjective.ENTER_JUNGLE_LVL_01_02);
    }

    /// <summary>
    /// Pass-through to ENTER_JUNGLE_LVL_01_02 through UsePotion_End.
    /// </summary>
    public static void UsePotion_Begin(QuestObjective previousObjective = QuestObjective.NOTHING)
    {
        CompleteMainObjective(QuestObjective.USE_POTION);
    }

    public static void UsePotion_End()
    {
        BeginObjective(QuestObjective.ENTER_JUNGLE_LVL_01_02);
    }

    /// <summary>
    /// Pass-through to ENTER_JUNGLE_LVL_01_02 through TalkToMerchant_End.
    /// </summary>
    public static void TalkToMerchant_Begin(QuestObjective previousObjective = QuestObjective.NOTHING)
    {
        CompleteMainObjective(QuestObjective.TALK_TO_MERCHANT);
    }

    public static void TalkToMerchant_End()
    {
        BeginObjective(QuestObjective.ENTER_JUNGLE_LVL_01_02);
    }

    /// <summary>
    /// Pass-through to ENTER_JUNGLE_LVL_01_02 through TalkToNeznarf_06_End.
    /// </summary>
    public static void TalkToNeznarf_06_Begin(QuestObjective previousObjective = QuestObjective.NOTHING)
    {
        CompleteMainObjective(QuestObjective.TALK_TO_NEZNARF_06);
    }

    public static void TalkToNeznarf_06_End()
    {
        BeginObjective(QuestObjective.ENTER_JUNGLE_LVL_01_02);
    }

    /// <summary>
    /// Saves the checkpoint. A continuation restores the joystick, ability icons and HUD that the
    /// menu tutorials turned off. In the town scene, a fresh start plays TalkToNeznarf_03_Setup and
    /// completes from its callback, while a continuation completes at once. In any other scene the
    /// prompt shows and completion waits for the town to load.
    /// </summary>
    public static void EnterJungleLvl01_02_Begin(QuestObjective previousObjective = QuestObjective.NOTHING)
    {
        SaveQuestCheckpoint(QuestObjective.ENTER_JUNGLE_LVL_01_02);

        if (previousObjective != QuestObjective.NOTHING)
        {
            InterfaceManager.GetInstance().HUD.EnableJoystick();
            InterfaceManager.GetInstance().HUD.EnableAbilityIcons();
            InterfaceManager.GetInstance().HUD.Show(true);
        }

        // if you are already in the town level, cutscene them, otherwise load and cutscene
        if (Application.loadedLevel == Constants.TOWN_SCENE)
        {
            if (previousObjective == QuestObjective.NOTHING)
            {
                CutSceneManager.GetInstance().PlayCutScene("TalkToNeznarf_03_Setup", EnterJungleLvl01_02_OnCutSceneEnd_2);
            }
            else
            {
                CompleteMainObjective(QuestObjective.ENTER_JUNGLE_LVL_01_02);
            }
        }
        else
        {
            SetCurrentQuestText(Localization.instance.Get("questPrompt19"), true, true);
            // Stays subscribed through loads of other scenes. EnterJungleLvl01_02_OnLevelLoaded
            // removes it only when the town scene loads.
            GameManager.postLevelLoaded += EnterJungleLvl01_02_OnLevelLoaded;
        }
            
    }

    /// <summary>
    /// Plays EnterJungle_01_02. Its callback begins FIND_PLANT.
    /// </summary>
    public static void EnterJungleLvl01_02_End()
    {
        CutSceneManager.GetInstance().PlayCutScene("EnterJungle_01_02", EnterJungleLvl01_02_OnCutSceneEnd);
    }

    private static void EnterJungleLvl01_02_OnCutSceneEnd()
    {
        BeginObjective(QuestObjective.FIND_PLANT);
    }

    /// <summary>
    /// Runs on every level load while subscribed and ignores scenes other than the town. In the
    /// town it plays the same setup cutscene the fresh-start branch uses, and that cutscene's
    /// callback completes the objective.
    /// </summary>
    private static void EnterJungleLvl01_02_OnLevelLoaded()
    {
        if (Application.loadedLevel == Constants.TOWN_SCENE)
        {
            GameManager.postLevelLoaded -= EnterJungleLvl01_02_OnLevelLoaded;
            CutSceneManager.GetInstance().PlayCutScene("TalkToNeznarf_03_Setup", EnterJungleLvl01_02_OnCutSceneEnd_2);
        }
    }

    private static void EnterJungleLvl01_02_OnCutSceneEnd_2()
    {
        CompleteMainObjective(QuestObjective.ENTER_JUNGLE_LVL_01_02);
    }

    /// <summary>
    /// Forwards to FIND_PLANT without completing, so no complete event is ever raised for
    /// OPEN_MINIMAP_MENU on this path.
    /// </summary>
    public static void OpenMiniMap_Begin(QuestObjective previousObjective = QuestObjective.NOTHING)
    {
        BeginObjective(QuestObjective.FIND_PLANT);
    }

    public static void OpenMiniMap_End()
    {
    }

    /// <summary>
    /// Completes itself, and LevelUp_End forwards to FIND_PLANT, so unlike OPEN_MINIMAP_MENU a
    /// complete event is raised.
    /// </summary>
    public static void LevelUp_Begin(QuestObjective previousObjective = QuestObjective.NOTHING)
    {
        CompleteMainObjective(QuestObjective.LEVEL_UP);
    }

    public static void LevelUp_End()
    {
        BeginObjective(QuestObjective.FIND_PLANT);
    }

    /// <summary>
    /// Pass-through to FIND_PLANT through OpenAbilityMenu_02_End.
    /// </summary>
    public static void OpenAbilityMenu_02_Begin(QuestObjective previousObjective = QuestObjective.NOTHING)
    {
        CompleteMainObjective(QuestObjective.OPEN_ABILITY_MENU_02);
    }

    public static void OpenAbilityMenu_02_End()
    {
        BeginObjective(QuestObjective.FIND_PLANT);
    }

    /// <summary>
    /// Pass-through to FIND_PLANT through EquipActiveAbility_End.
    /// </summary>
    public static void EquipActiveAbility_Begin(QuestObjective previousObjective = QuestObjective.NOTHING)
    {
        CompleteMainObjective(QuestObjective.EQUIP_ACTIVE_ABILITY);
    }

    public static void EquipActiveAbility_End()
    {
        BeginObjective(QuestObjective.FIND_PLANT);
    }

    /// <summary>
    /// Saves the checkpoint and prompt. The settings tip appears only on a continuation, while the
    /// joystick and ability icons are re-enabled in every case. Completion comes from elsewhere;
    /// FindPlant_End then plays FindPlant, whose callback begins USE_TOWN_PORTAL.
    /// </summary>
    public static void FindPlant_Begin(QuestObjective previousObjective = QuestObjective.NOTHING)
    {
        SaveQuestCheckpoint(QuestObjective.FIND_PLANT);
        SetCurrentQuestText(Localization.instance.Get("questPrompt21"), true, true);

        if (previousObjective != QuestObjective.NOTHING)
        {
            InterfaceManager.GetInstance().ShowInformativeMenu("Did you know:\n\nYou can change a number of game settings in the options menu, such as whether or not the virtual joystick is locked to the lower left of the screen.", null, string.Empty, 1f);
        }

        InterfaceManager.GetInstance().HUD.EnableJoystick();
        InterfaceManager.GetInstance().HUD.EnableAbilityIcons();
    }

    public static void FindPlant_End()
    {
        CutSceneManager.GetInstance().PlayCutScene("FindPlant", FindPlant_OnCutSceneEnd);
    }

    public static void FindPlant_OnCutSceneEnd()
    {
        BeginObjective(QuestObjective.USE_TOWN_PORTAL);
    }

    /// <summary>
    /// Only a continuation sets anything up. If items wait in the loot cache, it pushes the
    /// ClaimLootCache menu and continues in UseTownPortal_OnMenuClosed once that menu closes; with
    /// an empty cache it calls that method directly. A start with NOTHING runs neither branch.
    /// </summary>
    public static void UseTownPortal_Begin(QuestObjective previousObjective = QuestObjective.NOTHING)
    {
        if (previousObjective != QuestObjective.NOTHING)
        {
            if (ActorManager.Player.lootCache.numItemsInCache > 0)
            {
                InterfaceManager.GetInstance().PushMenu(InterfaceManager.MenuType.ClaimLootCache, null, UseTownPortal_OnMenuClosed);
            }
            else
            {
                UseTownPortal_OnMenuClosed();
            }
        }
    }

    /// <summary>
    /// Undoes UseTownPortal_OnMenuClosed: map and main menu input are allowed again, the highlight
    /// is hidden, and the joystick and ability icons come back. It then begins TALK_TO_GYPSY_02.
    /// </summary>
    public static void UseTownPortal_End()
    {
        InputManager.disableMapMenu = false;
        InputManager.disableMainMenu = false;
        InterfaceManager.GetInstance().HUD.HideHighlight();
        InterfaceManager.GetInstance().HUD.EnableJoystick();
        InterfaceManager.GetInstance().HUD.EnableAbilityIcons();
        BeginObjective(QuestObjective.TALK_TO_GYPSY_02);
    }

    /// <summary>
    /// Blocks map and main menu input and the joystick until UseTownPortal_End, sets the prompt,
    /// then pauses behind the TownPortal overlay until input.
    /// </summary>
    private static void UseTownPortal_OnMenuClosed()
    {
        InputManager.disableMapMenu = true;
        InputManager.disableMainMenu = true;
        InterfaceManager.GetInstance().HUD.Show(true);
        InterfaceManager.GetInstance().HUD.DisableJoystick();
        SetCurrentQuestText(Localization.instance.Get("questPrompt24"), true, true);
        GameManager.PauseGame();
        InterfaceManager.GetInstance().cutSceneHUD.Show();
        InterfaceManager.GetInstance().cutSceneHUD.WaitForInput(UseTownPortal_OnInput, 1.0f);
        InterfaceManager.GetInstance().DisplayOverlayScreen(InterfaceManager.TutorialOverlay.TownPortal);
    }

    /// <summary>
    /// Resumes, clears the overlay, highlights the HUD's town-portal piece and calls
    /// MangoHelper.ShowRateGame. The objective completes elsewhere.
    /// </summary>
    private static void UseTownPortal_OnInput()
    {
        GameManager.ResumeGame();
        InterfaceManager.GetInstance().cutSceneHUD.Hide();
        InterfaceManager.GetInstance().DisplayOverlayScreen(InterfaceManager.TutorialOverlay.None);
        InterfaceManager.GetInstance().HUD.ShowHighlight(HeadsUpDisplay.HudPiece.TownPortal, true);
        MangoHelper.ShowRateGame();
    }

    /// <summary>
    /// Subscribes the level-load handler before looking up the actor, so a scene change during this
    /// objective places the icon and wisp again. TalkToGypsy_02_End removes it. The cast requires
    /// the actor named Gypsy to be an InteractableActor.
    /// </summary>
    public static void TalkToGypsy_02_Begin(QuestObjective previousObjective = QuestObjective.NOTHING)
    {
        SaveQuestCheckpoint(QuestObjective.TALK_TO_GYPSY_02);

        GameManager.postLevelLoaded += TalkToGypsy_02_OnLevelLoaded;

        BaseActor gypsy = ActorManager.GetInstance().GetActorByName("Gypsy");
        if (gypsy)
        {
            ((InteractableActor)gypsy).SpawnQuestIcon();
            ShowGuideWisp(gypsy.transform);
        }

        SetCurrentQuestText(Localization.instance.Get("questPrompt25a"), true, true);
    }

    /// <summary>
    /// Removes the level-load handler and the wisp, then plays TalkToGypsy2. The rest of the step
    /// runs through a chain of cutscene, input and menu callbacks that ends by beginning
    /// TALK_TO_TOWNSFOLK.
    /// </summary>
    public static void TalkToGypsy_02_End()
    {
        GameManager.postLevelLoaded -= TalkToGypsy_02_OnLevelLoaded;

        HideGuideWisp();
        CutSceneManager.GetInstance().PlayCutScene("TalkToGypsy2", TalkToGypsy_02_OnCutSceneEnd);
    }

    /// <summary>
    /// Puts the Gypsy actor into its Interact state, then waits for input behind the
    /// Alchemist_PotionBuffs overlay.
    /// </summary>
    public static void TalkToGypsy_02_OnCutSceneEnd()
    {
        BaseActor gypsy = ActorManager.GetInstance().GetActorByName("Gypsy");
        if (gypsy)
        {
            ((InteractableActor)gypsy).GoToState("Interact");
        }

        InterfaceManager.GetInstance().cutSceneHUD.Show();
        InterfaceManager.GetInstance().cutSceneHUD.WaitForInput(TalkToGypsy_02_OnInput, 1.0f);
        InterfaceManager.GetInstance().DisplayOverlayScreen(InterfaceManager.TutorialOverlay.Alchemist_PotionBuffs);
    }

    /// <summary>
    /// Runs on every level load while subscribed. It sets the prompt again; in JUNGLE_01 it gives
    /// the actor found there its icon and the wisp, and in the town it plays BackToTown.
    /// </summary>
    public static void TalkToGypsy_02_OnLevelLoaded()
    {
        SetCurrentQuestText(Localization.instance.Get("questPrompt25a"), true, true);

        if (Application.loadedLevel == Constants.JUNGLE_01)
        {
            BaseActor gypsy = ActorManager.GetInstance().GetActorByName("Gypsy");
            if (gypsy)
            {
                ((InteractableActor)gypsy).SpawnQuestIcon();
                ShowGuideWisp(gypsy.transform);
            }
        }
        else if (Application.loadedLevel == Constants.TOWN_SCENE)
        {
            CutSceneManager.GetInstance().PlayCutScene("BackToTown");
        }
    }

    /// <summary>
    /// Subscribes to menu closing before hiding the overlay. TalkToGypsy_02_OnMenuClosed ignores
    /// every menu except Vendor_Gypsy.
    /// </summary>
    public static void TalkToGypsy_02_OnInput()
    {
        InterfaceManager.GetInstance().postMenuClosedEvent += TalkToGypsy_02_OnMenuClosed;
        InterfaceManager.GetInstance().cutSceneHUD.Hide();
        InterfaceManager.GetInstance().DisplayOverlayScreen(InterfaceManager.TutorialOverlay.None);
    }

    /// <summary>
    /// Only the Vendor_Gypsy menu counts. The handler removes itself, then starts the
    /// one-frame-delayed potion tutorial.
    /// </summary>
    public static void TalkToGypsy_02_OnMenuClosed(InterfaceManager.MenuType menu)
    {
        if (menu == InterfaceManager.MenuType.Vendor_Gypsy)
        {
            InterfaceManager.GetInstance().postMenuClosedEvent -= TalkToGypsy_02_OnMenuClosed;
            ManagedCoroutine.Create(TalkToGypsy_02_ShowPotion());
        }
    }

    private static IEnumerator TalkToGypsy_02_ShowPotion()
    {
        // wait a frame to make sure everything loads up properly
        yield return null;

        // Pauses behind the Potion overlay, makes the potion HUD visible and fills the player's
        // potion charge. TalkToGypsy_02_OnInput2 resumes the game.
        GameManager.PauseGame();
        InterfaceManager.GetInstance().cutSceneHUD.Show();
        InterfaceManager.GetInstance().cutSceneHUD.WaitForInput(TalkToGypsy_02_OnInput2, 1.0f);
        InterfaceManager.GetInstance().DisplayOverlayScreen(InterfaceManager.TutorialOverlay.Potion);
        InterfaceManager.GetInstance().HUD.potionParent.SetActive(true);
        ActorManager.Player.ChargePotionToFull();
    }

    /// <summary>
    /// Resumes, re-enables the Gypsy's icon if the actor exists, and begins TALK_TO_TOWNSFOLK
    /// directly.
    /// </summary>
    public static void TalkToGypsy_02_OnInput2()
    {
        GameManager.ResumeGame();
        InterfaceManager.GetInstance().cutSceneHUD.Hide();
        InterfaceManager.GetInstance().DisplayOverlayScreen(InterfaceManager.TutorialOverlay.None);

        BaseActor gypsy = ActorManager.GetInstance().GetActorByName("Gypsy");
        if (gypsy)
        {
            ((InteractableActor)gypsy).EnableIcon();
        }

        BeginObjective(QuestObjective.TALK_TO_TOWNSFOLK);
    }

    /// <summary>
    /// Same pattern as TalkToGypsy_02_Begin, for the actor named Gretchen, and it also shows the
    /// HUD on a continuation.
    /// </summary>
    public static void TalkToTownsfolk_Begin(QuestObjective previousObjective = QuestObjective.NOTHING)
    {
        SaveQuestCheckpoint(QuestObjective.TALK_TO_TOWNSFOLK);

        if (previousObjective != QuestObjective.NOTHING)
        {
            InterfaceManager.GetInstance().HUD.Show(true);
        }

        GameManager.postLevelLoaded += TalkToTownsfolk_OnLevelLoaded;

        BaseActor gretchen = ActorManager.GetInstance().GetActorByName("Gretchen");
        if (gretchen)
        {
            ((InteractableActor)gretchen).SpawnQuestIcon();
            ShowGuideWisp(gretchen.transform);
        }

        SetCurrentQuestText(Localization.instance.Get("questPrompt26a"), true, true);
    }

    /// <summary>
    /// Removes the level-load handler and the wisp before the TalkToTownsfolk cutscene. That
    /// cutscene's callback begins OPEN_MINIQUEST_MENU.
    /// </summary>
    public static void TalkToTownsfolk_End()
    {
        GameManager.postLevelLoaded -= TalkToTownsfolk_OnLevelLoaded;

        HideGuideWisp();
        CutSceneManager.GetInstance().PlayCutScene("TalkToTownsfolk", TalkToTownsfolk_OnCutSceneEnd);
    }

    public static void TalkToTownsfolk_OnCutSceneEnd()
    {
        BeginObjective(QuestObjective.OPEN_MINIQUEST_MENU);
    }

    /// <summary>
    /// After a load it uses questPrompt26b, unlike the questPrompt26a that the begin handler sets.
    /// In JUNGLE_01 it marks Gretchen again, and in the town it plays BackToTown.
    /// </summary>
    public static void TalkToTownsfolk_OnLevelLoaded()
    {
        SetCurrentQuestText(Localization.instance.Get("questPrompt26b"), true, true);

        if (Application.loadedLevel == Constants.JUNGLE_01)
        {
            BaseActor gretchen = ActorManager.GetInstance().GetActorByName("Gretchen");
            if (gretchen)
            {
                ((InteractableActor)gretchen).SpawnQuestIcon();
                ShowGuideWisp(gretchen.transform);
            }
        }
        if (Application.loadedLevel == Constants.TOWN_SCENE)
        {
            CutSceneManager.GetInstance().PlayCutScene("BackToTown");
        }
    }

    /// <summary>
    /// Sets the prompt, shows the HUD with joystick and abilities off, highlights the task button,
    /// and waits for the MiniQuest menu to open.
    /// </summary>
    public static void OpenMiniQuestMenu_Begin(QuestObjective previousObjective = QuestObjective.NOTHING)
    {
        SetCurrentQuestText(Localization.instance.Get("questPrompt27"), true, true);

        InterfaceManager.GetInstance().HUD.Show(true);
        InterfaceManager.GetInstance().HUD.DisableJoystick();
        InterfaceManager.GetInstance().HUD.DisableAbilityIcons();
        InterfaceManager.GetInstance().HUD.ShowHighlight(HeadsUpDisplay.HudPiece.TaskButton, true);
        InterfaceManager.GetInstance().postMenuOpenedEvent += OpenMiniQuestMenu_OnMenuOpened;
    }

    public static void OpenMiniQuestMenu_End()
    {
        InterfaceManager.GetInstance().cutSceneHUD.Show();
        InterfaceManager.GetInstance().cutSceneHUD.WaitForInput(OpenMiniQuestMenu_OnInput, 1.0f);
        InterfaceManager.GetInstance().DisplayOverlayScreen(InterfaceManager.TutorialOverlay.Tasks);
    }

    /// <summary>
    /// Only the MiniQuest menu counts. It restores the controls and the highlight and unsubscribes
    /// before completing, and OpenMiniQuestMenu_End then shows the Tasks overlay.
    /// </summary>
    public static void OpenMiniQuestMenu_OnMenuOpened(InterfaceManager.MenuType menu)
    {
        if (menu == InterfaceManager.MenuType.MiniQuest)
        {
            InterfaceManager.GetInstance().HUD.EnableJoystick();
            InterfaceManager.GetInstance().HUD.EnableAbilityIcons();
            InterfaceManager.GetInstance().HUD.HideHighlight();
            InterfaceManager.GetInstance().postMenuOpenedEvent -= OpenMiniQuestMenu_OnMenuOpened;

            CompleteMainObjective(QuestObjective.OPEN_MINIQUEST_MENU);
        }
    }

    /// <summary>
    /// After the overlay input, the next objective waits for the MiniQuest menu to close.
    /// </summary>
    public static void OpenMiniQuestMenu_OnInput()
    {
        InterfaceManager.GetInstance().postMenuClosedEvent += OpenMiniQuestMenu_OnMenuClosed;
        InterfaceManager.GetInstance().DisplayOverlayScreen(InterfaceManager.TutorialOverlay.None);
        InterfaceManager.GetInstance().cutSceneHUD.Hide();
    }

    /// <summary>
    /// When the MiniQuest menu closes, it removes itself and begins TALK_TO_NEZNARF_07. Other menus
    /// are ignored.
    /// </summary>
    public static void OpenMiniQuestMenu_OnMenuClosed(InterfaceManager.MenuType menu)
    {
        if (menu == InterfaceManager.MenuType.MiniQuest)
        {
            InterfaceManager.GetInstance().postMenuClosedEvent -= OpenMiniQuestMenu_OnMenuClosed;
            BeginObjective(QuestObjective.TALK_TO_NEZNARF_07);
        }        
    }

    /// <summary>
    /// Same subscribe-then-mark pattern as TalkToGypsy_02_Begin, for the actor named Neznarf with
    /// questPrompt28.
    /// </summary>
    public static void TalkToNeznarf_07_Begin(QuestObjective previousObjective = QuestObjective.NOTHING)
    {
        SaveQuestCheckpoint(QuestObjective.TALK_TO_NEZNARF_07);

        GameManager.postLevelLoaded += TalkToNeznarf_07_OnLevelLoaded;

        BaseActor neznarf = ActorManager.GetInstance().GetActorByName("Neznarf");
        if(neznarf)
        {
            ((InteractableActor)neznarf).SpawnQuestIcon();
            ShowGuideWisp(neznarf.transform);
        }

        SetCurrentQuestText(Localization.instance.Get("questPrompt28"), true, true);
    }

    public static void TalkToNeznarf_07_End()
    {
        GameManager.postLevelLoaded -= TalkToNeznarf_07_OnLevelLoaded;

        HideGuideWisp();
        CutSceneManager.GetInstance().PlayCutScene("TalkToNeznarf_07", TalkToNeznarf_07_OnCutSceneEnd);
    }

    /// <summary>
    /// Grants 1000 gold and plays the gold sound at the player before beginning
    /// ENTER_JUNGLE_LVL_01_03. Later Neznarf rewards have the same form with 3000, 5000 and 10000.
    /// </summary>
    private static void TalkToNeznarf_07_OnCutSceneEnd()
    {
        ActorManager.Player.AddGold(1000);
        AudioManager.GetInstance().PlaySound(ActorManager.Player.transform, (AudioClip) ResourceManager.GetResource("Sounds/Global/all_action_sfx_gold_01"), .5f, 1.0f, 0.0f);
        BeginObjective(QuestObjective.ENTER_JUNGLE_LVL_01_03);
    }

    private static void TalkToNeznarf_07_OnLevelLoaded()
    {
        SetCurrentQuestText(Localization.instance.Get("questPrompt28"), true, true);

        if (Application.loadedLevel == Constants.JUNGLE_01)
        {
            BaseActor neznarf = ActorManager.GetInstance().GetActorByName("Neznarf");
            if (neznarf)
            {
                ((InteractableActor)neznarf).SpawnQuestIcon();
                ShowGuideWisp(neznarf.transform);
            }
        }
        else if (Application.loadedLevel == Constants.TOWN_SCENE)
        {
            CutSceneManager.GetInstance().PlayCutScene("BackToTown");
        }
    }

    /// <summary>
    /// The waypoint tutorial is armed only on a continuation. A fresh start sets just the
    /// checkpoint and the prompt.
    /// </summary>
    public static void EnterJungleLvl01_03_Begin(QuestObjective previousObjective = QuestObjective.NOTHING)
    {
        SaveQuestCheckpoint(QuestObjective.ENTER_JUNGLE_LVL_01_03);
        SetCurrentQuestText(Localization.instance.Get("questPrompt29"), true, true);

        if (previousObjective != QuestObjective.NOTHING)
        {
            InterfaceManager.GetInstance().postMenuOpenedEvent += EnterJungleLvl01_03_OnMenuOpened;
        }
    }

    public static void EnterJungleLvl01_03_End()
    {
        // we just need to wait for the world map to be opened 
        BeginObjective(QuestObjective.ENTER_JUNGLE_LVL_02);
    }

    /// <summary>
    /// On the first opening of the Waypoint menu, it removes itself, then pauses behind the
    /// WaypointMenu overlay until input.
    /// </summary>
    public static void EnterJungleLvl01_03_OnMenuOpened(InterfaceManager.MenuType menu)
    {
        if (menu == InterfaceManager.MenuType.Waypoint)
        {
            InterfaceManager.GetInstance().postMenuOpenedEvent -= EnterJungleLvl01_03_OnMenuOpened;
            InterfaceManager.GetInstance().cutSceneHUD.Show();
            InterfaceManager.GetInstance().cutSceneHUD.WaitForInput(EnterJungleLvl01_03_OnInput, 1.0f);
            InterfaceManager.GetInstance().DisplayOverlayScreen(InterfaceManager.TutorialOverlay.WaypointMenu);
            GameManager.PauseGame();
        }
    }

    /// <summary>
    /// Resumes the game and shows the HUD. Nothing here completes the objective.
    /// </summary>
    public static void EnterJungleLvl01_03_OnInput()
    {
        GameManager.ResumeGame();
        InterfaceManager.GetInstance().DisplayOverlayScreen(InterfaceManager.TutorialOverlay.None);
        InterfaceManager.GetInstance().cutSceneHUD.Hide();
        InterfaceManager.GetInstance().HUD.Show(true);
    }

    /// <summary>
    /// The prompt is shown without the permanent flag. Completion comes from elsewhere, and
    /// EnterJungleLvl02_End plays a cutscene before RETURN_TO_TOWN_02 begins.
    /// </summary>
    public static void EnterJungleLvl02_Begin(QuestObjective previousObjective = QuestObjective.NOTHING)
    {
        SaveQuestCheckpoint(QuestObjective.ENTER_JUNGLE_LVL_02);
        SetCurrentQuestText(Localization.instance.Get("questPrompt30"), true, false);
    }

    public static void EnterJungleLvl02_End()
    {
        CutSceneManager.GetInstance().PlayCutScene("EnterJungleLvl02_End", EnterJungleLvl02_OnCutSceneEnd);
    }

    public static void EnterJungleLvl02_OnCutSceneEnd()
    {
        BeginObjective(QuestObjective.RETURN_TO_TOWN_02);
    }

    public static void ReturnToTown_02_Begin(QuestObjective previousObjective = QuestObjective.NOTHING)
    {
        SaveQuestCheckpoint(QuestObjective.RETURN_TO_TOWN_02);

        // The checkpoint is always saved, but the text and the locks are applied only on a
        // continuation, so a fresh start gets no prompt from this handler.
        if (previousObjective != QuestObjective.NOTHING)
        {
            SetCurrentQuestText(Localization.instance.Get("questPrompt31"), true, true);
            InterfaceManager.GetInstance().HUD.DisableJoystick();
            // The waypoint menu cannot be closed, which forces the return trip.
            // ReturnToTown_02_End restores the joystick and the close button.
            InterfaceManager.GetInstance().waypointMenu.DisableCloseButton();
        }
    }

    /// <summary>
    /// Restores the joystick and the waypoint close button in every case, including a fresh start
    /// where they were never changed.
    /// </summary>
    public static void ReturnToTown_02_End()
    {
        InterfaceManager.GetInstance().HUD.EnableJoystick();
        InterfaceManager.GetInstance().waypointMenu.EnableCloseButton();
        BeginObjective(QuestObjective.TALK_TO_NEZNARF_08);
    }

    /// <summary>
    /// Same level-load pattern for Neznarf with questPrompt32. TalkToNeznarf_08_End removes the
    /// handler.
    /// </summary>
    public static void TalkToNeznarf_08_Begin(QuestObjective previousObjective = QuestObjective.NOTHING)
    {
        SaveQuestCheckpoint(QuestObjective.TALK_TO_NEZNARF_08);

        GameManager.postLevelLoaded += TalkToNeznarf_08_OnLevelLoaded;

        BaseActor neznarf = ActorManager.GetInstance().GetActorByName("Neznarf");
        if (neznarf)
        {
            ((InteractableActor)neznarf).SpawnQuestIcon();
            ShowGuideWisp(neznarf.transform);
        }

        SetCurrentQuestText(Localization.instance.Get("questPrompt32"), true, true);
    }

    public static void TalkToNeznarf_08_End()
    {
        GameManager.postLevelLoaded -= TalkToNeznarf_08_OnLevelLoaded;

        HideGuideWisp();
        CutSceneManager.GetInstance().PlayCutScene("TalkToNeznarf_08", TalkToNeznarf_08_OnCutSceneEnd);
    }

    /// <summary>
    /// Drops loot at Neznarf when the actor exists, otherwise at the player, then begins
    /// USE_CONSUME.
    /// </summary>
    public static void TalkToNeznarf_08_OnCutSceneEnd()
    {
        BaseActor neznarf = ActorManager.GetInstance().GetActorByName("Neznarf");
        if (neznarf)
        {
            TalkToNeznarf_08_DropLoot(neznarf.transform.position);
        }
        else
        {
            TalkToNeznarf_08_DropLoot(ActorManager.Player.transform.position);
            // ^ only will happen if the player gets reset (and also you cant see it)
        }

        BeginObjective(QuestObjective.USE_CONSUME);
    }

    public static void TalkToNeznarf_08_OnLevelLoaded()
    {
        SetCurrentQuestText(Localization.instance.Get("questPrompt32"), true, true);

        if (Application.loadedLevel == Constants.JUNGLE_01)
        {
            BaseActor neznarf = ActorManager.GetInstance().GetActorByName("Neznarf");
            if (neznarf)
            {
                ((InteractableActor)neznarf).SpawnQuestIcon();
                ShowGuideWisp(neznarf.transform);
            }
        }
        else if (Application.loadedLevel == Constants.TOWN_SCENE)
        {
            CutSceneManager.GetInstance().PlayCutScene("BackToTown");
        }
    }

    /// <summary>
    /// Rolls four items at the player's current level, in this order: a common gem, a magic armour
    /// piece, a rare gem and a rare armour piece. Example: at level 7, all four are rolled with
    /// level 7.
    /// </summary>
    private static void TalkToNeznarf_08_DropLoot(Vector3 spawnPos)
    {
        int playerLevel = ActorManager.Player.Stats.CurrentLevel;
        InvBaseItem[] itemsToSpawn = new InvBaseItem[4];
        itemsToSpawn[0] = LootManager.RollNewGem(playerLevel, LootManager.ItemQuality.Common);
        itemsToSpawn[1] = LootManager.RollNewArmorItem(playerLevel, LootManager.ItemQuality.Magic);
        itemsToSpawn[2] = LootManager.RollNewGem(playerLevel, LootManager.ItemQuality.Rare);
        itemsToSpawn[3] = LootManager.RollNewArmorItem(playerLevel, LootManager.ItemQuality.Rare);
        LootManager.SpawnLoot(itemsToSpawn, null, spawnPos);
    }

    /// <summary>
    /// Pass-through: completes at once, and TalkToBlacksmith_01_End forwards to TALK_TO_NEZNARF_08.
    /// </summary>
    public static void TalkToBlacksmith_01_Begin(QuestObjective previousObjective = QuestObjective.NOTHING)
    {
        CompleteMainObjective(QuestObjective.TALK_TO_BLACKSMITH_01);
    }

    public static void TalkToBlacksmith_01_End()
    {
        BeginObjective(QuestObjective.TALK_TO_NEZNARF_08);
    }

    /// <summary>
    /// Turns off loot pickup, the joystick and the abilities, pauses, and waits for input behind
    /// the Consume overlay. UseConsume_End restores pickup and controls.
    /// </summary>
    public static void UseConsume_Begin(QuestObjective previousObjective = QuestObjective.NOTHING)
    {
        LootManager.canPickupLoot = false;
        InterfaceManager.GetInstance().HUD.Show(true);
        InterfaceManager.GetInstance().HUD.DisableJoystick();
        InterfaceManager.GetInstance().HUD.DisableAbilityIcons();

        GameManager.PauseGame();
        InterfaceManager.GetInstance().cutSceneHUD.Show();
        InterfaceManager.GetInstance().cutSceneHUD.WaitForInput(UseConsume_OnInput1, 1.0f);
        InterfaceManager.GetInstance().DisplayOverlayScreen(InterfaceManager.TutorialOverlay.Consume);
    }

    /// <summary>
    /// Restores pickup and controls, then begins TALK_TO_NEZNARF_09, so PICKUP_CONSUME_ITEM is not
    /// visited on this path.
    /// </summary>
    public static void UseConsume_End()
    {
        LootManager.canPickupLoot = true;
        InterfaceManager.GetInstance().HUD.EnableJoystick();
        InterfaceManager.GetInstance().HUD.EnableAbilityIcons();
        BeginObjective(QuestObjective.TALK_TO_NEZNARF_09);
    }

    /// <summary>
    /// Second tutorial page. The cutscene HUD stays up and waits for input again, now with the
    /// consume meter at 0.75 and the consume4 text, behind the ConsumeHUD overlay.
    /// </summary>
    public static void UseConsume_OnInput1()
    {
        SetCurrentQuestText(Localization.instance.Get("questPrompt35"), true, true);
        InterfaceManager.GetInstance().HUD.ShowConsumeMeter(true);
        InterfaceManager.GetInstance().HUD.SetConsumeSliderValue(.75f);
        InterfaceManager.GetInstance().HUD.ShowConsumeText(Localization.instance.Get("consume4"), true);
        InterfaceManager.GetInstance().cutSceneHUD.WaitForInput(UseConsume_OnInput2, 1.0f);
        InterfaceManager.GetInstance().DisplayOverlayScreen(InterfaceManager.TutorialOverlay.ConsumeHUD);
    }

    /// <summary>
    /// Resumes, hides the demo meter and text, highlights the consume button, and waits for
    /// LootManager.onConsumeUsedEvent.
    /// </summary>
    public static void UseConsume_OnInput2()
    {
        GameManager.ResumeGame();
        InterfaceManager.GetInstance().HUD.HideConsumeText(true);
        InterfaceManager.GetInstance().HUD.HideConsumeMeter(true);
        InterfaceManager.GetInstance().cutSceneHUD.Hide();
        InterfaceManager.GetInstance().DisplayOverlayScreen(InterfaceManager.TutorialOverlay.None);
        InterfaceManager.GetInstance().HUD.ShowHighlight(HeadsUpDisplay.HudPiece.ConsumeButton, true);
        LootManager.onConsumeUsedEvent += UseConsume_OnConsume;
    }

    /// <summary>
    /// Removes itself before completing, so only the first consume counts.
    /// </summary>
    public static void UseConsume_OnConsume()
    {
        InterfaceManager.GetInstance().HUD.HideHighlight();
        LootManager.onConsumeUsedEvent -= UseConsume_OnConsume;
        CompleteMainObjective(QuestObjective.USE_CONSUME);
    }

    /// <summary>
    /// Clears the text with a permanent alert, then waits for any non-null pickup.
    /// PickupConsumeItem_End restores controls and begins TALK_TO_NEZNARF_09.
    /// </summary>
    public static void PickupConsumeItem_Begin(QuestObjective previousObjective = QuestObjective.NOTHING)
    {
        SetCurrentQuestText(string.Empty, true, true);
        ActorManager.Player.onItemPickedUpEvent += PickupConsumeItem_OnItemPickedUp;
    }

    public static void PickupConsumeItem_End()
    {
        InterfaceManager.GetInstance().HUD.EnableJoystick();
        InterfaceManager.GetInstance().HUD.EnableAbilityIcons();
        BeginObjective(QuestObjective.TALK_TO_NEZNARF_09);
    }

    public static void PickupConsumeItem_OnItemPickedUp(InvBaseItem item)
    {
        if (item != null)
        {
            ActorManager.Player.onItemPickedUpEvent -= PickupConsumeItem_OnItemPickedUp;
            CompleteMainObjective(QuestObjective.PICKUP_CONSUME_ITEM);
        }
    }

    /// <summary>
    /// The order is reversed compared with most objectives. The begin handler plays the cutscene,
    /// its callback completes the objective, and TalkToNeznarf_09_End begins ENTER_JUNGLE_LVL_03.
    /// </summary>
    public static void TalkToNeznarf_09_Begin(QuestObjective previousObjective = QuestObjective.NOTHING)
    {
        CutSceneManager.GetInstance().PlayCutScene("TalkToNeznarf_09", TalkToNeznarf_09_OnCutSceneEnd);
    }

    public static void TalkToNeznarf_09_End()
    { 
        BeginObjective(QuestObjective.ENTER_JUNGLE_LVL_03);
    }

    public static void TalkToNeznarf_09_OnCutSceneEnd()
    {
        CompleteMainObjective(QuestObjective.TALK_TO_NEZNARF_09);
    }

    /// <summary>
    /// The text depends on difficulty. NORMAL uses questPrompt36a_1 on a continuation and
    /// questPrompt36a_2 on a fresh start; other difficulties use questPrompt36b. The level-load
    /// handler stays attached until EnterJungleLvl03_End, and the rate prompt shows only on a
    /// continuation.
    /// </summary>
    public static void EnterJungleLvl03_Begin(QuestObjective previousObjective = QuestObjective.NOTHING)
    {
        SaveQuestCheckpoint(QuestObjective.ENTER_JUNGLE_LVL_03);

        if (Constants.gameDifficulty == Constants.Difficulty.NORMAL)
        {
            if (previousObjective != QuestObjective.NOTHING)
            {
                SetCurrentQuestText(Localization.instance.Get("questPrompt36a_1"), true, false);
            }
            else
            {
                SetCurrentQuestText(Localization.instance.Get("questPrompt36a_2"), true, false);
            }
        }
        else
        {
            SetCurrentQuestText(Localization.instance.Get("questPrompt36b"), true, false);
        }

        GameManager.postLevelLoaded += EnterJungleLvl03_OnLevelLoaded;

        if (previousObjective != QuestObjective.NOTHING)
        {
            MangoHelper.ShowRateGame();
        }
    }

    public static void EnterJungleLvl03_End()
    {
        GameManager.postLevelLoaded -= EnterJungleLvl03_OnLevelLoaded;
        BeginObjective(QuestObjective.APPROACH_THRONE);
    }

    /// <summary>
    /// Changes the prompt when JUNGLE_04 loads. Other loads leave the prompt as it was.
    /// </summary>
    private static void EnterJungleLvl03_OnLevelLoaded()
    {
        if (Application.loadedLevel == Constants.JUNGLE_04)
        {
            SetCurrentQuestText(Localization.instance.Get("questPrompt36c"), true, false);
        }
    }

    /// <summary>
    /// Checkpoint and prompt only; completion comes from elsewhere.
    /// </summary>
    public static void ApproachThrone_Begin(QuestObjective previousObjective = QuestObjective.NOTHING)
    {
        SaveQuestCheckpoint(QuestObjective.APPROACH_THRONE);
        SetCurrentQuestText(Localization.instance.Get("questPrompt37a"), true, false);
    }

    public static void ApproachThrone_End()
    {
        CutSceneManager.GetInstance().PlayCutScene("ApproachThrone", ApproachThrone_OnCutSceneEnd); 
    }

    /// <summary>
    /// Changes the prompt to questPrompt37b and begins no objective, so APPROACH_JUNGLE_BOSS has to
    /// be begun from elsewhere.
    /// </summary>
    public static void ApproachThrone_OnCutSceneEnd()
    {
        SetCurrentQuestText(Localization.instance.Get("questPrompt37b"), true, false);
    }

    public static void ApproachJungleBoss_Begin(QuestObjective previousObjective = QuestObjective.NOTHING)
    {
        SaveQuestCheckpoint(QuestObjective.APPROACH_JUNGLE_BOSS);
        SetCurrentQuestText(Localization.instance.Get("questPrompt38"), true, false);
    }

    public static void ApproachJungleBoss_End()
    {
        CutSceneManager.GetInstance().PlayCutScene("ApproachJungleBoss_End", ApproachJungleBoss_OnCutSceneEnd);
    }

    public static void ApproachJungleBoss_OnCutSceneEnd()
    {
        BeginObjective(QuestObjective.KILL_JUNGLE_BOSS);
    }

    /// <summary>
    /// The kill handler never unsubscribes; KillJungleBoss_End does. Removing a handler while the
    /// event is being raised does not change the invocation list already running, because C#
    /// delegates are immutable.
    /// </summary>
    public static void KillJungleBoss_Begin(QuestObjective previousObjective = QuestObjective.NOTHING)
    {
        SetCurrentQuestText(Localization.instance.Get("questPrompt39"), true, false);
        ActorManager.Player.onEnemyKilledEvent += KillJungleBoss_OnEnemyKilled;
    }

    public static void KillJungleBoss_End()
    {
        ActorManager.Player.onEnemyKilledEvent -= KillJungleBoss_OnEnemyKilled;
        CutSceneManager.GetInstance().PlayCutScene("KillJungleBoss_End", KillJungleBoss_OnLastCutSceneEnd);
    }

    public static void KillJungleBoss_OnLastCutSceneEnd()
    {
        BeginObjective(QuestObjective.TAP_RUNE_PIECE_01);
    }

    /// <summary>
    /// Only a non-null enemy of type JungleBoss counts. Other kills are ignored.
    /// </summary>
    public static void KillJungleBoss_OnEnemyKilled(Enemy enemy)
    {
        if (enemy != null && enemy.enemyType == Enemy.EnemyType.JungleBoss)
        {
            CompleteMainObjective(QuestObjective.KILL_JUNGLE_BOSS);
        }
    }

    /// <summary>
    /// The prompt stays shown; completion comes from elsewhere.
    /// </summary>
    public static void TapRunePiece_01_Begin(QuestObjective previousObjective = QuestObjective.NOTHING)
    {
        SetCurrentQuestText(Localization.instance.Get("questPrompt40"), true, true);
    }

    public static void TapRunePiece_01_End()
    {
        CutSceneManager.GetInstance().PlayCutScene("TapRunePiece_01_End", TapRunePiece_01_OnCutSceneEnd);
    }

    public static void TapRunePiece_01_OnCutSceneEnd()
    {
        BeginObjective(QuestObjective.RETURN_TO_TOWN_03);
    }

    /// <summary>
    /// Both TALK_TO_NEZNARF_10 handlers are empty, so beginning it only updates the current and
    /// previous fields and raises the begin event.
    /// </summary>
    public static void TalkToNeznarf_10_Begin(QuestObjective previousObjective = QuestObjective.NOTHING)
    {
    }

    public static void TalkToNeznarf_10_End()
    {
    }

    /// <summary>
    /// Checkpoint and prompt, with the rate prompt shown only on a continuation.
    /// </summary>
    public static void ReturnToTown_03_Begin(QuestObjective previousObjective = QuestObjective.NOTHING)
    {
        SaveQuestCheckpoint(QuestObjective.RETURN_TO_TOWN_03);
        SetCurrentQuestText(Localization.instance.Get("questPrompt41"), true, false);

        if (previousObjective != QuestObjective.NOTHING)
        {
            MangoHelper.ShowRateGame();
        }
    }

    public static void ReturnToTown_03_End()
    {
        BeginObjective(QuestObjective.TALK_TO_NEZNARF_11);
    }

    /// <summary>
    /// Marks Neznarf with a quest icon and points the wisp at it. Unlike the earlier Neznarf steps,
    /// no level-load handler marks the actor again after a scene change.
    /// </summary>
    public static void TalkToNeznarf_11_Begin(QuestObjective previousObjective = QuestObjective.NOTHING)
    {
        SetCurrentQuestText(Localization.instance.Get("questPrompt42"), true, false);

        BaseActor neznarf = ActorManager.GetInstance().GetActorByName("Neznarf");
        if (neznarf)
        {
            ((InteractableActor)neznarf).SpawnQuestIcon();
            ShowGuideWisp(neznarf.transform);
        }
    }

    /// <summary>
    /// Hides the wisp before the TalkToNeznarf_11 cutscene.
    /// </summary>
    public static void TalkToNeznarf_11_End()
    {
        HideGuideWisp();
        CutSceneManager.GetInstance().PlayCutScene("TalkToNeznarf_11", TalkToNeznarf_11_OnCutSceneEnd);
    }

    /// <summary>
    /// Grants 3000 gold and plays the gold sound, then begins ENTER_DESERT_LVL_01.
    /// </summary>
    public static void TalkToNeznarf_11_OnCutSceneEnd()
    {
        ActorManager.Player.AddGold(3000);
        AudioManager.GetInstance().PlaySound(ActorManager.Player.transform, (AudioClip) ResourceManager.GetResource("Sounds/Global/all_action_sfx_gold_01"), .5f, 1.0f, 0.0f);
        BeginObjective(QuestObjective.ENTER_DESERT_LVL_01);
    }

    public static void EnterDesertLvl_01_Begin(QuestObjective previousObjective = QuestObjective.NOTHING)
    {
        SaveQuestCheckpoint(QuestObjective.ENTER_DESERT_LVL_01);
        SetCurrentQuestText(Localization.instance.Get("questPrompt43"), true, false);
    }

    /// <summary>
    /// Completion leads straight to APPROACH_CANYON, with no cutscene.
    /// </summary>
    public static void EnterDesertLvl_01_End()
    {
        BeginObjective(QuestObjective.APPROACH_CANYON);
    }

    /// <summary>
    /// Saves no checkpoint, so the stored checkpoint stays at ENTER_DESERT_LVL_01.
    /// </summary>
    public static void ApproachCanyon_Begin(QuestObjective previousObjective = QuestObjective.NOTHING)
    {
        SetCurrentQuestText(Localization.instance.Get("questPrompt44"), true, false);
    }

    public static void ApproachCanyon_End()
    {
        CutSceneManager.GetInstance().PlayCutScene("ApproachCanyon", ApproachCanyon_OnCutSceneEnd);
    }

    public static void ApproachCanyon_OnCutSceneEnd()
    {
        BeginObjective(QuestObjective.ENTER_DESERT_LVL_02);
    }

    public static void EnterDesertLvl_02_Begin(QuestObjective previousObjective = QuestObjective.NOTHING)
    {
        SaveQuestCheckpoint(QuestObjective.ENTER_DESERT_LVL_02);
        SetCurrentQuestText(Localization.instance.Get("questPrompt45"), true, false);
    }

    public static void EnterDesertLvl_02_End()
    {
        BeginObjective(QuestObjective.APPROACH_RAMPART);
    }

    /// <summary>
    /// A continuation plays ApproachRampart_Begin and sets the prompt from its callback; a fresh
    /// start sets the prompt at once. The rate prompt uses the same continuation test.
    /// </summary>
    public static void ApproachRampart_Begin(QuestObjective previousObjective = QuestObjective.NOTHING)
    {
        SaveQuestCheckpoint(QuestObjective.APPROACH_RAMPART);

        if (previousObjective != QuestObjective.NOTHING)
        {
            CutSceneManager.GetInstance().PlayCutScene("ApproachRampart_Begin", ApproachRampart_OnFirstCutSceneEnd);
        }
        else
        {
            SetCurrentQuestText(Localization.instance.Get("questPrompt46"), true, false);
        }

        if (previousObjective != QuestObjective.NOTHING)
        {
            MangoHelper.ShowRateGame();
        }
    }

    public static void ApproachRampart_End()
    {
        CutSceneManager.GetInstance().PlayCutScene("ApproachRampart_End", ApproachRampart_OnLastCutSceneEnd);
    }

    public static void ApproachRampart_OnFirstCutSceneEnd()
    {
        SetCurrentQuestText(Localization.instance.Get("questPrompt46"), true, false);
    }

    /// <summary>
    /// Callback of ApproachRampart_End's cutscene. It begins ENTER_DESERT_LVL_03.
    /// </summary>
    public static void ApproachRampart_OnLastCutSceneEnd()
    {
        BeginObjective(QuestObjective.ENTER_DESERT_LVL_03);
    }

    public static void EnterDesertLvl_03_Begin(QuestObjective previousObjective = QuestObjective.NOTHING)
    {
        SaveQuestCheckpoint(QuestObjective.ENTER_DESERT_LVL_03);
        SetCurrentQuestText(Localization.instance.Get("questPrompt47"), true, false);
    }

    public static void EnterDesertLvl_03_End()
    {
        BeginObjective(QuestObjective.APPROACH_DESERT_RING);
    }

    /// <summary>
    /// Saves no checkpoint, so the stored checkpoint stays at ENTER_DESERT_LVL_03.
    /// </summary>
    public static void ApproachDesertRing_Begin(QuestObjective previousObjective = QuestObjective.NOTHING)
    {
        SetCurrentQuestText(Localization.instance.Get("questPrompt48"), true, false);
    }

    public static void ApproachDesertRing_End()
    {
        CutSceneManager.GetInstance().PlayCutScene("ApproachDesertRing", ApproachDesertRing_OnCutSceneEnd);
    }

    public static void ApproachDesertRing_OnCutSceneEnd()
    {
        BeginObjective(QuestObjective.ENTER_DESERT_LVL_04);
    }

    public static void EnterDesertLvl_04_Begin(QuestObjective previousObjective = QuestObjective.NOTHING)
    {
        SaveQuestCheckpoint(QuestObjective.ENTER_DESERT_LVL_04);
        SetCurrentQuestText(Localization.instance.Get("questPrompt49"), true, false);
    }

    public static void EnterDesertLvl_04_End()
    {
        BeginObjective(QuestObjective.APPROACH_DESERT_BOSS);
    }

    /// <summary>
    /// Saves no checkpoint, so the stored checkpoint stays at ENTER_DESERT_LVL_04 through the boss
    /// fight.
    /// </summary>
    public static void ApproachDesertBoss_Begin(QuestObjective previousObjective = QuestObjective.NOTHING)
    {
        SetCurrentQuestText(Localization.instance.Get("questPrompt50"), true, false);
    }

    public static void ApproachDesertBoss_End()
    {
        CutSceneManager.GetInstance().PlayCutScene("ApproachDesertBoss", ApproachDesertBoss_OnCutSceneEnd);
    }

    public static void ApproachDesertBoss_OnCutSceneEnd()
    {
        BeginObjective(QuestObjective.KILL_DESERT_BOSS);
    }


    /// <summary>
    /// Subscribes before setting the prompt. The kill handler removes itself once a DesertBoss
    /// dies.
    /// </summary>
    public static void KillDesertBoss_Begin(QuestObjective previousObjective = QuestObjective.NOTHING)
    {
        ActorManager.Player.onEnemyKilledEvent += KillDesertBoss_OnEnemyKilled;
        SetCurrentQuestText(Localization.instance.Get("questPrompt51"), true, false);
    }

    public static void KillDesertBoss_End()
    {
        CutSceneManager.GetInstance().PlayCutScene("KillDesertBoss", KillDesertBoss_OnCutSceneEnd);
    }

    public static void KillDesertBoss_OnCutSceneEnd()
    {
        BeginObjective(QuestObjective.TAP_RUNE_PIECE_02);
    }

    /// <summary>
    /// Null enemies and any type other than DesertBoss are ignored and leave the handler attached.
    /// </summary>
    public static void KillDesertBoss_OnEnemyKilled(Enemy enemy)
    {
        if (enemy != null && enemy.enemyType == Enemy.EnemyType.DesertBoss)
        {
            ActorManager.Player.onEnemyKilledEvent -= KillDesertBoss_OnEnemyKilled;
            CompleteMainObjective(QuestObjective.KILL_DESERT_BOSS);
        }
    }

    public static void TapRunePiece_02_Begin(QuestObjective previousObjective = QuestObjective.NOTHING)
    {
        SetCurrentQuestText(Localization.instance.Get("questPrompt52"), true, true);
        // (tutorial already set for piece 2)
    }

    public static void TapRunePiece_02_End()
    {
        CutSceneManager.GetInstance().PlayCutScene("TapRunePiece02", TapRunePiece_02_OnCutSceneEnd);
    }

    public static void TapRunePiece_02_OnCutSceneEnd()
    {
        BeginObjective(QuestObjective.RETURN_TO_TOWN_04);
    }

    /// <summary>
    /// Checkpoint and prompt, with the rate prompt shown only on a continuation.
    /// </summary>
    public static void ReturnToTown_04_Begin(QuestObjective previousObjective = QuestObjective.NOTHING)
    {
        SaveQuestCheckpoint(QuestObjective.RETURN_TO_TOWN_04);
        SetCurrentQuestText(Localization.instance.Get("questPrompt53"), true, false);

        if (previousObjective != QuestObjective.NOTHING)
        {
            MangoHelper.ShowRateGame();
        }
    }

    public static void ReturnToTown_04_End()
    {
        BeginObjective(QuestObjective.TALK_TO_NEZNARF_12);
    }

    /// <summary>
    /// Marks Neznarf with a quest icon but shows no wisp.
    /// </summary>
    public static void TalkToNeznarf_12_Begin(QuestObjective previousObjective = QuestObjective.NOTHING)
    {
        BaseActor neznarf = ActorManager.GetInstance().GetActorByName("Neznarf");
        if (neznarf)
        {
            ((InteractableActor)neznarf).SpawnQuestIcon();
        }

        SetCurrentQuestText(Localization.instance.Get("questPrompt54"), true, false);
    }

    public static void TalkToNeznarf_12_End()
    {
        CutSceneManager.GetInstance().PlayCutScene("TalkToNeznarf_12", TalkToNeznarf_12_OnCutSceneEnd);
    }

    /// <summary>
    /// Grants 5000 gold and plays the gold sound, then begins APPROACH_DRAWBRIDGE_02.
    /// </summary>
    public static void TalkToNeznarf_12_OnCutSceneEnd()
    {
        ActorManager.Player.AddGold(5000);
        AudioManager.GetInstance().PlaySound(ActorManager.Player.transform, (AudioClip) ResourceManager.GetResource("Sounds/Global/all_action_sfx_gold_01"), .5f, 1.0f, 0.0f);
        BeginObjective(QuestObjective.APPROACH_DRAWBRIDGE_02);
    }

    /// <summary>
    /// Registered in Initialize as the begin handler for APPROACH_DRAWBRIDGE_02.
    /// </summary>
    public static void ApproachDrawbridge_Begin(QuestObjective previousObjective = QuestObjective.NOTHING)
    {
        SaveQuestCheckpoint(QuestObjective.APPROACH_DRAWBRIDGE_02);
        SetCurrentQuestText(Localization.instance.Get("questPrompt55"), true, false);
    }

    public static void ApproachDrawbridge_End()
    {
        CutSceneManager.GetInstance().PlayCutScene("ApproachDrawbridge", ApproachDrawbridge_OnCutSceneEnd);
    }

    public static void ApproachDrawbridge_OnCutSceneEnd()
    {
        BeginObjective(QuestObjective.ENTER_CAVE_LVL_01);
    }

    public static void EnterCaveLvl_01_Begin(QuestObjective previousObjective = QuestObjective.NOTHING)
    {
        SaveQuestCheckpoint(QuestObjective.ENTER_CAVE_LVL_01);
        SetCurrentQuestText(Localization.instance.Get("questPrompt56"), true, false);
    }

    public static void EnterCaveLvl_01_End()
    {
        BeginObjective(QuestObjective.APPROACH_CAVE_STATUE);
    }

    /// <summary>
    /// Saves no checkpoint, so the stored checkpoint stays at ENTER_CAVE_LVL_01.
    /// </summary>
    public static void ApproachCaveStatue_Begin(QuestObjective previousObjective = QuestObjective.NOTHING)
    {
        SetCurrentQuestText(Localization.instance.Get("questPrompt57"), true, false);
    }

    public static void ApproachCaveStatue_End()
    {
        CutSceneManager.GetInstance().PlayCutScene("ApproachCaveStatue", ApproachCaveStatue_OnCutSceneEnd);
    }

    public static void ApproachCaveStatue_OnCutSceneEnd()
    {
        BeginObjective(QuestObjective.APPROACH_CAVE_CRYSTAL);
    }

    public static void ApproachCaveCrystal_Begin(QuestObjective previousObjective = QuestObjective.NOTHING)
    {
        SetCurrentQuestText(Localization.instance.Get("questPrompt58"), true, false);
    }

    public static void ApproachCaveCrystal_End()
    {
        CutSceneManager.GetInstance().PlayCutScene("ApproachCaveCrystal", ApproachCaveCrystal_OnCutSceneEnd);
    }

    public static void ApproachCaveCrystal_OnCutSceneEnd()
    {
        BeginObjective(QuestObjective.ENTER_CAVE_LVL_02);
    }

    /// <summary>
    /// Checkpoint and prompt, with the rate prompt shown only on a continuation.
    /// </summary>
    public static void EnterCaveLvl_02_Begin(QuestObjective previousObjective = QuestObjective.NOTHING)
    {
        SaveQuestCheckpoint(QuestObjective.ENTER_CAVE_LVL_02);
        SetCurrentQuestText(Localization.instance.Get("questPrompt59"), true, false);

        if (previousObjective != QuestObjective.NOTHING)
        {
            MangoHelper.ShowRateGame();
        }
    }

    public static void EnterCaveLvl_02_End()
    {
        CutSceneManager.GetInstance().PlayCutScene("EnterCaveLvl_02_End", EnterCaveLvl_02_OnCutSceneEnd);
    }

    public static void EnterCaveLvl_02_OnCutSceneEnd()
    {
        BeginObjective(QuestObjective.ENTER_CAVE_LVL_03);
    }

    public static void EnterCaveLvl_03_Begin(QuestObjective previousObjective = QuestObjective.NOTHING)
    {
        SaveQuestCheckpoint(QuestObjective.ENTER_CAVE_LVL_03);
        SetCurrentQuestText(Localization.instance.Get("questPrompt60"), true, false);
    }

    public static void EnterCaveLvl_03_End()
    {
        CutSceneManager.GetInstance().PlayCutScene("EnterCaveLvl_03_End", EnterCaveLvl_03_OnCutSceneEnd);
    }

    public static void EnterCaveLvl_03_OnCutSceneEnd()
    {
        BeginObjective(QuestObjective.CONTINUE_OR_TALK_TO_NEZNARF);
    }

    /// <summary>
    /// Saves no checkpoint, so the stored checkpoint stays at ENTER_CAVE_LVL_03.
    /// </summary>
    public static void ContinueOrTalkToNeznarf_Begin(QuestObjective previousObjective = QuestObjective.NOTHING)
    {
        SetCurrentQuestText(Localization.instance.Get("questPrompt61"), true, false);

        if (previousObjective != QuestObjective.NOTHING)
        {
            MangoHelper.ShowRateGame();
        }
    }

    /// <summary>
    /// In a town map, the ContinueOrTalkToNeznarf cutscene plays and leads through
    /// APPROACH_CRYSTAL_ALTAR to ENTER_CAVE_LVL_04. Anywhere else, ENTER_CAVE_LVL_04 begins
    /// directly and the altar objective is skipped.
    /// </summary>
    public static void ContinueOrTalkToNeznarf_End()
    {
        if (Constants.IsTownMap() == true)
        {
            CutSceneManager.GetInstance().PlayCutScene("ContinueOrTalkToNeznarf", ContinueOrTalkToNeznarf_OnCutSceneEnd);
        }
        else
        {
            BeginObjective(QuestObjective.ENTER_CAVE_LVL_04);
        }
    }

    public static void ContinueOrTalkToNeznarf_OnCutSceneEnd()
    {
        BeginObjective(QuestObjective.APPROACH_CRYSTAL_ALTAR);
    }

    public static void ApproachCrystalAltar_Begin(QuestObjective previousObjective = QuestObjective.NOTHING)
    {
        SetCurrentQuestText(Localization.instance.Get("questPrompt62"), true, false);
    }

    public static void ApproachCrystalAltar_End()
    {
        CutSceneManager.GetInstance().PlayCutScene("ApproachCrystalAltar", ApproachCrystalAltar_OnCutSceneEnd);
    }

    public static void ApproachCrystalAltar_OnCutSceneEnd()
    {
        BeginObjective(QuestObjective.ENTER_CAVE_LVL_04);
    }

    public static void EnterCaveLvl_04_Begin(QuestObjective previousObjective = QuestObjective.NOTHING)
    {
        SaveQuestCheckpoint(QuestObjective.ENTER_CAVE_LVL_04);
        SetCurrentQuestText(Localization.instance.Get("questPrompt63"), true, false);
    }

    public static void EnterCaveLvl_04_End()
    {
        BeginObjective(QuestObjective.APPROACH_CAVE_BOSS);
    }

    public static void ApproachCaveBoss_Begin(QuestObjective previousObjective = QuestObjective.NOTHING)
    {
        SetCurrentQuestText(Localization.instance.Get("questPrompt64"), true, false);
    }

    public static void ApproachCaveBoss_End()
    {
        CutSceneManager.GetInstance().PlayCutScene("ApproachCaveBoss", ApproachCaveBoss_OnCutSceneEnd);
    }

    public static void ApproachCaveBoss_OnCutSceneEnd()
    {
        BeginObjective(QuestObjective.KILL_CAVE_BOSS);
    }

    /// <summary>
    /// Subscribes before setting the prompt. The kill handler removes itself on a CaveBoss kill.
    /// </summary>
    public static void KillCaveBoss_Begin(QuestObjective previousObjective = QuestObjective.NOTHING)
    {
        ActorManager.Player.onEnemyKilledEvent += KillCaveBoss_OnEnemyKilled;
        SetCurrentQuestText(Localization.instance.Get("questPrompt65"), true, false);
    }

    public static void KillCaveBoss_End()
    {
        CutSceneManager.GetInstance().PlayCutScene("KillCaveBoss", KillCaveBoss_OnCutSceneEnd);
    }

    /// <summary>
    /// Only an enemy of type CaveBoss counts. The handler removes itself before completing.
    /// </summary>
    public static void KillCaveBoss_OnEnemyKilled(Enemy enemy)
    {
        if (enemy.enemyType == Enemy.EnemyType.CaveBoss)
        {
            ActorManager.Player.onEnemyKilledEvent -= KillCaveBoss_OnEnemyKilled;
            CompleteMainObjective(QuestObjective.KILL_CAVE_BOSS);
        }
    }

    public static void KillCaveBoss_OnCutSceneEnd()
    {
        BeginObjective(QuestObjective.TAP_RUNE_PIECE_03);
    }

    public static void TapRunePiece_03_Begin(QuestObjective previousObjective = QuestObjective.NOTHING)
    {
        SetCurrentQuestText(Localization.instance.Get("questPrompt66"), true, true);
    }

    public static void TapRunePiece_03_End()
    {
        CutSceneManager.GetInstance().PlayCutScene("TapRunePiece03", TapRunePiece_03_OnCutSceneEnd);
    }

    public static void TapRunePiece_03_OnCutSceneEnd()
    {
        BeginObjective(QuestObjective.RETURN_TO_TOWN_05);
    }

    public static void ReturnToTown_05_Begin(QuestObjective previousObjective = QuestObjective.NOTHING)
    {
        SaveQuestCheckpoint(QuestObjective.RETURN_TO_TOWN_05);
        SetCurrentQuestText(Localization.instance.Get("questPrompt67"), true, false);

        if (previousObjective != QuestObjective.NOTHING)
        {
            MangoHelper.ShowRateGame();
        }
    }

    public static void ReturnToTown_05_End()
    {
        BeginObjective(QuestObjective.TALK_TO_NEZNARF_13);
    }

    /// <summary>
    /// Marks Neznarf with a quest icon but shows no wisp.
    /// </summary>
    public static void TalkToNeznarf_13_Begin(QuestObjective previousObjective = QuestObjective.NOTHING)
    {
        BaseActor neznarf = ActorManager.GetInstance().GetActorByName("Neznarf");
        if (neznarf)
        {
            ((InteractableActor)neznarf).SpawnQuestIcon();
        }

        SetCurrentQuestText(Localization.instance.Get("questPrompt68"), true, false);
    }

    /// <summary>
    /// Plays two cutscenes in a row. After the first, it grants 10000 gold and plays the gold
    /// sound; the second cutscene's callback begins TALK_TO_BLACKSMITH_02.
    /// </summary>
    public static void TalkToNeznarf_13_End()
    {
        CutSceneManager.GetInstance().PlayCutScene("TalkToNeznarf_13_01", TalkToNeznarf_13_OnCutSceneEnd_01);
    }

    public static void TalkToNeznarf_13_OnCutSceneEnd_01()
    {
        ActorManager.Player.AddGold(10000);
        AudioManager.GetInstance().PlaySound(ActorManager.Player.transform, (AudioClip) ResourceManager.GetResource("Sounds/Global/all_action_sfx_gold_01"), .5f, 1.0f, 0.0f);
        CutSceneManager.GetInstance().PlayCutScene("TalkToNeznarf_13_02", TalkToNeznarf_13_OnCutSceneEnd_02);
    }

    public static void TalkToNeznarf_13_OnCutSceneEnd_02()
    {
        BeginObjective(QuestObjective.TALK_TO_BLACKSMITH_02);
    }

    /// <summary>
    /// A fresh start also plays TalkToBlacksmith_02_Setup, after the icon and the prompt are in
    /// place.
    /// </summary>
    public static void TalkToBlacksmith_02_Begin(QuestObjective previousObjective = QuestObjective.NOTHING)
    {
        SaveQuestCheckpoint(QuestObjective.TALK_TO_BLACKSMITH_02);

        BaseActor blacksmith = ActorManager.GetInstance().GetActorByName("Blacksmith");
        if (blacksmith)
        {
            ((InteractableActor)blacksmith).SpawnQuestIcon();
        }

        SetCurrentQuestText(Localization.instance.Get("questPrompt69"), true, false);

        if (previousObjective == QuestObjective.NOTHING)
        {
            CutSceneManager.GetInstance().PlayCutScene("TalkToBlacksmith_02_Setup");
        }
    }

    /// <summary>
    /// Removes the icon that the begin handler spawned before playing the cutscene.
    /// </summary>
    public static void TalkToBlacksmith_02_End()
    {
        BaseActor blacksmith = ActorManager.GetInstance().GetActorByName("Blacksmith");
        if (blacksmith)
        {
            ((InteractableActor)blacksmith).DestroyQuestIcon();
        }

        CutSceneManager.GetInstance().PlayCutScene("TalkToBlacksmith_02", TalkToBlacksmith_02_OnCutSceneEnd);
    }

    public static void TalkToBlacksmith_02_OnCutSceneEnd()
    {
        BeginObjective(QuestObjective.APPROACH_NEZNARFS_CAMP);
    }

    /// <summary>
    /// Saves no checkpoint, so the stored checkpoint stays at TALK_TO_BLACKSMITH_02.
    /// </summary>
    public static void ApproachNeznarfsCamp_Begin(QuestObjective previousObjective = QuestObjective.NOTHING)
    {
        SetCurrentQuestText(Localization.instance.Get("questPrompt70"), true, false);
    }

    public static void ApproachNeznarfsCamp_End()
    {
        CutSceneManager.GetInstance().PlayCutScene("ApproachNeznarfsCamp", ApproachNeznarfsCamp_OnCutSceneEnd);
    }

    public static void ApproachNeznarfsCamp_OnCutSceneEnd()
    {
        BeginObjective(QuestObjective.ENTER_DIMENSIONAL_RIFT);
    }

    public static void EnterDimensionalRift_Begin(QuestObjective previousObjective = QuestObjective.NOTHING)
    {
        SaveQuestCheckpoint(QuestObjective.ENTER_DIMENSIONAL_RIFT);
        SetCurrentQuestText(Localization.instance.Get("questPrompt71"), true, false);
    }

    public static void EnterDimensionalRift_End()
    {
        BeginObjective(QuestObjective.APPROACH_STAFF_ALTAR);
    }

    public static void ApproachStaffAltar_Begin(QuestObjective previousObjective = QuestObjective.NOTHING)
    {
        SetCurrentQuestText(Localization.instance.Get("questPrompt72"), true, false);
    }

    public static void ApproachStaffAltar_End()
    {
        CutSceneManager.GetInstance().PlayCutScene("ApproachStaffAltar", ApproachStaffAltar_OnCutSceneEnd);
    }

    public static void ApproachStaffAltar_OnCutSceneEnd()
    {
        BeginObjective(QuestObjective.KILL_FINAL_BOSS);
    }

    /// <summary>
    /// Subscribes before setting the prompt. The kill handler removes itself on the matching kill.
    /// </summary>
    public static void KillFinalBoss_Begin(QuestObjective previousObjective = QuestObjective.NOTHING)
    {
        ActorManager.Player.onEnemyKilledEvent += KillFinalBoss_OnEnemyKilled;
        SetCurrentQuestText(Localization.instance.Get("questPrompt73"), true, false);
    }

    public static void KillFinalBoss_End()
    {
        CutSceneManager.GetInstance().PlayCutScene("KillFinalBoss", KillFinalBoss_OnCutSceneEnd);
    }

    /// <summary>
    /// Both conditions must hold: type FinalBoss and difficulty Boss. A FinalBoss-type kill with
    /// any other difficulty is ignored.
    /// </summary>
    public static void KillFinalBoss_OnEnemyKilled(Enemy enemy)
    {
        if (enemy.enemyType == Enemy.EnemyType.FinalBoss &&
            enemy.difficulty == Enemy.EnemyDifficulty.Boss)
        {
            ActorManager.Player.onEnemyKilledEvent -= KillFinalBoss_OnEnemyKilled;
            CompleteMainObjective(QuestObjective.KILL_FINAL_BOSS);
        }
    }

    public static void KillFinalBoss_OnCutSceneEnd()
    {
        BeginObjective(QuestObjective.RETURN_TO_TOWN_06);
    }

    public static void ReturnToTown_06_Begin(QuestObjective previousObjective = QuestObjective.NOTHING)
    {
        SaveQuestCheckpoint(QuestObjective.RETURN_TO_TOWN_06);
        SetCurrentQuestText(Localization.instance.Get("questPrompt74"), true, true);
    }

    public static void ReturnToTown_06_End()
    {
        BeginObjective(QuestObjective.TALK_TO_BLACKSMITH_03);
    }

    /// <summary>
    /// Same icon pattern as TalkToBlacksmith_02_Begin, with no setup cutscene.
    /// </summary>
    public static void TalkToBlacksmith_03_Begin(QuestObjective previousObjective = QuestObjective.NOTHING)
    {
        SaveQuestCheckpoint(QuestObjective.TALK_TO_BLACKSMITH_03);

        BaseActor blacksmith = ActorManager.GetInstance().GetActorByName("Blacksmith");
        if (blacksmith)
        {
            ((InteractableActor)blacksmith).SpawnQuestIcon();
        }

        SetCurrentQuestText(Localization.instance.Get("questPrompt75"), true, false);
    }

    public static void TalkToBlacksmith_03_End()
    {
        BaseActor blacksmith = ActorManager.GetInstance().GetActorByName("Blacksmith");
        if (blacksmith)
        {
            ((InteractableActor)blacksmith).DestroyQuestIcon();
        }

        CutSceneManager.GetInstance().PlayCutScene("TalkToBlacksmith_03", TalkToBlacksmith_03_OnCutSceneEnd);
    }

    /// <summary>
    /// Starts the credits routine and begins END_GAME_1 in the same call. The routine returns to
    /// the main menu after its wait, whatever EndGame_1_Begin does.
    /// </summary>
    public static void TalkToBlacksmith_03_OnCutSceneEnd()
    {
        ManagedCoroutine.Create(CreditsRoutine());
        BeginObjective(QuestObjective.END_GAME_1);
    }

    /// <summary>
    /// Instantiates the credits page at the dead-zone position and puts it under the interface
    /// root. Local position and scale are reset after reparenting, so the page sits at the parent's
    /// origin at unit scale wherever it spawned. It fills the first child UILabel found, then waits
    /// and quits to the main menu.
    /// </summary>
    private static IEnumerator CreditsRoutine()
    {
        GameObject creditsPage = (GameObject) GameObject.Instantiate(ResourceManager.GetResource("GUI/Credits"), Constants.Instance.deadZone.position, Quaternion.identity);
        creditsPage.transform.parent = InterfaceManager.GetInstance().transform;
        creditsPage.transform.localPosition = Vector3.zero;
        creditsPage.transform.localScale = Vector3.one;
        SoldaTia.UpdateUIHooks(creditsPage);

        UILabel creditsLabel = creditsPage.GetComponentInChildren<UILabel>();
        if (creditsLabel)
        {
            // A localized heading followed by a fixed list of names, shown in the order written.
            creditsLabel.text =
                Localization.instance.Get("creditsLine1")
                + "\n\n\nJORDAN REYES"
                
                + "\n\nSAM PARKER"
                
                + "\n\nCHRIS WALLACE"
                
                + "\n\nTAYLOR BROOKS"

                + "\n\nMORGAN LEE"
                
                + "\n\nCASEY NOVAK"

                + "\n\nRILEY CARTER"
                
                + "\n\nJAMIE QUINN";

            // Appends one line after thirteen line breaks: the hard unlock text on NORMAL, the
            // very-hard unlock text on HARD, or the completion text on VERY_HARD. Any other
            // difficulty adds nothing.
            switch (Constants.gameDifficulty)
            {
                case Constants.Difficulty.NORMAL:
                    creditsLabel.text += "\n\n\n\n\n\n\n\n\n\n\n\n\n" + Localization.instance.Get("hardUnlockLabel");
                    break;
                case Constants.Difficulty.HARD:
                    creditsLabel.text += "\n\n\n\n\n\n\n\n\n\n\n\n\n" + Localization.instance.Get("veryHardUnlockLabel");
                    break;
                case Constants.Difficulty.VERY_HARD:
                    creditsLabel.text += "\n\n\n\n\n\n\n\n\n\n\n\n\n" + Localization.instance.Get("veryHardComplete");
                    break;
            }
        }

        // Twenty seconds of scaled game time.
        yield return new WaitForSeconds(20);
        GameManager.QuitToMainMenu();
    }

    /// <summary>
    /// Saves the END_GAME_1 checkpoint, sets the final text without an alert, raises the player's
    /// highest difficulty and logs a game_Finished analytics event with the difficulty. A NORMAL
    /// win sets HARD only when the value was NORMAL, so a player already at HARD or VERY_HARD keeps
    /// it. A HARD win sets VERY_HARD unless it is already set.
    /// </summary>
    public static void EndGame_1_Begin(QuestObjective previousObjective = QuestObjective.NOTHING)
    {
        SaveQuestCheckpoint(QuestObjective.END_GAME_1);
        Dictionary<string, string> parameters = new Dictionary<string, string>();

        switch (Constants.gameDifficulty)
        {
            case Constants.Difficulty.NORMAL:
                SetCurrentQuestText(Localization.instance.Get("questPrompt76a"), false, false);
                if (ActorManager.Player.highestDifficulty == Constants.Difficulty.NORMAL)
                {
                    ActorManager.Player.highestDifficulty = Constants.Difficulty.HARD;
                }

                parameters.Add("difficulty", "normal");
                FlurryAndroid.logEvent("game_Finished", parameters);

                break;
            case Constants.Difficulty.HARD:
                SetCurrentQuestText(Localization.instance.Get("questPrompt76b"), false, false);
                if (ActorManager.Player.highestDifficulty != Constants.Difficulty.VERY_HARD)
                {
                    ActorManager.Player.highestDifficulty = Constants.Difficulty.VERY_HARD;
                }

                parameters.Add("difficulty", "hard");
                FlurryAndroid.logEvent("game_Finished", parameters);
                break;
            case Constants.Difficulty.VERY_HARD:
                SetCurrentQuestText(Localization.instance.Get("questPrompt76c"), false, false);

                parameters.Add("difficulty", "veryHard");
                FlurryAndroid.logEvent("game_Finished", parameters);
                break;
        }
    }

    /// <summary>
    /// Empty, so no objective is begun from here.
    /// </summary>
    public static void EndGame_1_End()
    {
    }

    #endregion

    #region SIDE QUESTS
    /// <summary>
    /// Empty, like most handlers in this region. Only the end handlers of the early arctic
    /// objectives move forward, each either beginning the next objective or playing a cutscene
    /// whose callback does.
    /// </summary>
    private static void ApproachNorthernPylon_Begin(QuestObjective previousObjective = QuestObjective.NOTHING)
    { 
    }

    private static void ApproachNorthernPylon_End()
    { 
    }

    private static void EnterArcticLvl_01_Begin(QuestObjective previousObjective = QuestObjective.NOTHING)
    { 
    }

    /// <summary>
    /// Plays EnterArcticLvl_01. Its callback begins APPROACH_ARCTIC_LVL_01_01.
    /// </summary>
    private static void EnterArcticLvl_01_End()
    {
        CutSceneManager.GetInstance().PlayCutScene("EnterArcticLvl_01", EnterArcticLvl_01_OnCutSceneEnd);
    }

    static void EnterArcticLvl_01_OnCutSceneEnd()
    {
        BeginObjective(QuestObjective.APPROACH_ARCTIC_LVL_01_01);
    }

    private static void ApproachArcticLvl_01_01_Begin(QuestObjective previousObjective = QuestObjective.NOTHING)
    { 
    }

    /// <summary>
    /// Begins the next objective directly, with no cutscene.
    /// </summary>
    private static void ApproachArcticLvl_01_01_End()
    {
        BeginObjective(QuestObjective.APPROACH_ARCTIC_LVL_01_02);
    }

    private static void ApproachArcticLvl_01_02_Begin(QuestObjective previousObjective = QuestObjective.NOTHING)
    { 
    }

    /// <summary>
    /// Plays ApproachArcticLvl_01_02. Its callback begins ENTER_ARCTIC_LVL_02.
    /// </summary>
    private static void ApproachArcticLvl_01_02_End()
    {
        CutSceneManager.GetInstance().PlayCutScene("ApproachArcticLvl_01_02", ApproachArcticLvl_01_02_OnCutSceneEnd);
    }

    static void ApproachArcticLvl_01_02_OnCutSceneEnd()
    {
        BeginObjective(QuestObjective.ENTER_ARCTIC_LVL_02);
    }

    private static void EnterArcticLvl_02_Begin(QuestObjective previousObjective = QuestObjective.NOTHING)
    { 
    }

    /// <summary>
    /// Plays EnterArcticLvl_02. Its callback begins APPROACH_ARCTIC_LVL_02_01.
    /// </summary>
    private static void EnterArcticLvl_02_End()
    {
        CutSceneManager.GetInstance().PlayCutScene("EnterArcticLvl_02", EnterArcticLvl_02_OnCutsceneEnd);
    }

    static void EnterArcticLvl_02_OnCutsceneEnd()
    {
        BeginObjective(QuestObjective.APPROACH_ARCTIC_LVL_02_01);
    }

    private static void ApproachArcticLvl_02_01_Begin(QuestObjective previousObjective = QuestObjective.NOTHING)
    { 
    }

    /// <summary>
    /// Plays ApproachArcticLvl_02_01. Its callback begins APPROACH_ARCTIC_LVL_02_02.
    /// </summary>
    private static void ApproachArcticLvl_02_01_End()
    {
        CutSceneManager.GetInstance().PlayCutScene("ApproachArcticLvl_02_01", ApproachArcticLvl_02_01_OnCutsceneEnd);
    }

    private static void ApproachArcticLvl_02_01_OnCutsceneEnd()
    {
        BeginObjective(QuestObjective.APPROACH_ARCTIC_LVL_02_02);
    }

    private static void ApproachArcticLvl_02_02_Begin(QuestObjective previousObjective = QuestObjective.NOTHING)
    { 
    }

    /// <summary>
    /// Plays ApproachArcticLvl_02_02. Its callback begins ENTER_ARCTIC_LVL_03.
    /// </summary>
    private static void ApproachArcticLvl_02_02_End()
    {
        CutSceneManager.GetInstance().PlayCutScene("ApproachArcticLvl_02_02", ApproachArcticLvl_02_02_OnCutsceneEnd);
    }

    private static void ApproachArcticLvl_02_02_OnCutsceneEnd()
    {
        BeginObjective(QuestObjective.ENTER_ARCTIC_LVL_03);
    }

    private static void EnterArcticLvl_03_Begin(QuestObjective previousObjective = QuestObjective.NOTHING)
    { 
    }

    /// <summary>
    /// Plays EnterArcticLvl_03 with no callback, so no further objective is begun from here.
    /// </summary>
    private static void EnterArcticLvl_03_End()
    { 
        CutSceneManager.GetInstance().PlayCutScene("EnterArcticLvl_03");
    }

    /// <summary>
    /// This and every handler down to InteractWithForge_End are empty.
    /// </summary>
    static void ContinueOrTalkToBlacksmith_Begin(QuestObjective previousObjective = QuestObjective.NOTHING)
    { 
    }

    static void ContinueOrTalkToBlacksmith_End()
    { 
    }

    private static void ApproachArcticLvl_03_01_Begin(QuestObjective previousObjective = QuestObjective.NOTHING)
    {
    }

    private static void ApproachArcticLvl_03_01_End()
    { 
    }

    private static void ApproachArcticLvl_03_02_Begin(QuestObjective previousObjective = QuestObjective.NOTHING)
    { 
    }

    private static void ApproachArcticLvl_03_02_End()
    {
    }

    private static void DefendTheBlacksmith_Begin(QuestObjective previousObjective = QuestObjective.NOTHING)
    { 
    }

    private static void DefendTheBlacksmith_End()
    { 
    }

    private static void TalkToBlacksmith_04_Begin(QuestObjective previousObjective = QuestObjective.NOTHING)
    { 
    }

    private static void TalkToBlacksmith_04_End()
    {
    }

    private static void ApproachArcticLvl_03_03_Begin(QuestObjective previousObjective = QuestObjective.NOTHING)
    { 
    }

    private static void ApproachArcticLvl_03_03_End()
    {
    }

    private static void ApproachArcticLvl_03_04_Begin(QuestObjective previousObjective = QuestObjective.NOTHING)
    { 
    }

    private static void ApproachArcticLvl_03_04_End()
    {
    }

    private static void EnterArcticLvl_04_Begin(QuestObjective previousObjective = QuestObjective.NOTHING)
    {
    }

    private static void EnterArcticLvl_04_End()
    { 
    }

    private static void ApproachArcticBoss_Begin(QuestObjective previousObjective = QuestObjective.NOTHING)
    { 
    }

    private static void ApproachArcticBoss_End()
    {
    }

    private static void KillArcticBoss_Begin(QuestObjective previousObjective = QuestObjective.NOTHING)
    { 
    }

    private static void KillArcticBoss_End()
    {
    }

    private static void InteractWithForge_Begin(QuestObjective previousObjective = QuestObjective.NOTHING)
    { 
    }

    private static void InteractWithForge_End()
    {
    }

    #endregion

    /// <summary>
    /// Same structure as EndGame_1_Begin, but with its own checkpoint and different difficulty
    /// rules. A NORMAL win sets HARD unless the player already reached VERY_HARD; a HARD win always
    /// sets VERY_HARD. Example: after a NORMAL win, NORMAL becomes HARD, HARD stays HARD, and
    /// VERY_HARD stays VERY_HARD.
    /// </summary>
    public static void EndGame_2_Begin(QuestObjective previousObjective = QuestObjective.NOTHING)
    {
        SaveQuestCheckpoint(QuestObjective.END_GAME_2);
        Dictionary<string, string> parameters = new Dictionary<string, string>();
        
        switch (Constants.gameDifficulty)
        {
            case Constants.Difficulty.NORMAL:
                SetCurrentQuestText(Localization.instance.Get("questPrompt76a"), false, false);
                if (ActorManager.Player.highestDifficulty != Constants.Difficulty.VERY_HARD)
                {
                    ActorManager.Player.highestDifficulty = Constants.Difficulty.HARD;
                }

                parameters.Add("difficulty", "normal");
                FlurryAndroid.logEvent("game_Finished", parameters);
                break;
            case Constants.Difficulty.HARD:
                SetCurrentQuestText(Localization.instance.Get("questPrompt76b"), false, false);
                ActorManager.Player.highestDifficulty = Constants.Difficulty.VERY_HARD;

                parameters.Add("difficulty", "hard");
                FlurryAndroid.logEvent("game_Finished", parameters);
                break;
            case Constants.Difficulty.VERY_HARD:
                SetCurrentQuestText(Localization.instance.Get("questPrompt76c"), false, false);

                parameters.Add("difficulty", "veryHard");
                FlurryAndroid.logEvent("game_Finished", parameters);
                break;
        }
    }

    public static void EndGame_2_End()
    {
    }
}
