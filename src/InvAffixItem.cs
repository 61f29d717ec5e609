using System.Collections.Generic;
using System.Runtime.Serialization;

/// <summary>
/// An item that carries rolled affixes (equipment and gems).
/// </summary>
[System.Serializable]
public abstract class InvAffixItem : InvBaseItem
{
    public List<ItemAffix> affixes = new List<ItemAffix>();

    /// <summary>
    /// True until the item has been shown once in an inventory list (which clears it), so the
    /// "new" badge appears only on the first display.
    /// </summary>
    public bool isNew = true;

    /// <summary>
    /// Cached mesh attachment; not saved, equipment looks it up again when it is empty. Gems have
    /// none.
    /// </summary>
    protected UnityEngine.Object _attachment;

    public virtual UnityEngine.Object attachment
    {
        get { return _attachment; }
        set { _attachment = value; }
    }

    /// <summary>
    /// One affix line per row, as CurrentlyEquippedWidget lists them.
    /// </summary>
    public override string Description
    {
        get
        {
            string val = string.Empty;
            for (int i = 0; i < affixes.Count; i++)
            {
                if (affixes[i] == null)
                    continue;
                if (val.Length > 0)
                    val += "\n";
                val += affixes[i].GetFullAffixLabel();
            }
            return val;
        }
    }

    /// <summary>
    /// Adds a flat rolled affix (no min/max range).
    /// </summary>
    public void AddAffix(LootManager.AffixType affixType, int rolledAmount)
    {
        ItemAffix affix = new ItemAffix();
        affix.affixType = affixType;
        affix.rolledAmount = rolledAmount;
        affixes.Add(affix);
    }

    protected override void GetObjectData(SerializationInfo info)
    {
        base.GetObjectData(info);
        info.AddValue("affixes", affixes);
        info.AddValue("isNew", isNew);
    }

    protected override void SetObjectData(SerializationInfo info, StreamingContext context)
    {
        base.SetObjectData(info, context);
        affixes = (List<ItemAffix>)info.GetValue("affixes", typeof(List<ItemAffix>));
        if (affixes == null)
            affixes = new List<ItemAffix>();
        isNew = info.GetBoolean("isNew");
    }
}
