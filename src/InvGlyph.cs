/// <summary>
/// A rare drop that modifies one ability (LootManager.Glyph). It has no affixes and no sockets.
/// </summary>
public class InvGlyph : InvBaseItem
{
    public LootManager.Glyph glyph = LootManager.Glyph.None;
}
