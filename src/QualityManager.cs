/*
 * Applies per-scene asset-quality lists at one of two resolutions, or replaces them all with null
 * variants. Initialize reads GameManager.Quality, choosing the _HD prefab set for HighRez and the
 * _SD set for any other value. It then applies lists in a fixed order: the global list, equipment
 * and drops, a region list picked by the first Constants map test that returns true, and for
 * Jungle, Desert, Cave and Arctic a per-level list picked by Application.loadedLevel. Each list is
 * loaded as a Resources prefab and applied through Quality_AssetList.InitializeAssets(true).
 * SetAllTexturesNull applies the _Null variants and then asks Unity to unload assets that are no
 * longer referenced.
 */
using UnityEngine;

/// <summary>
/// Holds no state of its own: every call reloads each prefab by path, so the result depends only on
/// GameManager.Quality and the scene tests at the moment of the call.
/// </summary>
public static class QualityManager {
    /// <summary>
    /// Precondition: every path reached must name a prefab under a Resources folder that carries a
    /// Quality_AssetList component. Resources.Load returns null for an unknown path, and the cast
    /// and GetComponent chain then throws, which stops any lists later in the sequence from being
    /// applied.
    /// </summary>
    public static void Initialize() {
        // Only the exact HighRez value selects the HD set. Every other quality level, including
        // any added later, falls through to the SD branch.
        if (GameManager.Quality == GameManager.QualityLevel.HighRez) {
            ((GameObject)Resources.Load("Quality/Global/GlobalQuality_HD")).GetComponent<Quality_AssetList>().InitializeAssets(true);
            ((GameObject)Resources.Load("Quality/EquipmentAndDrops/EquipmentAndDropsQuality_HD")).GetComponent<Quality_AssetList>().InitializeAssets(true);
            // The map tests run in this order and only the first match applies, so a scene that
            // passes two tests gets the earlier region. If none match, only the global and
            // equipment lists are applied. DRift has a single region list. Arena and PvP arena
            // apply the same three lists in the same order: JungleQuality, ArenaQuality, then
            // JungleQuality_04, so the level-04 jungle list is applied last.
            if (Constants.IsTownMap()) {
                ((GameObject)Resources.Load("Quality/Town/TownQuality_HD")).GetComponent<Quality_AssetList>().InitializeAssets(true);
            } else if (Constants.IsJungleMap()) {
                ((GameObject)Resources.Load("Quality/Jungle/JungleQuality_HD")).GetComponent<Quality_AssetList>().InitializeAssets(true);
                // The region base list is applied before this switch, so per-level settings follow
                // the base ones. A level index that matches none of the four cases keeps just the
                // base region list. For example, HighRez on JUNGLE_02 applies four lists:
                // GlobalQuality_HD, EquipmentAndDropsQuality_HD, JungleQuality_HD, then
                // JungleQuality_02_HD.
                switch (Application.loadedLevel) {
                    // The case labels must be compile-time constants, so JUNGLE_01 to JUNGLE_04
                    // are const values compared against the build index returned by
                    // Application.loadedLevel.
                    case Constants.JUNGLE_01:
                        ((GameObject)Resources.Load("Quality/Jungle/JungleQuality_01_HD")).GetComponent<Quality_AssetList>().InitializeAssets(true);
                        break;
                    case Constants.JUNGLE_02:
                        ((GameObject)Resources.Load("Quality/Jungle/JungleQuality_02_HD")).GetComponent<Quality_AssetList>().InitializeAssets(true);
                        break;
                    case Constants.JUNGLE_03:
                        ((GameObject)Resources.Load("Quality/Jungle/JungleQuality_03_HD")).GetComponent<Quality_AssetList>().InitializeAssets(true);
                        break;
                    case Constants.JUNGLE_04:
                        ((GameObject)Resources.Load("Quality/Jungle/JungleQuality_04_HD")).GetComponent<Quality_AssetList>().InitializeAssets(true);
                        break;
                }
            } else if (Constants.IsDesertMap()) {
                ((GameObject)Resources.Load("Quality/Desert/DesertQuality_HD")).GetComponent<Quality_AssetList>().InitializeAssets(true);
                // Same pattern as Jungle: the DesertQuality base list first, then at most one of
                // the four per-level desert lists chosen by build index.
                switch (Application.loadedLevel) {
                    case Constants.DESERT_01:
                        ((GameObject)Resources.Load("Quality/Desert/DesertQuality_01_HD")).GetComponent<Quality_AssetList>().InitializeAssets(true);
                        break;
                    case Constants.DESERT_02:
                        ((GameObject)Resources.Load("Quality/Desert/DesertQuality_02_HD")).GetComponent<Quality_AssetList>().InitializeAssets(true);
                        break;
                    case Constants.DESERT_03:
                        ((GameObject)Resources.Load("Quality/Desert/DesertQuality_03_HD")).GetComponent<Quality_AssetList>().InitializeAssets(true);
                        break;
                    case Constants.DESERT_04:
                        ((GameObject)Resources.Load("Quality/Desert/DesertQuality_04_HD")).GetComponent<Quality_AssetList>().InitializeAssets(true);
                        break;
                }
            } else if (Constants.IsCaveMap()) {
                ((GameObject)Resources.Load("Quality/Cave/CaveQuality_HD")).GetComponent<Quality_AssetList>().InitializeAssets(true);
                // Same pattern again for Cave. For example, CAVE_04 at HighRez ends with
                // CaveQuality_HD followed by CaveQuality_04_HD.
                switch (Application.loadedLevel) {
                    case Constants.CAVE_01:
                        ((GameObject)Resources.Load("Quality/Cave/CaveQuality_01_HD")).GetComponent<Quality_AssetList>().InitializeAssets(true);
                        break;
                    case Constants.CAVE_02:
                        ((GameObject)Resources.Load("Quality/Cave/CaveQuality_02_HD")).GetComponent<Quality_AssetList>().InitializeAssets(true);
                        break;
                    case Constants.CAVE_03:
                        ((GameObject)Resources.Load("Quality/Cave/CaveQuality_03_HD")).GetComponent<Quality_AssetList>().InitializeAssets(true);
                        break;
                    case Constants.CAVE_04:
                        ((GameObject)Resources.Load("Quality/Cave/CaveQuality_04_HD")).GetComponent<Quality_AssetList>().InitializeAssets(true);
                        break;
                }
            } else if (Constants.IsDimensionalRiftMap()) {
                ((GameObject)Resources.Load("Quality/DRift/DRiftQuality_HD")).GetComponent<Quality_AssetList>().InitializeAssets(true);
            } else if (Constants.IsArcticMap()) {
                ((GameObject)Resources.Load("Quality/Arctic/ArcticQuality_HD")).GetComponent<Quality_AssetList>().InitializeAssets(true);
                // The Arctic per-level prefabs are named Arctic_0N_HD and leave out the word
                // Quality used by the other regions, so a rename here must match the asset names
                // exactly.
                switch (Application.loadedLevel) {
                    case Constants.ARCTIC_01:
                        ((GameObject)Resources.Load("Quality/Arctic/Arctic_01_HD")).GetComponent<Quality_AssetList>().InitializeAssets(true);
                        break;
                    case Constants.ARCTIC_02:
                        ((GameObject)Resources.Load("Quality/Arctic/Arctic_02_HD")).GetComponent<Quality_AssetList>().InitializeAssets(true);
                        break;
                    case Constants.ARCTIC_03:
                        ((GameObject)Resources.Load("Quality/Arctic/Arctic_03_HD")).GetComponent<Quality_AssetList>().InitializeAssets(true);
                        break;
                    case Constants.ARCTIC_04:
                        ((GameObject)Resources.Load("Quality/Arctic/Arctic_04_HD")).GetComponent<Quality_AssetList>().InitializeAssets(true);
                        break;
                }
            } else if (Constants.IsArenaMap()) {
                ((GameObject)Resources.Load("Quality/Jungle/JungleQuality_HD")).GetComponent<Quality_AssetList>().InitializeAssets(true);
                ((GameObject)Resources.Load("Quality/Arena/ArenaQuality_HD")).GetComponent<Quality_AssetList>().InitializeAssets(true);
                ((GameObject)Resources.Load("Quality/Jungle/JungleQuality_04_HD")).GetComponent<Quality_AssetList>().InitializeAssets(true);
            } else if (Constants.IsPvPArenaMap()) {
                ((GameObject)Resources.Load("Quality/Jungle/JungleQuality_HD")).GetComponent<Quality_AssetList>().InitializeAssets(true);
                ((GameObject)Resources.Load("Quality/Arena/ArenaQuality_HD")).GetComponent<Quality_AssetList>().InitializeAssets(true);
                ((GameObject)Resources.Load("Quality/Jungle/JungleQuality_04_HD")).GetComponent<Quality_AssetList>().InitializeAssets(true);
            }
        } else {
            ((GameObject)Resources.Load("Quality/Global/GlobalQuality_SD")).GetComponent<Quality_AssetList>().InitializeAssets(true);
            ((GameObject)Resources.Load("Quality/EquipmentAndDrops/EquipmentAndDropsQuality_SD")).GetComponent<Quality_AssetList>().InitializeAssets(true);
            // This branch mirrors the HD branch path for path, with _SD in place of _HD. A new
            // region or level therefore needs an entry in both branches. For example, any
            // non-HighRez quality on CAVE_03 applies GlobalQuality_SD,
            // EquipmentAndDropsQuality_SD, CaveQuality_SD, then CaveQuality_03_SD.
            if (Constants.IsTownMap()) {
                ((GameObject)Resources.Load("Quality/Town/TownQuality_SD")).GetComponent<Quality_AssetList>().InitializeAssets(true);
            } else if (Constants.IsJungleMap()) {
                ((GameObject)Resources.Load("Quality/Jungle/JungleQuality_SD")).GetComponent<Quality_AssetList>().InitializeAssets(true);
                // As in HD, the JungleQuality_SD base list is applied before the level-specific
                // one. Unmatched levels keep only the base list.
                switch (Application.loadedLevel) {
                    case Constants.JUNGLE_01:
                        ((GameObject)Resources.Load("Quality/Jungle/JungleQuality_01_SD")).GetComponent<Quality_AssetList>().InitializeAssets(true);
                        break;
                    case Constants.JUNGLE_02:
                        ((GameObject)Resources.Load("Quality/Jungle/JungleQuality_02_SD")).GetComponent<Quality_AssetList>().InitializeAssets(true);
                        break;
                    case Constants.JUNGLE_03:
                        ((GameObject)Resources.Load("Quality/Jungle/JungleQuality_03_SD")).GetComponent<Quality_AssetList>().InitializeAssets(true);
                        break;
                    case Constants.JUNGLE_04:
                        ((GameObject)Resources.Load("Quality/Jungle/JungleQuality_04_SD")).GetComponent<Quality_AssetList>().InitializeAssets(true);
                        break;
                }
            } else if (Constants.IsDesertMap()) {
                ((GameObject)Resources.Load("Quality/Desert/DesertQuality_SD")).GetComponent<Quality_AssetList>().InitializeAssets(true);
                // Desert SD lists follow the same base-then-level order as the HD desert block.
                switch (Application.loadedLevel) {
                    case Constants.DESERT_01:
                        ((GameObject)Resources.Load("Quality/Desert/DesertQuality_01_SD")).GetComponent<Quality_AssetList>().InitializeAssets(true);
                        break;
                    case Constants.DESERT_02:
                        ((GameObject)Resources.Load("Quality/Desert/DesertQuality_02_SD")).GetComponent<Quality_AssetList>().InitializeAssets(true);
                        break;
                    case Constants.DESERT_03:
                        ((GameObject)Resources.Load("Quality/Desert/DesertQuality_03_SD")).GetComponent<Quality_AssetList>().InitializeAssets(true);
                        break;
                    case Constants.DESERT_04:
                        ((GameObject)Resources.Load("Quality/Desert/DesertQuality_04_SD")).GetComponent<Quality_AssetList>().InitializeAssets(true);
                        break;
                }
            } else if (Constants.IsCaveMap()) {
                ((GameObject)Resources.Load("Quality/Cave/CaveQuality_SD")).GetComponent<Quality_AssetList>().InitializeAssets(true);
                // Cave SD lists follow the same base-then-level order as the HD cave block.
                switch (Application.loadedLevel) {
                    case Constants.CAVE_01:
                        ((GameObject)Resources.Load("Quality/Cave/CaveQuality_01_SD")).GetComponent<Quality_AssetList>().InitializeAssets(true);
                        break;
                    case Constants.CAVE_02:
                        ((GameObject)Resources.Load("Quality/Cave/CaveQuality_02_SD")).GetComponent<Quality_AssetList>().InitializeAssets(true);
                        break;
                    case Constants.CAVE_03:
                        ((GameObject)Resources.Load("Quality/Cave/CaveQuality_03_SD")).GetComponent<Quality_AssetList>().InitializeAssets(true);
                        break;
                    case Constants.CAVE_04:
                        ((GameObject)Resources.Load("Quality/Cave/CaveQuality_04_SD")).GetComponent<Quality_AssetList>().InitializeAssets(true);
                        break;
                }
            } else if (Constants.IsDimensionalRiftMap()) {
                ((GameObject)Resources.Load("Quality/DRift/DRiftQuality_SD")).GetComponent<Quality_AssetList>().InitializeAssets(true);
            } else if (Constants.IsArcticMap()) {
                ((GameObject)Resources.Load("Quality/Arctic/ArcticQuality_SD")).GetComponent<Quality_AssetList>().InitializeAssets(true);
                // The Arctic SD per-level names also leave out Quality, matching the HD naming.
                switch (Application.loadedLevel) {
                    case Constants.ARCTIC_01:
                        ((GameObject)Resources.Load("Quality/Arctic/Arctic_01_SD")).GetComponent<Quality_AssetList>().InitializeAssets(true);
                        break;
                    case Constants.ARCTIC_02:
                        ((GameObject)Resources.Load("Quality/Arctic/Arctic_02_SD")).GetComponent<Quality_AssetList>().InitializeAssets(true);
                        break;
                    case Constants.ARCTIC_03:
                        ((GameObject)Resources.Load("Quality/Arctic/Arctic_03_SD")).GetComponent<Quality_AssetList>().InitializeAssets(true);
                        break;
                    case Constants.ARCTIC_04:
                        ((GameObject)Resources.Load("Quality/Arctic/Arctic_04_SD")).GetComponent<Quality_AssetList>().InitializeAssets(true);
                        break;
                }
            } else if (Constants.IsArenaMap()) {
                ((GameObject)Resources.Load("Quality/Jungle/JungleQuality_SD")).GetComponent<Quality_AssetList>().InitializeAssets(true);
                ((GameObject)Resources.Load("Quality/Arena/ArenaQuality_SD")).GetComponent<Quality_AssetList>().InitializeAssets(true);
                ((GameObject)Resources.Load("Quality/Jungle/JungleQuality_04_SD")).GetComponent<Quality_AssetList>().InitializeAssets(true);
            } else if (Constants.IsPvPArenaMap()) {
                ((GameObject)Resources.Load("Quality/Jungle/JungleQuality_SD")).GetComponent<Quality_AssetList>().InitializeAssets(true);
                ((GameObject)Resources.Load("Quality/Arena/ArenaQuality_SD")).GetComponent<Quality_AssetList>().InitializeAssets(true);
                ((GameObject)Resources.Load("Quality/Jungle/JungleQuality_04_SD")).GetComponent<Quality_AssetList>().InitializeAssets(true);
            }
        }
    }

    /// <summary>
    /// Applies nine _Null lists in one pass, whatever the current quality or scene, and does not
    /// check GameManager.Quality or the Constants map tests. It includes two MainScene lists that
    /// Initialize never applies. Calling Initialize afterward restores only the lists that the
    /// current scene selects.
    /// </summary>
    public static void SetAllTexturesNull() {
        ((GameObject)Resources.Load("Quality/Global/GlobalQuality_Null")).GetComponent<Quality_AssetList>().InitializeAssets(true);
        ((GameObject)Resources.Load("Quality/MainScene/MainSceneQuality_Null")).GetComponent<Quality_AssetList>().InitializeAssets(true);
        ((GameObject)Resources.Load("Quality/MainScene/MainSceneQuality_Atlases_Null")).GetComponent<Quality_AssetList>().InitializeAssets(true);
        ((GameObject)Resources.Load("Quality/EquipmentAndDrops/EquipmentAndDropsQuality_Null")).GetComponent<Quality_AssetList>().InitializeAssets(true);
        ((GameObject)Resources.Load("Quality/Town/TownQuality_Null")).GetComponent<Quality_AssetList>().InitializeAssets(true);
        ((GameObject)Resources.Load("Quality/Jungle/JungleQuality_Null")).GetComponent<Quality_AssetList>().InitializeAssets(true);
        ((GameObject)Resources.Load("Quality/Desert/DesertQuality_Null")).GetComponent<Quality_AssetList>().InitializeAssets(true);
        ((GameObject)Resources.Load("Quality/Cave/CaveQuality_Null")).GetComponent<Quality_AssetList>().InitializeAssets(true);
        ((GameObject)Resources.Load("Quality/DRift/DRiftQuality_Null")).GetComponent<Quality_AssetList>().InitializeAssets(true);
        // Runs last so that assets the lists above no longer reference can be released. The
        // returned AsyncOperation is not awaited, so the unload completes later rather than before
        // this method returns.
        Resources.UnloadUnusedAssets();
    }
}
