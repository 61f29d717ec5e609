/*
 * Steps the player through their loot cache one item at a time. Each item first shows as a closed
 * chest tinted by its quality, then a particle and sound play, and the item's details replace the
 * chest. Reveal picks one of three moves from shared flags: cut a running reveal short, claim the
 * shown item and load the next, or start a reveal. The reveal coroutine sets _revealed and
 * _showNextItem part way through, so the following Reveal call claims the item.
 */
using UnityEngine;
using System.Collections;

public class ClaimLootCacheMenu : BaseMenu
{
    #region Static Functions

    #endregion

    #region Fields
    /// <summary>
    /// Fraction of the reveal after which the item details appear; with the 1.56 s duration used in
    /// Reveal that is 1.56 × 0.75 = 1.17 s.
    /// </summary>
    private const float REVEAL_PERCENTAGE = 0.75f;

    public UILabel qualityLabel;
    public UILabel instructionLabel;
    public UISprite itemIcon;
    public CurrentlyEquippedWidget equipmentWidget;
    public InventoryGemWidget gemWidget;

    /// <summary>
    /// Item currently on screen; it is claimed from the cache only when a later Reveal call moves
    /// past it.
    /// </summary>
    private InvBaseItem _currentItem = null;
    /// <summary>
    /// When true, the next Reveal claims _currentItem and advances instead of starting a reveal
    /// animation.
    /// </summary>
    private bool _showNextItem = false;
    private bool _revealed = false;

    private ManagedCoroutine _revealRoutine = null;
    private ParticleSystem _revealParticle = null;
    #endregion

    #region Constructor
    public ClaimLootCacheMenu()
        : base()
    {
    }
    #endregion

    #region Public Functions
    /// <summary>
    /// Setting _showNextItem before Reveal makes the first call take the advance branch, which
    /// loads the first item as a closed chest rather than animating.
    /// </summary>
    public override void Open()
    {
        if(ActorManager.Player.lootCache.numItemsInCache < 1)
        {
            // close the menu since there is nothing to reveal
            InterfaceManager.GetInstance().PopMenu();
            return;
        }
        else
        {
            // otherwise, open the menu and reveal the next item
            _showNextItem = true;
            Reveal();
            base.Open();
        }
    }
    #endregion

    #region Private Functions
    /// <summary>
    /// Switches the view from chest to item, showing only the widget that matches the item's type;
    /// the quality label set by HideItemInfo is left as it is.
    /// </summary>
    private void ShowItemInfo()
    {
        if(_currentItem != null)
        {
            instructionLabel.text = "Tap To Loot!";
            itemIcon.spriteName = _currentItem.iconName;
            itemIcon.MakePixelPerfect();

            if(_currentItem is InvEquipmentItem)
            {
                equipmentWidget.UpdateDisplay((InvEquipmentItem)_currentItem);
                equipmentWidget.gameObject.SetActive(true);
                gemWidget.gameObject.SetActive(false);
            }
            else if(_currentItem is InvGem)
            {
                gemWidget.Initialize((InvGem)_currentItem);
                gemWidget.gameObject.SetActive(true);
                equipmentWidget.gameObject.SetActive(false);
            }
        }
    }

    private void HideItemInfo()
    {
        gemWidget.gameObject.SetActive(false);
        equipmentWidget.gameObject.SetActive(false);

        if(_currentItem != null)
        {
            // The encoded color opens NGUI color markup and [-] ends it, so only the quality name
            // is tinted.
            qualityLabel.text = "[" + NGUITools.EncodeColor(_currentItem.color) + "]" + _currentItem.quality.ToString() + "[-]";
            instructionLabel.text = "Tap To Open!";

            switch(_currentItem.quality)
            {
                case LootManager.ItemQuality.Common:
                    itemIcon.spriteName = "revealChest_common";
                    break;

                case LootManager.ItemQuality.Magic:
                    itemIcon.spriteName = "revealChest_magic";
                    break;

                case LootManager.ItemQuality.Rare:
                    itemIcon.spriteName = "revealChest_rare";
                    break;

                case LootManager.ItemQuality.Epic:
                    itemIcon.spriteName = "revealChest_epic";
                    break;

                case LootManager.ItemQuality.Legendary:
                    itemIcon.spriteName = "revealChest_legendary";
                    break;
            }
        }
        else
        {
            itemIcon.spriteName = "revealChest_common";
        }

        itemIcon.MakePixelPerfect();
    }

    private void Reveal()
    {
        // A reveal still running is cut short: the coroutine and particle are dropped and the item
        // shows at once. A routine that ended by itself is no longer running and falls through to
        // the next branch.
        if(_revealRoutine != null && _revealRoutine.IsRunning)
        {
            _revealRoutine.Kill();
            _revealRoutine = null;

            if(_revealParticle)
            {
                _revealParticle.Stop();
                _revealParticle.Clear();
                _revealParticle = null;
            }

            _showNextItem = true;
            ShowItemInfo();
        }
        else if(_showNextItem)
        {
            // Claims the item just viewed before fetching the next, so the cache advances by one
            // item per pass.
            if(_currentItem != null)
            {
                ActorManager.Player.lootCache.ClaimItem(_currentItem);
            }

            _revealed = false;
            _showNextItem = false;
            _currentItem = ActorManager.Player.lootCache.nextItem;

            if(_currentItem != null)
            {
                HideItemInfo();
            }
            else
            {
                InterfaceManager.GetInstance().PopMenu();
            }
        }
        else
        {
            // Spawns the particle slightly in front of the menu on the z axis and drives it
            // through simulateRevealParticle for 1.56 s.
            _revealParticle = ParticleManager.GetInstance().SpawnParticle("Particles/identifyParticle", transform.position + (Vector3.forward * -0.1f), Quaternion.identity, true, null, true).particleSystem;

            _revealRoutine = ManagedCoroutine.Create(simulateRevealParticle(_revealParticle, 1.56f));

            // reveal sound
            AudioManager.GetInstance().PlaySound(ActorManager.Player.transform, (AudioClip)ResourceManager.GetResource("Sounds/DimensionalRift/Boss/dimensional_rift_boss_sfx_teleport"), 1f, 1f, 0f);
        }
    }

    /// <summary>
    /// Advances the particle by GameManager's realTimeDelta each frame instead of letting it play
    /// by itself. Without a GameManager instance the item is shown at once.
    /// </summary>
    private IEnumerator simulateRevealParticle(ParticleSystem particle, float duration)
    {
        if(GameManager.hasInstance)
        {
            var startTime = GameManager.GetInstance().realTime;

            while(true)
            {
                particle.Simulate(GameManager.GetInstance().realTimeDelta, true, false);
                yield return null;

                if(GameManager.GetInstance().realTime - startTime >= duration)
                {
                    break;
                }
                // After 75% of the duration the item appears and the next tap is armed to claim
                // it; _revealed keeps this to a single time per item.
                if((GameManager.GetInstance().realTime - startTime >= duration * REVEAL_PERCENTAGE) && !_revealed)
                {
                    _revealed = true;
                    _showNextItem = true;
                    ShowItemInfo();
                }
            }

            particle.Clear();
        }
        else
        {
            _showNextItem = true;
            ShowItemInfo();
        }
    }
    #endregion
}
