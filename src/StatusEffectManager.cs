/*
 * Keeps the buffs and debuffs that are active on each battle actor, grouped under the actor's name
 * in a StatusEffectContainer, and drives them from a Tick call made from outside. Every AddBuff
 * and AddDebuff overload only queues an effect. Tick first advances or drops the active effects,
 * then handles actor removals queued by RemoveAffectedActor, and only then drains the queues
 * through AddDebuff_Internal and AddBuff_Internal, where duplicates are resolved against the
 * effects already running. Most removal calls just set IsFinished and leave the list removal to
 * the next Tick. Initialize must run before any Add or remove call, because every collection stays
 * null until then.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

    //singleton that handles buffs and debuffs affecting battle actors
    public class StatusEffectManager : MonoBehaviour
    {
        /// <summary>
        /// Set lazily by GetInstance and cleared on quit. Unity's overloaded null test on it also
        /// treats a destroyed component as missing.
        /// </summary>
        private static StatusEffectManager _instance = null;
        /// <summary>
        /// Active effects per actor, keyed by the actor-name string. Stays null until Initialize,
        /// and while it is null or empty Tick skips its whole first phase.
        /// </summary>
        private Dictionary<string, StatusEffectContainer> _affectedActors = null;
        /// <summary>
        /// Debuffs created since the last Tick that wait to be applied. AddDebuff(Debuff) prunes
        /// same-name entries for the same actor, while the typed overloads append straight to it.
        /// </summary>
        private List<Debuff> _debuffsToAdd = null;
        /// <summary>
        /// Buff counterpart of _debuffsToAdd, drained after the debuffs in each Tick.
        /// </summary>
        private List<Buff> _buffsToAdd = null;

        /// <summary>
        /// Actor names queued by RemoveAffectedActor. Their containers are dropped in Tick once the
        /// enumeration of _affectedActors has finished.
        /// </summary>
        private List<string> _actorsToRemove = null;

        //creates the singleton instance
        public static StatusEffectManager GetInstance()
        {
            // A component found or created here has not been through Initialize, so a caller still
            // has to call it before queuing effects.
            if (!_instance)
            {
                // Reuses a manager that is already in the scene before falling back to a new
                // GameObject.
                _instance = (StatusEffectManager)(FindObjectOfType(typeof(StatusEffectManager)));
                if (!_instance)
                {
                    // Only reached when the scene holds no StatusEffectManager at all.
                    _instance = new GameObject("StatusEffectManager").AddComponent<StatusEffectManager>();
                }
            }
            return _instance;
        }

        /// <summary>
        /// Clears the static reference so that a later GetInstance call searches the scene again
        /// instead of returning this component.
        /// </summary>
        void OnApplicationQuit()
        {
            _instance = null;
        }

        /// <summary>
        /// Replaces every collection with an empty one. Calling it again discards all containers
        /// and queued effects without flagging any effect as finished or destroying any particle.
        /// </summary>
        public void Initialize()
        {
            // Must be created before the queues are drained, because AddDebuff_Internal and
            // AddBuff_Internal index into it without a null check.
            _affectedActors = new Dictionary<string, StatusEffectContainer>();
            _debuffsToAdd = new List<Debuff>();
            _buffsToAdd = new List<Buff>();
            _actorsToRemove = new List<string>();
        }


        /// <summary>
        /// Runs one status pass in a fixed order: tick or drop the active effects, process queued
        /// actor removals, then apply the queued debuffs and buffs. An effect queued before this
        /// call becomes active at the end of it but gets its first Tick only on the following call.
        /// </summary>
        public void Tick(float deltaTime)
        {
            // Guards against a Tick before Initialize. The queue drains further down carry their
            // own null checks.
            if (_affectedActors != null && _affectedActors.Count > 0)
            {
                // Inside this foreach only the lists within each container change, never the
                // dictionary itself, so the enumeration stays valid.
                foreach (KeyValuePair<string, StatusEffectContainer> element in _affectedActors)
                {
                    if (element.Value._activeBuffs.Count > 0)
                    {
                        // Walks from the end so that RemoveAt only shifts entries already visited.
                        // With three buffs where index 1 is finished: index 2 ticks, index 1 is
                        // removed, and the old index 0 is still reached.
                        for (int j = element.Value._activeBuffs.Count - 1; j > -1; j--)
                        {
                            // An effect flagged IsFinished since the previous pass is dropped here
                            // without being ticked again.
                            if (element.Value._activeBuffs[j].IsFinished)
                            {
                                element.Value._activeBuffs.RemoveAt(j);
                            }
                            else
                            {
                                element.Value._activeBuffs[j].Tick(deltaTime);
                            }
                        }
                    }
                    // The same end-to-start pass for debuffs, run after the same actor's buffs.
                    if (element.Value._activeDebuffs.Count > 0)
                    {
                        for (int j = element.Value._activeDebuffs.Count - 1; j > -1; j--)
                        {
                            if (element.Value._activeDebuffs[j].IsFinished)
                            {
                                element.Value._activeDebuffs.RemoveAt(j);
                            }
                            else
                            {
                                element.Value._activeDebuffs[j].Tick(deltaTime);
                            }
                        }
                    }
                }

                //remove status effects from any actors that requested it (can't be done in the loop above because it can't modify the collection while it's being enumerated without causing problems)
                if (_actorsToRemove.Count > 0)
                {
                    // RemoveAffectedActor only queues names that already have a container, so this
                    // queue does not fill while the dictionary is empty.
                    for (int a = 0; a < _actorsToRemove.Count; a++)
                    {
                        StatusEffectContainer toClear = null;
                        // A name queued twice is found only the first time. Later entries get null
                        // from TryGetValue and are skipped.
                        _affectedActors.TryGetValue(_actorsToRemove[a], out toClear);
                        if (toClear != null)
                        {
                            // Flags and empties both lists before the container is dropped, so any
                            // effect object still referenced elsewhere reads as finished.
                            RemoveAllStatusEffects(toClear);
                            toClear = null;
                            // Debuffs or buffs still queued for this actor are applied below in
                            // this same Tick and recreate its container, unless by then the actor
                            // is null or IsDead reports true.
                            _affectedActors.Remove(_actorsToRemove[a]);
                        }
                    }
                    _actorsToRemove.Clear();
                }
            }

            //add the buffs and debuffs that were queued since the last tick
            if (_debuffsToAdd != null && _debuffsToAdd.Count > 0)
            {
                // Each queued debuff goes through the duplicate rules in AddDebuff_Internal in
                // queue order. Of two queued debuffs of the same type, the later one is checked
                // against the earlier one, which is already active by then.
                for (int a = 0; a < _debuffsToAdd.Count; a++)
                    AddDebuff_Internal(_debuffsToAdd[a]);
                // Cleared only after the loop has applied every entry.
                _debuffsToAdd.Clear();
            }

            // Buffs are applied after debuffs, so within one Tick each buff's OnAdd runs after the
            // OnAdd of every queued debuff.
            if (_buffsToAdd != null && _buffsToAdd.Count > 0)
            {
                for (int a = 0; a < _buffsToAdd.Count; a++)
                    AddBuff_Internal(_buffsToAdd[a]);
                _buffsToAdd.Clear();
            }
        }


        //debuff control functions

        public Debuff AddDebuff(CombatActor target, Debuff.DebuffType debuffType, string particleReference = null, Transform particleParent = null)
        {
            //no assailant so not a rootsource
            if (target is PlayerActor && Constants.playerIsImmortal)
                return null;

            // Returns null with nothing queued in three cases: the target is a PlayerActor while
            // Constants.playerIsImmortal is set, the target is immune (SLOW, STUN), or the type
            // has no case. Otherwise it returns the queued debuff. Its OnAdd has not run yet, and
            // AddDebuff_Internal may still discard it.
            Debuff toAdd = null;
            switch (debuffType)
            {
                case Debuff.DebuffType.ARMOR:
                    toAdd = new Debuff_Armor(target, particleReference, particleParent);
                    break;
                case Debuff.DebuffType.ATTACK_SPEED:
                    toAdd = new Debuff_AttackSpeed(target, particleReference, particleParent);
                    break;
                case Debuff.DebuffType.BLEED:
                    toAdd = new Debuff_Bleed(target, particleReference, particleParent);
                    break;
                case Debuff.DebuffType.POISON:
                    toAdd = new Debuff_Poison(target, particleReference, particleParent);
                    break;
                case Debuff.DebuffType.ROOT:
                    toAdd = new Debuff_Root(target, particleReference, particleParent);
                    break;
                case Debuff.DebuffType.FROZEN:
                    // FROZEN is built without the particle arguments, so particleReference and
                    // particleParent are ignored for it.
                    toAdd = new Debuff_Frozen(target);
                    break;
                case Debuff.DebuffType.SLEEP:
                    toAdd = new Debuff_Sleep(target, particleReference, particleParent);
                    break;
                case Debuff.DebuffType.SLOW:
                    // An immune target gets no debuff and toAdd stays null, so null is returned.
                    // The notification text appears only when Constants.showNotificationsText is
                    // set.
                    if (!target.IsSlowImmune)
                        toAdd = new Debuff_Slow(target, particleReference, particleParent);
                    else if (Constants.showNotificationsText)
                        InterfaceManager.GetInstance().ShowCombatText(ScrollingCombatText.CombatTextType.NOTIFICATION, target, Localization.instance.Get("combatText24"));
                    break;
                case Debuff.DebuffType.STUN:
                    // Same immunity rule as SLOW, keyed on IsStunImmune and shown with a different
                    // localization key.
                    if (!target.IsStunImmune)
                        toAdd = new Debuff_Stun(target, particleReference, particleParent);
                    else if (Constants.showNotificationsText)
                        InterfaceManager.GetInstance().ShowCombatText(ScrollingCombatText.CombatTextType.NOTIFICATION, target, Localization.instance.Get("combatText22"));
                    break;
            }

            // Appended straight to the queue, bypassing the same-name pruning in
            // AddDebuff(Debuff). Two calls before a Tick queue two debuffs, and AddDebuff_Internal
            // settles which ones stay.
            if (toAdd != null)
                _debuffsToAdd.Add(toAdd);

            // The reference points at a queued object. It appears in queries only after the next
            // Tick has applied it.
            return toAdd;
        }

        /// <summary>
        /// Same type mapping, null returns and immunity handling as the overload above, with
        /// duration passed to each constructor.
        /// </summary>
        public Debuff AddDebuff(CombatActor target, Debuff.DebuffType debuffType, float duration, string particleReference = null, Transform particleParent = null)
        {
            //no assailant so not a rootsource
            if (target is PlayerActor && Constants.playerIsImmortal)
                return null;

            Debuff toAdd = null;
            switch (debuffType)
            {
                case Debuff.DebuffType.ARMOR:
                    toAdd = new Debuff_Armor(target, duration, particleReference, particleParent);
                    break;
                case Debuff.DebuffType.ATTACK_SPEED:
                    toAdd = new Debuff_AttackSpeed(target, duration, particleReference, particleParent);
                    break;
                case Debuff.DebuffType.BLEED:
                    toAdd = new Debuff_Bleed(target, duration, particleReference, particleParent);
                    break;
                case Debuff.DebuffType.POISON:
                    toAdd = new Debuff_Poison(target, duration, particleReference, particleParent);
                    break;
                case Debuff.DebuffType.ROOT:
                    toAdd = new Debuff_Root(target, duration, particleReference, particleParent);
                    break;
                case Debuff.DebuffType.FROZEN:
                    toAdd = new Debuff_Frozen(target, duration);
                    break;
                case Debuff.DebuffType.SLEEP:
                    toAdd = new Debuff_Sleep(target, duration, particleReference, particleParent);
                    break;
                case Debuff.DebuffType.SLOW:
                    if (!target.IsSlowImmune)
                        toAdd = new Debuff_Slow(target, duration, particleReference, particleParent);
                    else if (Constants.showNotificationsText)
                        InterfaceManager.GetInstance().ShowCombatText(ScrollingCombatText.CombatTextType.NOTIFICATION, target, Localization.instance.Get("combatText24"));
                    break;
                case Debuff.DebuffType.STUN:
                    if (!target.IsStunImmune)
                        toAdd = new Debuff_Stun(target, duration, particleReference, particleParent);
                    else if (Constants.showNotificationsText)
                        InterfaceManager.GetInstance().ShowCombatText(ScrollingCombatText.CombatTextType.NOTIFICATION, target, Localization.instance.Get("combatText22"));
                    break;
            }

            if (toAdd != null)
                _debuffsToAdd.Add(toAdd);

            // Null here means nothing was queued, for the same reasons as in the overload without
            // duration.
            return toAdd;
        }

        /// <summary>
        /// Of the listed types, only ARMOR, ATTACK_SPEED, SLOW, BLEED and POISON use power, and
        /// only BLEED and POISON receive the assailant. Any type without a case returns null.
        /// </summary>
        public Debuff AddDebuff(CombatActor assailant, CombatActor target, Debuff.DebuffType debuffType, float duration, float power, string particleReference = null, Transform particleParent = null)
        {
            if (target is PlayerActor && Constants.playerIsImmortal)
                return null;

            Debuff toAdd = null;
            switch (debuffType)
            {
                case Debuff.DebuffType.ARMOR:
                    toAdd = new Debuff_Armor(target, duration, power, particleReference, particleParent);
                    break;
                case Debuff.DebuffType.ATTACK_SPEED:
                    toAdd = new Debuff_AttackSpeed(target, duration, power, particleReference, particleParent);
                    break;
                // These four drop assailant and power and go through the duration overload. That
                // overload repeats the immortality check and queues the debuff itself, so its
                // result is returned directly rather than queued a second time below.
                case Debuff.DebuffType.ROOT:
                case Debuff.DebuffType.STUN:
                case Debuff.DebuffType.SLEEP:
                case Debuff.DebuffType.FROZEN:
                    //already queued by the overload
                    return AddDebuff(target, debuffType, duration, particleReference, particleParent);
                case Debuff.DebuffType.SLOW:
                    if (!target.IsSlowImmune)
                        toAdd = new Debuff_Slow(target, duration, power, particleReference, particleParent);
                    else if (Constants.showNotificationsText)
                        InterfaceManager.GetInstance().ShowCombatText(ScrollingCombatText.CombatTextType.NOTIFICATION, target, Localization.instance.Get("combatText24"));
                    break;
                case Debuff.DebuffType.BLEED:
                    // Bleed and poison are the only debuffs built with the assailant as well as
                    // the target.
                    toAdd = new Debuff_Bleed(assailant, target, duration, power, particleReference, particleParent);
                    break;
                case Debuff.DebuffType.POISON:
                    toAdd = new Debuff_Poison(assailant, target, duration, power, particleReference, particleParent);
                    break;
            }

            if (toAdd != null)
                _debuffsToAdd.Add(toAdd);

            // As in the other overloads, the returned debuff is only queued until Tick applies it.
            return toAdd;
            
        }

        /// <summary>
        /// Queues a prebuilt debuff, first pruning a pending one that has the same Name and
        /// AffectedActorName. The search runs from the end, so only the most recent match is
        /// handled: its particle is destroyed and it is removed. If its DuplicateResponse is STACK,
        /// the new debuff first gets one AddToStack call. Here the pending entry's response
        /// decides, not the new one's. A null argument is ignored, and nothing is checked against
        /// the active effects until Tick.
        /// </summary>
        public void AddDebuff(Debuff debuffToAdd)
        {
            if (debuffToAdd != null)
            {
                if (_debuffsToAdd.Count > 0)
                {
                    for (int i = _debuffsToAdd.Count - 1; i > -1; i--)
                    {
                        // Matches on name and actor name only, so a queued debuff of the same type
                        // with another name stays alongside.
                        if (_debuffsToAdd[i].Name == debuffToAdd.Name && _debuffsToAdd[i].AffectedActorName == debuffToAdd.AffectedActorName)
                        {
                            switch (_debuffsToAdd[i].DuplicateResponse)
                            {
                                case StatusEffect.DuplicateEffectResponse.IGNORE:
                                case StatusEffect.DuplicateEffectResponse.REPLACE:
                                case StatusEffect.DuplicateEffectResponse.REPLACE_BY_TYPE:
                                case StatusEffect.DuplicateEffectResponse.REFRESH:
                                    _debuffsToAdd[i].DestroyParticle();
                                    _debuffsToAdd.RemoveAt(i);
                                    break;
                                case StatusEffect.DuplicateEffectResponse.STACK:
                                    // The incoming debuff takes the place of the pending one,
                                    // raised by a single AddToStack call.
                                    debuffToAdd.AddToStack();
                                    _debuffsToAdd[i].DestroyParticle();
                                    _debuffsToAdd.RemoveAt(i);
                                    break;
                            }
                            // Leaves the loop after the first match, so older pending entries with
                            // the same name stay in the queue.
                            break;
                        }
                    }
                }
                // Appended in every non-null case, whether or not a pending entry was removed.
                _debuffsToAdd.Add(debuffToAdd);
            }
        }

        /// <summary>
        /// Applies one queued debuff during Tick. After the dead-actor check it makes sure the
        /// actor has a container, then scans that actor's active debuffs from the end for the same
        /// TypeOfDebuff. The outcome is either appending the debuff and calling OnAdd, or
        /// destroying its particle. Any existing effect it replaces is only flagged IsFinished and
        /// is removed on the next Tick, so until then both appear in queries such as
        /// ActorHasDebuff.
        /// </summary>
        private void AddDebuff_Internal(Debuff debuffToAdd)
        {
            //can't affect actors that have been destroyed (they can't be removed in TICK because deleting Debuffs from the active list will mess up the loop doing the updating)
            if (debuffToAdd.AffectedActor == null || debuffToAdd.AffectedActor.IsDead())
            {
                // The debuff is dropped rather than kept for later, and no container is created
                // for the actor.
                debuffToAdd.DestroyParticle();
                return;
            }

            //check if the actor needs being added to the list
            if (!_affectedActors.ContainsKey(debuffToAdd.AffectedActorName))
                _affectedActors.Add(debuffToAdd.AffectedActorName, new StatusEffectContainer());

            //set when the new status effect should be thrown out instead of added
            bool discardNewEffect = false;

            //gather the container for this actor
            StatusEffectContainer debuffContainer = _affectedActors[debuffToAdd.AffectedActorName];

            // True for discardNewEffect means the new debuff is discarded and only its particle
            // destroyed. False, the default, means it is appended and OnAdd runs. A debuff of a
            // type the actor doesn't have yet is always added.
            if (debuffContainer._activeDebuffs.Count > 0)
            {
                //loop through the actor's debuffs to implement the new debuff's duplicate status effect response
                for (int i = debuffContainer._activeDebuffs.Count - 1; i > -1; i--)
                {
                    //found one of a matching type
                    if (debuffContainer._activeDebuffs[i].TypeOfDebuff == debuffToAdd.TypeOfDebuff)
                    {
                        // The new debuff's REPLACE_BY_TYPE is checked before names, and this
                        // branch does not break. Every active debuff of the type is flagged
                        // finished and the new one is added. Example: two active bleeds with
                        // different names are both flagged, and the new bleed is appended.
                        if (debuffToAdd.DuplicateResponse == StatusEffect.DuplicateEffectResponse.REPLACE_BY_TYPE)
                        {
                            //REPLACE_BY_TYPE finishes any existing effect of the same type, regardless of other factors
                            debuffContainer._activeDebuffs[i].IsFinished = true;
                        }
                        else if (debuffContainer._activeDebuffs[i].Name == debuffToAdd.Name)
                        {
                            // From here on the existing effect's response decides, not the new
                            // one's. A type match with a different name falls through and leaves
                            // discardNewEffect unchanged.
                            if (debuffContainer._activeDebuffs[i].DuplicateResponse == StatusEffect.DuplicateEffectResponse.REPLACE)
                            {
                                //if it's LastsUntilCancelled or the current debuff lasts longer than the existing throw it out
                                if (debuffToAdd.LastsUntilCancelled || debuffToAdd.Duration > debuffContainer._activeDebuffs[i].Duration)
                                {
                                    // The comparison is strict. Existing 5 and new 5 keeps the
                                    // existing one and discards the new; existing 5 and new 6
                                    // flags the existing one and appends the new. A new debuff
                                    // with LastsUntilCancelled wins whatever the durations.
                                    debuffContainer._activeDebuffs[i].IsFinished = true;
                                }
                                else //the existing one lasts longer, so the new one is thrown out
                                {
                                    discardNewEffect = true;
                                }
                            }
                            else if (debuffContainer._activeDebuffs[i].DuplicateResponse == StatusEffect.DuplicateEffectResponse.STACK)
                            {
                                //add to stack of the existing debuff (discardNewEffect will thus be true but then not added to the effects changing the power)
                                debuffContainer._activeDebuffs[i].AddToStack();
                                // AddToStack takes no arguments, so the new debuff's Power and
                                // Duration do not reach the existing stack.
                                discardNewEffect = true;
                            }
                            else if (debuffContainer._activeDebuffs[i].DuplicateResponse == StatusEffect.DuplicateEffectResponse.REFRESH)
                            {
                                //take the new power and refresh the duration
                                debuffContainer._activeDebuffs[i].Power = debuffToAdd.Power;
                                // Only Power is copied from the new debuff. Its Duration is not
                                // passed to Refresh.
                                debuffContainer._activeDebuffs[i].Refresh();
                                discardNewEffect = true;
                            }
                            else if (debuffContainer._activeDebuffs[i].DuplicateResponse == StatusEffect.DuplicateEffectResponse.IGNORE)
                            {
                                discardNewEffect = true; //it's not important due to the ignore rule, the existing one is left unaffected
                            }
                            // Stops at the first same-name match of the type, so further active
                            // debuffs with that name are not examined.
                            break;
                        }
                    }
                }
            }

            // Stays false when no active debuff matched, when the matches of the type had other
            // names, or after a REPLACE that the new debuff won.
            if (!discardNewEffect)
            {
                // Appended before OnAdd, so the debuff is already in the actor's list when OnAdd
                // runs.
                debuffContainer._activeDebuffs.Add(debuffToAdd);
                debuffToAdd.OnAdd();
            }
            else
            {
                // A discarded debuff only loses its particle. IsFinished is not set on it, even
                // though a caller may still hold the reference that AddDebuff returned.
                debuffToAdd.DestroyParticle();
            }
        }

        /// <summary>
        /// Buff counterpart of AddDebuff(Debuff), with the same pruning of a pending same-name
        /// entry for the same actor and the same STACK handling. A null buff is logged instead of
        /// being ignored silently.
        /// </summary>
        public void AddBuff(Buff buffToAdd)
        {
            if (buffToAdd != null)
            {
                if (_buffsToAdd.Count > 0)
                {
                    for (int i = _buffsToAdd.Count - 1; i > -1; i--)
                    {
                        // Matches on name and actor name only. Type plays no part in this
                        // pre-queue check.
                        if (_buffsToAdd[i].Name == buffToAdd.Name && _buffsToAdd[i].AffectedActorName == buffToAdd.AffectedActorName)
                        {
                            switch (_buffsToAdd[i].DuplicateResponse)
                            {
                                case StatusEffect.DuplicateEffectResponse.IGNORE:
                                case StatusEffect.DuplicateEffectResponse.REPLACE:
                                case StatusEffect.DuplicateEffectResponse.REPLACE_BY_TYPE:
                                case StatusEffect.DuplicateEffectResponse.REFRESH:
                                    _buffsToAdd[i].DestroyParticle();
                                    _buffsToAdd.RemoveAt(i);
                                    break;
                                case StatusEffect.DuplicateEffectResponse.STACK:
                                    buffToAdd.AddToStack();
                                    _buffsToAdd[i].DestroyParticle();
                                    _buffsToAdd.RemoveAt(i);
                                    break;
                            }
                            // Only the most recent pending match is replaced. Older same-name
                            // entries stay queued.
                            break;
                        }
                    }
                }
                // Appended whether or not a pending entry was removed.
                _buffsToAdd.Add(buffToAdd);
            }
            else
            {
                Debug.Log("buff to add is null");
            }
        }

        /// <summary>
        /// Queues a buff built from the target and particle reference only. Buffs get no
        /// immortality or immunity check. A type without a case returns null with nothing queued,
        /// and a returned buff becomes active only when Tick runs AddBuff_Internal.
        /// </summary>
        public Buff AddBuff(CombatActor target, Buff.BuffType buffType, string particleReference = null)
        {
            Buff toAdd = null;
            switch (buffType)
            {
                case Buff.BuffType.ATTACK_SPEED:
                    toAdd = new Buff_AttackSpeed(target, particleReference);
                    break;
                case Buff.BuffType.DODGE:
                    toAdd = new Buff_Dodge(target, particleReference);
                    break;
                case Buff.BuffType.SPRINT:
                    toAdd = new Buff_Sprint(target, particleReference);
                    break;
                case Buff.BuffType.SHIELD:
                    toAdd = new Buff_DamageShield(target, particleReference);
                    break;
                case Buff.BuffType.ARMOR:
                    toAdd = new Buff_Armor(target, particleReference);
                    break;
                case Buff.BuffType.ENERGY_REDUCTION:
                    toAdd = new Buff_Energy_Reduction(target, particleReference);
                    break;
                case Buff.BuffType.HEAL_OVER_TIME:
                    toAdd = new Buff_HoT(target, particleReference);
                    break;
                case Buff.BuffType.CRIT:
                    toAdd = new Buff_Crit(target, particleReference);
                    break;
                case Buff.BuffType.ENERGY_REGEN:
                    toAdd = new Buff_Energy_Regen(target, particleReference);
                    break;
                case Buff.BuffType.GOD_MODE:
                    toAdd = new Buff_Godmode(target, particleReference);
                    break;
            }

            // Like the debuff overloads, this bypasses the pending-queue pruning of AddBuff(Buff).
            if (toAdd != null)
                _buffsToAdd.Add(toAdd);

            return toAdd;
        }

        /// <summary>
        /// Same type mapping as the overload above, with duration passed to every constructor.
        /// </summary>
        public Buff AddBuff(CombatActor target, Buff.BuffType buffType, float duration, string particleReference = null)
        {
            Buff toAdd = null;
            switch (buffType)
            {
                case Buff.BuffType.ATTACK_SPEED:
                    toAdd = new Buff_AttackSpeed(target, duration, particleReference);
                    break;
                case Buff.BuffType.DODGE:
                    toAdd = new Buff_Dodge(target, duration, particleReference);
                    break;
                case Buff.BuffType.SPRINT:
                    toAdd = new Buff_Sprint(target, duration, particleReference);
                    break;
                case Buff.BuffType.SHIELD:
                    toAdd = new Buff_DamageShield(target, duration, particleReference);
                    break;
                case Buff.BuffType.ARMOR:
                    toAdd = new Buff_Armor(target, duration, particleReference);
                    break;
                case Buff.BuffType.ENERGY_REDUCTION:
                    toAdd = new Buff_Energy_Reduction(target, duration, particleReference);
                    break;
                case Buff.BuffType.HEAL_OVER_TIME:
                    toAdd = new Buff_HoT(target, duration, particleReference);
                    break;
                case Buff.BuffType.CRIT:
                    toAdd = new Buff_Crit(target, duration, particleReference);
                    break;
                case Buff.BuffType.ENERGY_REGEN:
                    toAdd = new Buff_Energy_Regen(target, duration, particleReference);
                    break;
                case Buff.BuffType.GOD_MODE:
                    toAdd = new Buff_Godmode(target, duration, particleReference);
                    break;
            }

            if (toAdd != null)
                _buffsToAdd.Add(toAdd);

            return toAdd;
        }

        /// <summary>
        /// Types not listed return null and nothing is queued. HEAL_OVER_TIME and GOD_MODE ignore
        /// power.
        /// </summary>
        public Buff AddBuff(CombatActor target, Buff.BuffType buffType, float duration, float power, string particleReference = null)
        {
            // HEAL_OVER_TIME and GOD_MODE return the buff from the duration overload, which that
            // call has already queued. Every other listed case is queued below.
            Buff toAdd = null;
            switch (buffType)
            {
                case Buff.BuffType.ENERGY_REDUCTION:
                    toAdd = new Buff_Energy_Reduction(target, duration, power, particleReference);
                    break;
                case Buff.BuffType.HEAL_OVER_TIME:
                    //already queued by the overload
                    return AddBuff(target, buffType, duration, particleReference);
                case Buff.BuffType.ENERGY_REGEN:
                    toAdd = new Buff_Energy_Regen(target, duration, power, particleReference);
                    break;
                case Buff.BuffType.SPRINT:
                    toAdd = new Buff_Sprint(target, duration, power, particleReference);
                    break;
                case Buff.BuffType.SHIELD:
                    toAdd = new Buff_DamageShield(target, duration, power, particleReference);
                    break;
                case Buff.BuffType.DODGE:
                    toAdd = new Buff_Dodge(target, duration, power, particleReference);
                    break;
                case Buff.BuffType.ARMOR:
                    toAdd = new Buff_Armor(target, duration, power, particleReference);
                    break;
                case Buff.BuffType.ATTACK_SPEED:
                    toAdd = new Buff_AttackSpeed(target, duration, power, particleReference);
                    break;
                case Buff.BuffType.CRIT:
                    toAdd = new Buff_Crit(target, duration, power, particleReference);
                    break;
                case Buff.BuffType.GOD_MODE:
                    //already queued by the overload
                    return AddBuff(target, buffType, duration, particleReference);
            }

            if (toAdd != null)
                _buffsToAdd.Add(toAdd);

            return toAdd;
        }

        /// <summary>
        /// Buff counterpart of AddDebuff_Internal. Unlike it, the same-name branch does not break,
        /// so every active buff with the same type and name is processed: two such STACK buffs each
        /// get AddToStack, and under REPLACE each existing one is compared with the new buff's
        /// Duration on its own. discardNewEffect is never reset inside the loop. A single IGNORE,
        /// STACK, REFRESH or losing REPLACE match discards the new buff, even if another match was
        /// replaced.
        /// </summary>
        private void AddBuff_Internal(Buff buffToAdd)
        {
            //can't affect actors that have been destroyed (they can't be removed in TICK because deleting Buffs from the active list will mess up the loop doing the updating)
            if (buffToAdd.AffectedActor == null || buffToAdd.AffectedActor.IsDead())
            {
                // The buff is dropped rather than retried, and no container is created for a dead
                // or missing actor.
                buffToAdd.DestroyParticle();
                return;
            }

            //check if the actor needs being added to the list
            if (!_affectedActors.ContainsKey(buffToAdd.AffectedActorName))
                _affectedActors.Add(buffToAdd.AffectedActorName, new StatusEffectContainer());

            //set when the new status effect should be thrown out instead of added
            bool discardNewEffect = false;

            //gather the container for this actor
            StatusEffectContainer buffContainer = _affectedActors[buffToAdd.AffectedActorName];

            if (buffContainer._activeBuffs.Count > 0)
            {
                //loop through the actor's buffs to implement the new buff's duplicate status effect response
                for (int i = buffContainer._activeBuffs.Count - 1; i > -1; i--)
                {
                    //found one of a matching type
                    if (buffContainer._activeBuffs[i].TypeOfBuff == buffToAdd.TypeOfBuff)
                    {
                        //remove the existing by type regardless of the other factors
                        if (buffToAdd.DuplicateResponse == StatusEffect.DuplicateEffectResponse.REPLACE_BY_TYPE)
                        {
                            // REPLACE_BY_TYPE on the new buff flags every active buff of that
                            // type, whatever its name, and the new buff is then appended.
                            buffContainer._activeBuffs[i].IsFinished = true;
                        } //matching name deeper level
                        else if (buffContainer._activeBuffs[i].Name == buffToAdd.Name)
                        {
                            if (buffContainer._activeBuffs[i].DuplicateResponse == StatusEffect.DuplicateEffectResponse.REPLACE)
                            {
                                //if it's LastsUntilCancelled or the current buff lasts longer than the existing throw it out
                                if (buffToAdd.LastsUntilCancelled || buffToAdd.Duration > buffContainer._activeBuffs[i].Duration)
                                {
                                    // The comparison is strict, as in the debuff path. Equal
                                    // durations keep the existing buff and discard the new one.
                                    buffContainer._activeBuffs[i].IsFinished = true;
                                }
                                else //the existing one lasts longer, so the new one is thrown out
                                {
                                    discardNewEffect = true;
                                }
                            }
                            else if (buffContainer._activeBuffs[i].DuplicateResponse == StatusEffect.DuplicateEffectResponse.STACK)
                            {
                                //add to stack of the existing buff (discardNewEffect will thus be true but then not added to the effects changing the power)
                                buffContainer._activeBuffs[i].AddToStack();
                                discardNewEffect = true;
                            }
                            else if (buffContainer._activeBuffs[i].DuplicateResponse == StatusEffect.DuplicateEffectResponse.REFRESH)
                            {
                                //take the new power and refresh the duration
                                buffContainer._activeBuffs[i].Power = buffToAdd.Power;
                                // Only Power is copied. Refresh gets no duration from the new
                                // buff.
                                buffContainer._activeBuffs[i].Refresh();
                                discardNewEffect = true;
                            }
                            else if (buffContainer._activeBuffs[i].DuplicateResponse == StatusEffect.DuplicateEffectResponse.IGNORE)
                            {
                                discardNewEffect = true; //it's not important due to the ignore rule, the existing one is left unaffected
                            }
                        }
                    }
                }
            }

            if (!discardNewEffect)
            {
                // Appended before OnAdd, so the buff is already in the actor's list when OnAdd
                // runs.
                buffContainer._activeBuffs.Add(buffToAdd);
                buffToAdd.OnAdd();
            }
            else
            {
                // A discarded buff only loses its particle, and IsFinished is not set on it.
                buffToAdd.DestroyParticle();
            }
        }

        /// <summary>
        /// Flags one specific active debuff by reference, and the next Tick removes it. Only the
        /// active list is searched, so a debuff still waiting in _debuffsToAdd is not affected and
        /// will be applied. toRemove must not be null, because its AffectedActorName is read first.
        /// </summary>
        public void RemoveDebuff(Debuff toRemove)
        {
            if (!_affectedActors.ContainsKey(toRemove.AffectedActorName))
                return;

            StatusEffectContainer container = _affectedActors[toRemove.AffectedActorName];
            if (container._activeDebuffs.Count > 0)
            {
                for (int i = 0; i < container._activeDebuffs.Count; i++)
                {
                    if (container._activeDebuffs[i] == toRemove)
                    {
                        toRemove.IsFinished = true;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Flags only the first active debuff with that name, in start-to-end order, so later ones
        /// with the same name keep running. The container is looked up by affectedActor.name, so
        /// effects are found only when their AffectedActorName equals it.
        /// </summary>
        public void RemoveDebuff(CombatActor affectedActor, string debuffName)
        {
            if (affectedActor == null || !_affectedActors.ContainsKey(affectedActor.name))
                return;

            StatusEffectContainer container = _affectedActors[affectedActor.name];
            if (container._activeDebuffs.Count > 0)
            {
                for (int i = 0; i < container._activeDebuffs.Count; i++)
                {
                    if (container._activeDebuffs[i].Name == debuffName)
                    {
                        container._activeDebuffs[i].IsFinished = true;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Unlike the name overload, this has no break and flags every active debuff of the type.
        /// </summary>
        public void RemoveDebuff(CombatActor affectedActor, Debuff.DebuffType debuffType)
        {
            if (affectedActor == null || !_affectedActors.ContainsKey(affectedActor.name))
                return;

            StatusEffectContainer container = _affectedActors[affectedActor.name];
            if (container._activeDebuffs.Count > 0)
            {
                for (int i = 0; i < container._activeDebuffs.Count; i++)
                {
                    if (container._activeDebuffs[i].TypeOfDebuff == debuffType)
                    {
                        container._activeDebuffs[i].IsFinished = true;
                    }
                }
            }
        }

        /// <summary>
        /// Entries already flagged IsFinished still count until the next Tick removes them, so this
        /// can return true right after a Remove call.
        /// </summary>
        public bool ActorHasDebuff(CombatActor actor, Debuff.DebuffType debuffType)
        {
            if (actor == null || !_affectedActors.ContainsKey(actor.name))
                return false;

            StatusEffectContainer container = _affectedActors[actor.name];
            if (container._activeDebuffs.Count > 0)
            {
                for (int i = 0; i < container._activeDebuffs.Count; i++)
                {
                    if (container._activeDebuffs[i].TypeOfDebuff == debuffType)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// True when any active debuff matches any of the listed types. An empty type list yields
        /// false.
        /// </summary>
        public bool ActorHasDebuff(CombatActor actor, params Debuff.DebuffType[] debuffTypes)
        {
            if (actor == null || !_affectedActors.ContainsKey(actor.name))
                return false;

            StatusEffectContainer container = _affectedActors[actor.name];
            if (container._activeDebuffs.Count > 0)
            {
                for (int i = 0; i < container._activeDebuffs.Count; i++)
                {
                    for (int j = 0; j < debuffTypes.Length; j++)
                    {
                        if (container._activeDebuffs[i].TypeOfDebuff == debuffTypes[j])
                        {
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Compares Name with string equality, which is exact and case-sensitive.
        /// </summary>
        public bool ActorHasDebuff(CombatActor actor, string debuffName)
        {
            if (actor == null || !_affectedActors.ContainsKey(actor.name))
                return false;

            StatusEffectContainer container = _affectedActors[actor.name];
            if (container._activeDebuffs.Count > 0)
            {
                for (int i = 0; i < container._activeDebuffs.Count; i++)
                {
                    if (container._activeDebuffs[i].Name == debuffName)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Returns the first match in list order, which is the earliest added of those still in the
        /// list. An entry flagged but not yet removed can be returned.
        /// </summary>
        public Debuff GetDebuffOnActor(CombatActor actor, Debuff.DebuffType debuffType)
        {
            if (actor == null || !_affectedActors.ContainsKey(actor.name))
                return null;

            StatusEffectContainer container = _affectedActors[actor.name];
            if (container._activeDebuffs.Count > 0)
            {
                for (int i = 0; i < container._activeDebuffs.Count; i++)
                {
                    if (container._activeDebuffs[i].TypeOfDebuff == debuffType)
                    {
                        return container._activeDebuffs[i];
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Same first-match rule as the type overload, comparing Name instead.
        /// </summary>
        public Debuff GetDebuffOnActor(CombatActor actor, string debuffName)
        {
            if (actor == null || !_affectedActors.ContainsKey(actor.name))
                return null;

            StatusEffectContainer container = _affectedActors[actor.name];
            if (container._activeDebuffs.Count > 0)
            {
                for (int i = 0; i < container._activeDebuffs.Count; i++)
                {
                    if (container._activeDebuffs[i].Name == debuffName)
                    {
                        return container._activeDebuffs[i];
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Returns null rather than an empty array both when the actor has no debuffs and when none
        /// is of the type. The array is a fresh copy, so editing it leaves the active list
        /// unchanged.
        /// </summary>
        public Debuff[] GetDebuffSOnActor(CombatActor actor, Debuff.DebuffType debuffType)
        {
            if (actor == null || !_affectedActors.ContainsKey(actor.name))
                return null;

            StatusEffectContainer container = _affectedActors[actor.name];
            if (container._activeDebuffs.Count > 0)
            {
                List<Debuff> debuffs = new List<Debuff>();
                for (int i = 0; i < container._activeDebuffs.Count; i++)
                {
                    if (container._activeDebuffs[i].TypeOfDebuff == debuffType)
                    {
                        debuffs.Add(container._activeDebuffs[i]);
                    }
                }
                if (debuffs.Count > 0)
                    return debuffs.ToArray();
                else
                    return null;
            }
            return null;
        }

        /// <summary>
        /// Counts flagged entries as well. Returns 0 for a null actor or an actor without a
        /// container.
        /// </summary>
        public int GetDebuffCountOnActor(CombatActor actor)
        {
            if (actor == null || !_affectedActors.ContainsKey(actor.name))
                return 0;

            StatusEffectContainer container = _affectedActors[actor.name];
            return container._activeDebuffs.Count;
        }

        /// <summary>
        /// Buff twin of RemoveDebuff(Debuff). It searches only active buffs, and toRemove must not
        /// be null.
        /// </summary>
        public void RemoveBuff(Buff toRemove)
        {
            if (!_affectedActors.ContainsKey(toRemove.AffectedActorName))
                return;

            StatusEffectContainer container = _affectedActors[toRemove.AffectedActorName];
            if (container._activeBuffs.Count > 0)
            {
                for (int i = 0; i < container._activeBuffs.Count; i++)
                {
                    if (container._activeBuffs[i] == toRemove)
                    {
                        toRemove.IsFinished = true;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Flags only the first active buff with that name, in list order.
        /// </summary>
        public void RemoveBuff(CombatActor affectedActor, string buffName)
        {
            if (affectedActor == null || !_affectedActors.ContainsKey(affectedActor.name))
                return;

            StatusEffectContainer container = _affectedActors[affectedActor.name];
            if (container._activeBuffs.Count > 0)
            {
                for (int i = 0; i < container._activeBuffs.Count; i++)
                {
                    if (container._activeBuffs[i].Name == buffName)
                    {
                        container._activeBuffs[i].IsFinished = true;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Flags every active buff of the type, not just the first.
        /// </summary>
        public void RemoveBuff(CombatActor affectedActor, Buff.BuffType buffType)
        {
            if (affectedActor == null || !_affectedActors.ContainsKey(affectedActor.name))
                return;

            StatusEffectContainer container = _affectedActors[affectedActor.name];
            if (container._activeBuffs.Count > 0)
            {
                for (int i = 0; i < container._activeBuffs.Count; i++)
                {
                    if (container._activeBuffs[i].TypeOfBuff == buffType)
                    {
                        container._activeBuffs[i].IsFinished = true;
                    }
                }
            }
        }

        /// <summary>
        /// Flagged entries still count until the next Tick drops them.
        /// </summary>
        public bool ActorHasBuff(CombatActor actor, Buff.BuffType buffType)
        {
            if (actor == null || !_affectedActors.ContainsKey(actor.name))
                return false;

            StatusEffectContainer container = _affectedActors[actor.name];
            if (container._activeBuffs.Count > 0)
            {
                for (int i = 0; i < container._activeBuffs.Count; i++)
                {
                    if (container._activeBuffs[i].TypeOfBuff == buffType)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Exact string match on Name. Flagged entries count as well.
        /// </summary>
        public bool ActorHasBuff(CombatActor actor, string buffName)
        {
            if (actor == null || !_affectedActors.ContainsKey(actor.name))
                return false;

            StatusEffectContainer container = _affectedActors[actor.name];
            if (container._activeBuffs.Count > 0)
            {
                for (int i = 0; i < container._activeBuffs.Count; i++)
                {
                    if (container._activeBuffs[i].Name == buffName)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// First match in list order. It may be a buff that is already flagged but not yet removed.
        /// </summary>
        public Buff GetBuffOnActor(CombatActor actor, Buff.BuffType buffType)
        {
            if (actor == null || !_affectedActors.ContainsKey(actor.name))
                return null;

            StatusEffectContainer container = _affectedActors[actor.name];
            if (container._activeBuffs.Count > 0)
            {
                for (int i = 0; i < container._activeBuffs.Count; i++)
                {
                    if (container._activeBuffs[i].TypeOfBuff == buffType)
                    {
                        return container._activeBuffs[i];
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Same first-match rule, comparing Name.
        /// </summary>
        public Buff GetBuffOnActor(CombatActor actor, string buffName)
        {
            if (actor == null || !_affectedActors.ContainsKey(actor.name))
                return null;

            StatusEffectContainer container = _affectedActors[actor.name];
            if (container._activeBuffs.Count > 0)
            {
                for (int i = 0; i < container._activeBuffs.Count; i++)
                {
                    if (container._activeBuffs[i].Name == buffName)
                    {
                        return container._activeBuffs[i];
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Returns null instead of an empty array when nothing matches. Otherwise it returns a new
        /// array of the matching buffs.
        /// </summary>
        public Buff[] GetBuffsOnActor(CombatActor actor, Buff.BuffType buffType)
        {
            if (actor == null || !_affectedActors.ContainsKey(actor.name))
                return null;

            StatusEffectContainer container = _affectedActors[actor.name];
            if (container._activeBuffs.Count > 0)
            {
                List<Buff> buffs = new List<Buff>();
                for (int i = 0; i < container._activeBuffs.Count; i++)
                {
                    if (container._activeBuffs[i].TypeOfBuff == buffType)
                    {
                        buffs.Add(container._activeBuffs[i]);
                    }
                }
                if (buffs.Count > 0)
                    return buffs.ToArray();
                else
                    return null;
            }
            return null;
        }

        /// <summary>
        /// Copies all active buffs, including flagged ones, into a new array, or returns null when
        /// there are none.
        /// </summary>
        public Buff[] GetBuffsOnActor(CombatActor actor)
        {
            if (actor == null || !_affectedActors.ContainsKey(actor.name))
                return null;

            StatusEffectContainer container = _affectedActors[actor.name];
            if (container._activeBuffs.Count > 0)
            {
                return container._activeBuffs.ToArray();
            }
            return null;
        }

        /// <summary>
        /// Returns 0 for a null actor or an actor without a container. Otherwise it counts flagged
        /// entries too.
        /// </summary>
        public int GetBuffCountOnActor(CombatActor actor)
        {
            if (actor == null || !_affectedActors.ContainsKey(actor.name))
                return 0;

            StatusEffectContainer container = _affectedActors[actor.name];
            return container._activeBuffs.Count;
        }

        /// <summary>
        /// Flags every active buff and empties the list at once instead of waiting for Tick.
        /// Flagging first leaves any buff referenced elsewhere marked finished. The container stays
        /// in _affectedActors, and buffs still in _buffsToAdd for the actor are applied on the next
        /// Tick.
        /// </summary>
        public void RemoveAllBuffsOnActor(CombatActor actor)
        {
            if (_affectedActors != null && actor != null)
            {
                StatusEffectContainer foundContainer = null;
                _affectedActors.TryGetValue(actor.name, out foundContainer);
                if (foundContainer != null)
                {
                    if (foundContainer._activeBuffs.Count > 0)
                    {
                        for (int i = 0; i < foundContainer._activeBuffs.Count; i++)
                        {
                            foundContainer._activeBuffs[i].IsFinished = true;
                        }
                        foundContainer._activeBuffs.Clear();
                    }
                }
            }
        }

        /// <summary>
        /// Debuff twin of RemoveAllBuffsOnActor. The list is emptied immediately, the container is
        /// kept, and queued debuffs for the actor are still applied later.
        /// </summary>
        public void RemoveAllDebuffsOnActor(CombatActor actor)
        {
            if (_affectedActors != null && actor != null)
            {
                StatusEffectContainer foundContainer = null;
                _affectedActors.TryGetValue(actor.name, out foundContainer);
                if (foundContainer != null)
                {
                    if (foundContainer._activeDebuffs.Count > 0)
                    {
                        for (int i = 0; i < foundContainer._activeDebuffs.Count; i++)
                        {
                            foundContainer._activeDebuffs[i].IsFinished = true;
                        }
                        foundContainer._activeDebuffs.Clear();
                    }
                }
            }
        }

        /// <summary>
        /// Used by Tick for queued actor removals and by ClearAllAffectedActors. It flags and
        /// clears the debuffs, then the buffs, and returns without effect for null.
        /// </summary>
        private void RemoveAllStatusEffects(StatusEffectContainer removeFrom)
        {
            if (removeFrom == null)
                return;

            if (removeFrom._activeDebuffs.Count > 0)
            {
                for (int i = 0; i < removeFrom._activeDebuffs.Count; i++)
                {
                    removeFrom._activeDebuffs[i].IsFinished = true;
                }
                removeFrom._activeDebuffs.Clear();
            }
            if (removeFrom._activeBuffs.Count > 0)
            {
                for (int i = 0; i < removeFrom._activeBuffs.Count; i++)
                {
                    removeFrom._activeBuffs[i].IsFinished = true;
                }
                removeFrom._activeBuffs.Clear();
            }
        }

        //gets called when there's a desire to permanently remove an affected actor from the list to save indexing resources (await this call until key value pair gathering is finished)
        public void RemoveAffectedActor(CombatActor actor)
        {
            // Ignores a null actor. Only names that already have a container are queued, and the
            // same name can be queued more than once, which Tick handles by skipping later
            // lookups.
            if (actor == null)
                return;

            // The removal itself waits for Tick, so the dictionary is never changed while Tick's
            // foreach enumerates it.
            if (_affectedActors != null && _affectedActors.ContainsKey(actor.name))
                _actorsToRemove.Add(actor.name);
        }

        /// <summary>
        /// Empties every container's lists but keeps the containers and their keys, and leaves both
        /// pending queues as they are, so queued effects are still applied on the next Tick.
        /// </summary>
        public void ClearAllAffectedActors()
        {
            if (_affectedActors == null)
                return;
            // Only list contents change inside this foreach, so enumerating the dictionary stays
            // valid.
            foreach (KeyValuePair<string, StatusEffectContainer> element in _affectedActors)
            {
                RemoveAllStatusEffects(element.Value);
            }
        }


        /// <summary>
        /// Holds one actor's active effects, and the manager reads and edits its public lists
        /// directly. Both lists are created in the constructor, which is why the manager never
        /// checks them for null.
        /// </summary>
        public class StatusEffectContainer
        {
            public List<Buff> _activeBuffs = null;
            public List<Debuff> _activeDebuffs = null;

            public StatusEffectContainer()
            {
                _activeBuffs = new List<Buff>();
                _activeDebuffs = new List<Debuff>();
            }
        }
    }
