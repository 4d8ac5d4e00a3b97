/*
 * Mirrors game state into rich-presence text and images through an IChatHandler. Simulation and
 * player events push zone, room, pet and game-over details. Process polls the avatar's health and
 * the summon count, and pushes a new secondary line only when one of them has changed. Only
 * players already in the simulation when Initialize runs get subscribed. Process and Shutdown also
 * pass through to the handler.
 */
using UnityEngine;
using FMODUnity;
using System;

namespace Landetor
{
public class ChatManager : MonoBehaviour
{
    [SerializeField] LocID m_gameOverLocID;
    [SerializeField] string m_gameOverImageTag;
    [SerializeField] LocID m_goldCollectedLocID;
 
    IChatHandler mHandler;
    /// <summary>
    /// Last HP, max HP and summon count written to the secondary line. Process compares against
    /// these so an unchanged string is not resent.
    /// </summary>
    int mCurrentHP;
    int mCurrentMaxHP;
    int mCurrentSummonCount;
    /// <summary>
    /// Health of the current avatar. It is null between avatar destruction and the next spawn,
    /// which turns off the polling in Process.
    /// </summary>
    HealthExt mHealthExt;
    
    public void Initialize()
    {
        mHandler = new DiscordChatHandler();

        foreach (SimulationPlayer player in Game.Instance.Simulation.Players)
        {
            player.RegisterEvent(PlayerEvent.EventType.SpawnsAvatar, OnSpawnsAvatar);
            player.RegisterEvent(PlayerEvent.EventType.DestroysAvatar, OnDestroysAvatar);
            // The break limits the subscriptions to the first player in the collection, so no
            // other player drives presence.
            break;
        }

        Game.Instance.Simulation.RegisterEvent(SimulationEvent.EventType.ZoneLoadComplete, OnZoneLoadComplete);
        Game.Instance.Simulation.RegisterEvent(SimulationEvent.EventType.RoomChanged, OnRoomChanged);
        Game.Instance.Simulation.RegisterEvent(SimulationEvent.EventType.GameOver, OnGameOver);
    }

    public void Process()
    {
        if (mHealthExt != null)
        {
            int summonCount = GameData.Instance.GetUpgradeValue(Upgrade.summon_count);
            // Any single difference triggers a rebuild, e.g. HP dropping from 20 to 19 while max
            // HP and summon count stay the same.
            if (summonCount != mCurrentSummonCount || mCurrentHP != mHealthExt.CurrentHP || mCurrentMaxHP != mHealthExt.MaxHP)
            {
                mCurrentHP = mHealthExt.CurrentHP;
                mCurrentMaxHP = mHealthExt.MaxHP;
                mCurrentSummonCount = summonCount;
                SetResourceString();
            }
        }

        mHandler.Process();
    }

    public void Shutdown()
    {
        mHandler.Shutdown();
    }

    void OnZoneLoadComplete(SimulationEvent simEvent)
    {
        SimulationEvent.ZoneLoadComplete evt = simEvent as SimulationEvent.ZoneLoadComplete;
        SetZoneData(evt.Zone.Data);

        // After the zone line is set, loading the title zone also blanks the secondary image and
        // line.
        if (evt.Zone.Data == Game.Instance.TitleZone)
        {
            mHandler.SetPresenceImageSecondary(string.Empty, string.Empty);
            mHandler.SetPresenceStateSecondary(string.Empty);
        }
    }

    void OnRoomChanged(SimulationEvent simEvent)
    {
        SimulationEvent.RoomChanged evt = simEvent as SimulationEvent.RoomChanged;
        Encounter encounter = evt.Room.Encounter;
        // An encounter with its own loc ID replaces both the primary text and image. Otherwise the
        // current zone's data is reapplied, which restores what an earlier override replaced.
        if (encounter.RichPresenceLocIDOverride != Localizer.InvalidLocID)
        {
            mHandler.SetPresenceStatePrimary(Localizer.instance.GetLocString(encounter.RichPresenceLocIDOverride));
            mHandler.SetPresenceImagePrimary(encounter.RichPresenceImageTagOverride, Localizer.instance.GetLocString(encounter.ZoneNameOverride));
        }
        else
        {
            SetZoneData(Game.Instance.Simulation.Zone.Data);
        }
    }

    void OnGameOver(SimulationEvent simEvent)
    {
        string gameOver = Localizer.instance.GetLocString(m_gameOverLocID);

        mHandler.SetPresenceStatePrimary(gameOver);
        mHandler.SetPresenceImagePrimary(m_gameOverImageTag, gameOver);

        // The secondary line shows gold_retained formatted into the gold-collected string, and the
        // secondary image is cleared.
        int goldCollected = GameData.Instance.GetUpgradeValue(Upgrade.gold_retained);
        mHandler.SetPresenceStateSecondary(Localizer.instance.FormatLocString(m_goldCollectedLocID, goldCollected));
        mHandler.SetPresenceImageSecondary(string.Empty, string.Empty);
    }

    void OnSpawnsAvatar(PlayerEvent playerEvent)
    {
        PlayerEvent.SpawnsAvatar evt = playerEvent as PlayerEvent.SpawnsAvatar;
        // OnDestroysAvatar removes this subscription again, so an avatar reports pets only while
        // it exists.
        evt.Avatar.RegisterEvent(EntityEvent.EventType.GainsPet, OnGainsPet);
        mHealthExt = evt.Avatar.GetExtension<HealthExt>();

        PetOwnerExt petOwnerExt = evt.Avatar.GetExtension<PetOwnerExt>();
        if (petOwnerExt != null)
        {
            Entity primaryPet = petOwnerExt.GetPet(PetOwnerExt.PetSlotType.Primary);
            if (primaryPet != null)
            {
                SetPetData(primaryPet);
            }
        }

        // Pushes the HP line immediately instead of waiting for Process to notice a change.
        SetResourceString();
    }

    void OnDestroysAvatar(PlayerEvent playerEvent)
    {
        PlayerEvent.DestroysAvatar evt = playerEvent as PlayerEvent.DestroysAvatar;
        evt.Avatar.UnregisterEvent(EntityEvent.EventType.GainsPet, OnGainsPet);
        // Zeroing the cache means the next avatar's first Process call sees a difference and
        // resends, unless its values are also zero.
        mCurrentHP = 0;
        mCurrentMaxHP = 0;
        mCurrentSummonCount = 0;
        mHealthExt = null;
    }

    void OnGainsPet(Entity target, EntityEvent entityEvent)
    {
        EntityEvent.GainsPet evt = entityEvent as EntityEvent.GainsPet;
        SetPetData(evt.Pet);
    }

    void SetZoneData(ZoneData zoneData)
    {
        // The default text is the display name plus a one-based zone number, e.g. Index 0 yields
        // the name followed by 1. A rich-presence loc ID, when set, replaces it entirely.
        string zone = $"{Localizer.instance.GetLocString(zoneData.DisplayName)} {zoneData.Index+1}";
        if (zoneData.RichPresenceLocID != Localizer.InvalidLocID)
        {
            zone = Localizer.instance.GetLocString(zoneData.RichPresenceLocID);
        }

        mHandler.SetPresenceStatePrimary(zone);
        mHandler.SetPresenceImagePrimary(zoneData.RichPresenceImageTag, Localizer.instance.GetLocString(zoneData.DisplayName));
    }

    void SetPetData(Entity pet)
    {
        EntityData entityData = pet.Data;
        if (entityData != null)
        {
            // The image key is the data asset's name in lowercase. Pets with no data leave the
            // secondary image unchanged.
            mHandler.SetPresenceImageSecondary(entityData.name.ToLowerInvariant(), Localizer.instance.GetLocString(entityData.DisplayName));
        }
    }

    void SetResourceString()
    {
        if (mHealthExt != null)
        {
            int summonCount = GameData.Instance.GetUpgradeValue(Upgrade.summon_count);
            // With summon count 3, HP 12 and max 20 this gives 12/20 - Loop III. A count of 0
            // drops the loop suffix.
            if (summonCount > 0)
            {
                mHandler.SetPresenceStateSecondary($"{mHealthExt.CurrentHP}/{mHealthExt.MaxHP} - Loop {Util.ToRomanNumeral(summonCount)}");
            }
            else
            {
                mHandler.SetPresenceStateSecondary($"{mHealthExt.CurrentHP}/{mHealthExt.MaxHP}");
            }
        }
    }
}
}
