/*
 * Adds a legendary affix to a held item and maps it to a legendary ability object, which is driven
 * by player events while the item is equipped. Both construction and deserialization build the
 * ability only after the affix is known. OnEquip subscribes handlers and builds a fresh ability,
 * and OnUnequip removes the same handlers. Shields fire the ability when the player blocks an
 * attack, other kinds when the player inflicts damage, each with a fixed base chance per kind, and
 * a player spawn resets the ability's cooldown.
 */
using UnityEngine;
using System.Runtime.Serialization;

/// <summary>
/// Variant of InvHeldEquipmentItem, representing a legendary
/// reward, one that can be either of the above types and have a legendary ability
/// </summary>
[System.Serializable]
public class InvHeldEquipmentItem_Legendary : InvHeldEquipmentItem, ISerializable
{
    /// <summary>
    /// Saved as its int value under the "legendaryAffix" key, so renumbering the enum changes how
    /// saved items decode.
    /// </summary>
    public LootManager.LegendaryAffix legendaryAffix;

    /// <summary>
    /// Not serialized; rebuilt from legendaryAffix. Stays null if the affix matches no case.
    /// </summary>
    private BaseLegendaryAbility _legendaryAbility;


    /// <summary>
    /// Construct an item of the given type, item level, and quality
    /// </summary>
    /// <param name="heldType"></param>
    /// <param name="iLvl"></param>
    /// <param name="quality"></param>
    public InvHeldEquipmentItem_Legendary(LootManager.LegendaryAffix legendaryAffix, HeldItemType heldType, int iLvl, LootManager.ItemQuality quality, int tier)
        : base(heldType, iLvl, quality, tier)
    {
        // The base constructor has already rolled attack speed. The affix must be assigned before
        // InitializeLegendaryAbility, whose switch reads it.
        this.legendaryAffix = legendaryAffix;

        InitializeLegendaryAbility();
    }
    

    public InvHeldEquipmentItem_Legendary(SerializationInfo info, StreamingContext context)
    {
        // Runs this class's override, which restores the base fields and then the affix, so the
        // ability is built from the restored affix.
        SetObjectData(info, context);

        InitializeLegendaryAbility();
    }

    void ISerializable.GetObjectData(SerializationInfo info, StreamingContext context)
    {
        GetObjectData(info);
    }

    protected override void SetObjectData(SerializationInfo info, StreamingContext context)
    {
        base.SetObjectData(info, context);
        this.legendaryAffix = (LootManager.LegendaryAffix)info.GetInt32("legendaryAffix");
        // base.SetObjectData already generated a name before the affix was read. Regenerating it
        // here lets the name reflect the restored affix.
        name = LootManager.GenerateName(this, itemLevel);
    }

    protected override void GetObjectData(SerializationInfo info)
    {
        base.GetObjectData(info);
        info.AddValue("legendaryAffix", (int)this.legendaryAffix);
    }


    private void InitializeLegendaryAbility()
    {
        // An affix without a case leaves _legendaryAbility unchanged: null for a fresh item,
        // otherwise the previous instance.
        switch (legendaryAffix)
        {
            case (LootManager.LegendaryAffix.Arctic):
                _legendaryAbility = new LegendaryAbility_Arctic();
                break;
            case (LootManager.LegendaryAffix.Destroyer):
                _legendaryAbility = new LegendaryAbility_Destroyer();
                break;
            case (LootManager.LegendaryAffix.Fissure):
                _legendaryAbility = new LegendaryAbility_Fissure();
                break;
            case (LootManager.LegendaryAffix.Frenzy):
                _legendaryAbility = new LegendaryAbility_Frenzy();
                break;
            case (LootManager.LegendaryAffix.Juggernaut):
                _legendaryAbility = new LegendaryAbility_Juggernaut();
                break;
            case (LootManager.LegendaryAffix.Remedy):
                _legendaryAbility = new LegendaryAbility_Remedy();
                break;
            case (LootManager.LegendaryAffix.Scathe):
                _legendaryAbility = new LegendaryAbility_Scathe();
                break;
            case (LootManager.LegendaryAffix.Spark):
                _legendaryAbility = new LegendaryAbility_Spark();
                break;
            case (LootManager.LegendaryAffix.Spiral):
                _legendaryAbility = new LegendaryAbility_Spiral();
                break;
            case (LootManager.LegendaryAffix.Split):
                _legendaryAbility = new LegendaryAbility_Split();
                break;
            case (LootManager.LegendaryAffix.Thrash):
                _legendaryAbility = new LegendaryAbility_Thrash();
                break;
            case (LootManager.LegendaryAffix.Torrent):
                _legendaryAbility = new LegendaryAbility_Torrent();
                break;
            case (LootManager.LegendaryAffix.Tumult):
                _legendaryAbility = new LegendaryAbility_Tumult();
                break;
            case (LootManager.LegendaryAffix.Twister):
                _legendaryAbility = new LegendaryAbility_Twister();
                break;
            case (LootManager.LegendaryAffix.Undying):
                _legendaryAbility = new LegendaryAbility_Undying();
                break;
        }
    }

    public void OnEquip()
    {
        // Event += appends a handler, so each OnEquip should be paired with one OnUnequip, or the
        // handlers fire once per subscription.
        if (this.heldType == HeldItemType.SHIELD) //On shield equip, attach to block event instead of damage event
        {
            ActorManager.Player.onAttackBlockedEvent += OnAttackBlocked;
        }
        else
        {
            ActorManager.Player.onDamageInflictedEvent += OnEnemyHit;
        }
        ActorManager.Player.onPlayerSpawnEvent += OnPlayerSpawn;
        // Replaces the ability with a new instance, dropping any state the old one held, such as
        // its cooldown.
        InitializeLegendaryAbility();
    }

    public void OnUnequip()
    {
        // The branch must match the one taken in OnEquip. Both read heldType, so changing heldType
        // while equipped would remove a handler from the wrong event.
        if (this.heldType == HeldItemType.SHIELD)
        {
            ActorManager.Player.onAttackBlockedEvent -= OnAttackBlocked;
        }
        else
        {
            ActorManager.Player.onDamageInflictedEvent -= OnEnemyHit;
        }
        ActorManager.Player.onPlayerSpawnEvent -= OnPlayerSpawn;
    }

    private void OnEnemyHit(CombatActor target, PlayerAbility_Active abilityUsed, ref int dmg, bool isCrit)
    {
        // Only the hit target and the base chance reach the ability; the damage, ability and crit
        // arguments are not passed on.
        if (_legendaryAbility != null)
        {
            _legendaryAbility.Activate(target, this.GetBaseActivateChance());
        }
    }

    private void OnAttackBlocked(Enemy assailant)
    {
        if (_legendaryAbility != null)
        {
            _legendaryAbility.Activate(assailant, this.GetBaseActivateChance());
        }
    }

    private void OnPlayerSpawn()
    {
        if (_legendaryAbility != null)
        {
            // Each player spawn clears the ability's cooldown so it can fire again right away.
            _legendaryAbility.ResetCooldown();
        }
    }

    /// <summary>
    /// Retrieve the base activate chance (before modification by player stats)
    /// Very much a magic number, determined via tweaking and testing
    /// </summary>
    private float GetBaseActivateChance()
    {
        // Base chances are 0.15 for shields, 0.06 for two-handed kinds and 0.03 for one-handed
        // swords and wands.
        if (this.heldType == HeldItemType.SHIELD)
            return .15f;
        else if(this.RequiresTwoHands())
            return .06f;
        else
            return .03f;
    }
}
