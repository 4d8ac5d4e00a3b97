/*
 * Ties one numbered player to its Rewired input, controller rumble and avatar entity in the
 * simulation. Initialize sets the ID and replay controller. SpawnAvatar then builds the avatar,
 * registers its input context and calls RestoreSaveData to apply upgrades and the auto-save.
 * RespawnAvatar swaps the current avatar for a fresh one, carrying thorium and nether across a
 * GameData reset, and DestroyAvatar tears the avatar down. Update runs each frame to push the
 * rumble level to joysticks, track the last used controller and show or hide the mouse cursor.
 * Listeners subscribe per PlayerEvent type and hear about spawns, destructions and controller
 * changes.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using BehaviorDesigner.Runtime;
using Rewired;
using TMPro;

namespace Landetor
{
   /// <summary>
   /// Lives on a scene object whose transform becomes the parent of the spawned avatar and
   /// familiar, so they are created under this player.
   /// </summary>
   public class SimulationPlayer : MonoBehaviour
   {
      public int ID { get; private set; }
      public Entity Avatar { get; private set; }

      /// <summary>
      /// Looked up from Rewired on every access using ID, so it only refers to the intended player
      /// once Initialize has set the ID.
      /// </summary>
      public Rewired.Player Input => Rewired.ReInput.players.GetPlayer(ID);

      /// <summary>
      /// True when Rewired reports a mouse or at least one joystick assigned to this player; a
      /// keyboard alone does not count.
      /// </summary>
      public bool Connected => Input.controllers.hasMouse || Input.controllers.joystickCount > 0;

      public ReplayController ReplayController => mReplayController;

      /// <summary>
      /// Only a flag: DisableInput and EnableInput flip it, and SpawnAvatar clears it. Other code
      /// has to read it to actually gate avatar control.
      /// </summary>
      public bool InputEnabled { get; private set; }

      /// <summary>
      /// The event type's integer value indexes the handler array. Types whose value is past the
      /// end of the array are silently ignored here.
      /// </summary>
      public void RegisterEvent(PlayerEvent.EventType type, EventHandler handler)
      {
         int idx = (int)type;
         if (idx < Events.Length)
            Events[idx] += handler;
      }

      /// <summary>
      /// Mirrors RegisterEvent; removing a handler that was never added leaves the slot unchanged.
      /// </summary>
      public void UnregisterEvent(PlayerEvent.EventType type, EventHandler handler)
      {
         int idx = (int)type;
         if (idx < Events.Length)
            Events[idx] -= handler;
      }

      /// <summary>
      /// Indexes the handler array by the event type without the length check used when
      /// registering; a slot with no handlers is skipped by the null-conditional call.
      /// </summary>
      public void FireEvent(PlayerEvent playerEvent)
      {
         int idx = (int)playerEvent.Type;
         Events[idx]?.Invoke(playerEvent);
      }

      /// <summary>
      /// Must run before Update or any avatar call, because Input depends on ID and Shutdown uses
      /// the replay controller created here.
      /// </summary>
      public void Initialize(int id)
      {
         ID = id;

         mReplayController = new ReplayController();
         mReplayController.Initialize(this);
      }

      public void Shutdown()
      {
         mReplayController.Shutdown();
      }

      /// <summary>
      /// The order matters: rumble first uses the previous frame's controller, then the last active
      /// controller is refreshed, then cursor visibility is decided from the refreshed value.
      /// </summary>
      void Update()
      {
         // A dead avatar forces rumble to zero. Pending callbacks from Rumble still subtract
         // later, but Clamp01 keeps the level from going below 0.
         if (Avatar != null && Avatar.Alive == false)
            mRumbleAccumulator = 0;

         // set rumble

         for (int i = 0; i < Input.controllers.joystickCount; ++i)
         {
            // The same accumulated level is written to both motors of every vibrating joystick
            // each frame, so vibration lasts until the accumulator drops.
            var joystick = Input.controllers.Joysticks[i];

            if (joystick.supportsVibration)
               joystick.SetVibration(mRumbleAccumulator, mRumbleAccumulator);
         }

         var lastActiveController = GetLastActiveController();
         // mLastActiveController starts null, so the first Update always fires ChangesController
         // once.
         if (mLastActiveController != lastActiveController)
         {
            mLastActiveController = lastActiveController;
            FireEvent(new PlayerEvent.ChangesController(this));
         }

         // show/hide mouse cursor

         if (mLastActiveController != null && Input.controllers.hasMouse)
         {
            // Any mouse movement restarts a 0.5 second window. The window starts from (-1, -1), so
            // the first differing reading also counts as movement.
            if (mPreviousMousePosition != Input.controllers.Mouse.screenPosition)
            {
               mPreviousMousePosition = Input.controllers.Mouse.screenPosition;
               mMouseTimer = 0.5f;
            }

            mMouseTimer -= Time.deltaTime;

            // With a joystick in use, the cursor shows only while the mouse has moved within the
            // last half second. With keyboard or mouse, it always shows.
            if (mLastActiveController.type == ControllerType.Joystick)
            {
               Cursor.visible = mMouseTimer > 0;

               Game.Instance.Hud.EnableMouse(Cursor.visible);
               Game.Instance.PopupManager.EnableMouse(Cursor.visible);
            }
            else
            {
               Cursor.visible = true;

               Game.Instance.Hud.EnableMouse(true);
               Game.Instance.PopupManager.EnableMouse(true);
            }
         }
      }

      /// <summary>
      /// Only one avatar may exist per player; a second call logs an error and returns without
      /// touching anything.
      /// </summary>
      public void SpawnAvatar(Vector3 position, SharedEntity globalPlayer, string spawnTrigger = "spawn")
      {
         if (Avatar != null)
         {
            Debug.LogError("Avatar already spawned!");
            return;
         }

         // determine gender

         var gender = Rand.Chance(0.5f) ? PlayerCharacterData.GenderType.Male : PlayerCharacterData.GenderType.Female;

         // A stored character record for the peon overrides the random 50/50 gender roll, so the
         // coin flip only decides a brand-new peon.
         var peonChar = GameData.Instance.GetPCData(GameData.Instance.PeonID);
         if (peonChar != null)
         {
            gender = peonChar.Gender;
         }

         // spawn peon

         var peonEntity = Resources.Load<Entity>(gender == PlayerCharacterData.GenderType.Male ? "Entities/Avatars/Peon" : "Entities/Avatars/PeonF");

         // Spawned with this player's ID and parented under this object's transform.
         Avatar = Game.Instance.Simulation.SpawnEntity(peonEntity, position, Quaternion.identity, ID, null, transform);

         // Publishes the new avatar through the shared behaviour-tree variable so trees reading it
         // target this entity.
         globalPlayer.Value = Avatar;

         // generate name/color

         if (string.IsNullOrEmpty(GameData.Instance.PeonName))
         {
            // Name and color are generated once and stored in GameData, so later spawns and
            // respawns reuse the same name and paint.
            var name = Game.Instance.NamesManager.GetRandomName(gender);

            GameData.Instance.SetPeonName(name);
         }

         Avatar.Data.DisplayName.Text = GameData.Instance.PeonName;

         // A stored color of 0 is treated as unset and triggers a random pick.
         if (GameData.Instance.PeonColor == 0)
         {
            var color = GameData.Instance.GetRandomPeonColor();
            GameData.Instance.SetPeonColor(color);
         }

         var paletteSource = Avatar.GetComponentInChildren<PeonPaletteSource>();
         if (paletteSource != null)
         {
            paletteSource.SetColor(GameData.Instance.PeonColor);
         }

         // set peon guid

         GameData.Instance.SetPeonID(Avatar.Data.guid);

         // spawn familiar

         foreach (var pet in GameData.Instance.Familiars)
         {
            // Only an entry whose data is FamiliarData and whose guid matches the saved familiar
            // is spawned, then equipped in the primary slot. The loop stops at the first match.
            if (pet.Entity.Data is FamiliarData && pet.Entity.Data.guid == GameData.Instance.Familiar)
            {
               GameData.Instance.SetFamiliar(pet.Entity.Data);

               var familiar = Game.Instance.Simulation.SpawnEntity(pet.Entity, position, Quaternion.identity, ID, Avatar, transform);

               var owner = Avatar.GetExtension<PetOwnerExt>();
               if (owner != null)
                  owner.EquipPet(familiar, PetOwnerExt.PetSlotType.Primary);

               break; // only spawn first familiar
            }
         }

         // The avatar's input context is registered before RestoreSaveData, and input is left
         // disabled until a caller invokes EnableInput.
         mAvatarInputContext = Avatar.GetComponent<InputContext>();
         Game.Instance.InputSystem.AddContext(ID, mAvatarInputContext);

         DisableInput();

         RestoreSaveData();

         // Listeners are told only after save data has been restored, so they see the avatar's
         // final equipment and stats.
         FireEvent(new PlayerEvent.SpawnsAvatar(this, Avatar));

         Avatar.SetAnimationTrigger(spawnTrigger);
      }

      /// <summary>
      /// Does nothing when no avatar exists. The event fires before removal so handlers can still
      /// read the avatar, and each destruction increments the peon_count upgrade value by one.
      /// </summary>
      public void DestroyAvatar()
      {
         if (Avatar != null)
         {
            FireEvent(new PlayerEvent.DestroysAvatar(this, Avatar));

            Game.Instance.InputSystem.RemoveContext(ID, mAvatarInputContext);
            Game.Instance.Simulation.DestroyEntity(Avatar);
            Avatar = null;

            GameData.Instance.IncrementUpgradeValue(Upgrade.peon_count, 1);
         }
      }

      /// <summary>
      /// Expects a current avatar. The old entity is made non-persistent and moved into the current
      /// room, so it stays there while the new avatar is parented to this player.
      /// </summary>
      public void RespawnAvatar(SharedEntity globalPlayer)
      {
         FireEvent(new PlayerEvent.DestroysAvatar(this, Avatar));

         Game.Instance.InputSystem.RemoveContext(ID, mAvatarInputContext);

         Avatar.Persistent = false;
         Avatar.transform.SetParent(Game.Instance.Simulation.Zone.CurrentRoom.transform);

         // cache nether and thorium

         var inventory = Avatar.GetExtension<InventoryExt>();
         // Thorium and nether are read before GameData.Reset so they survive the reset and are
         // written back onto the new inventory.
         var currentThorium = inventory.GetResource(GameData.Instance.ThoriumResource);
         var currentNether = inventory.GetResource(GameData.Instance.NetherResource);

         var pc = Avatar.Data as PlayerCharacterData;

         // spawn new avatar

         var peonEntity = Resources.Load<Entity>(pc.Gender == PlayerCharacterData.GenderType.Male ? "Entities/Avatars/Peon" : "Entities/Avatars/PeonF");

         // Avatar.Position on the right is read before the assignment, so the new avatar appears
         // where the old one stood.
         Avatar = Game.Instance.Simulation.SpawnEntity(peonEntity, Avatar.Position, Quaternion.identity, ID, null, transform);

         globalPlayer.Value = Avatar;
         Avatar.SetAnimationTrigger("resurrect");

         Avatar.UpdateAnimator();

         // Reset runs after the new avatar exists and before RestoreAltarItem, which re-applies
         // altar drop counts afterwards.
         GameData.Instance.Reset();

         RestoreAltarItem();

         // update grayscale state

         var visualExt = Avatar.GetExtension<VisualExt>();
         // The new avatar is marked to ignore the grayscale effect.
         if (visualExt != null) visualExt.IgnoreGrayscale = true;

         // set upgrade values

         var scratchPad = Avatar.GetExtension<ScratchPadExt>();
         if (scratchPad != null)
         {
            // These four scratch values are refreshed here because the respawn path does not call
            // RestoreSaveData, which sets them for a fresh spawn.
            scratchPad.SetScratchValue("show_enemy_hp", GameData.Instance.GetUpgradeValue(Upgrade.show_enemy_hp));
            scratchPad.SetScratchValue("geckos_foot", GameData.Instance.GetUpgradeValue(Upgrade.geckos_foot));
            scratchPad.SetScratchValue("big_bomb_upgrade", GameData.Instance.GetUpgradeValue(Upgrade.big_bomb_upgrade));
            scratchPad.SetScratchValue("speedboost_boots", GameData.Instance.GetUpgradeValue(Upgrade.speedboost_boots));
         }

         // update resources

         inventory = Avatar.GetExtension<InventoryExt>();
         if (inventory != null)
         {
            // Adds one potion slot to the fresh inventory.
            inventory.AddPotionSlot();

            inventory.SetResource(GameData.Instance.ThoriumResource, currentThorium);
            inventory.SetResource(GameData.Instance.NetherResource, currentNether);

            ItemData crownItem = null;
            int otherMineCount = GameData.Instance.GetUpgradeValue(Upgrade.othermine_count);
            // Walks the crown collection in order and keeps the last item whose UserData does not
            // exceed othermine_count. For example, UserData 0, 2, 5 with a count of 3 picks the
            // item with 2. This only works as intended if the collection is sorted by UserData.
            foreach (ItemData oc in GameData.Instance.CrownCollection)
            {
               if (oc.UserData > otherMineCount)
               {
                  break;
               }
               crownItem = oc;
            }

            // The chosen crown's pickup behaviour runs with the avatar as both owner and target.
            Game.Instance.BehaviorTreeRunner.Run(crownItem.PickedUpBehavior, Avatar, Avatar);
         }

         // copy paint job

         var paletteSource = Avatar.GetComponentInChildren<PeonPaletteSource>();
         if (paletteSource != null)
         {
            paletteSource.SetColor(GameData.Instance.PeonColor);
         }

         // Unlike SpawnAvatar, input is not disabled here, so InputEnabled keeps whatever value it
         // had before the respawn.
         mAvatarInputContext = Avatar.GetComponent<InputContext>();
         Game.Instance.InputSystem.AddContext(ID, mAvatarInputContext);

         FireEvent(new PlayerEvent.SpawnsAvatar(this, Avatar));
      }

      /// <summary>
      /// Only applies while a joystick is the last active controller and the rumble setting is on.
      /// The amount is added and clamped to 0..1, and a DOTween callback subtracts the same amount
      /// after duration seconds. From 0.8, Rumble(0.5, 1) gives 1.0, then 0.5 after one second, not
      /// 0.8. A duration of 0 or less adds the amount with no scheduled removal.
      /// </summary>
      public void Rumble(float amount, float duration)
      {
         if (IsUsingJoystick() && GameData.Instance.ControllerRumble)
         {
            mRumbleAccumulator = Mathf.Clamp01(mRumbleAccumulator + amount);

            if (duration > 0)
            {
               var seq = DOTween.Sequence();
               seq.InsertCallback(duration, () =>
               {
                  mRumbleAccumulator = Mathf.Clamp01(mRumbleAccumulator - amount);
               });
               seq.Play();
            }
         }
      }

      public void EnableInput()
      {
         InputEnabled = true;
      }
   
      public void DisableInput()
      {
         InputEnabled = false;
      }

      /// <summary>
      /// Mouse use never counts here, because GetLastActiveController reports a mouse as the
      /// keyboard.
      /// </summary>
      public bool IsUsingJoystick()
      {
         return mLastActiveController != null && mLastActiveController.type == ControllerType.Joystick;
      }

      /// <summary>
      /// Takes a dotted name such as "Move.-.c". The first part is the action and the rest are
      /// modifiers. It returns a TextMeshPro sprite tag when the joystick's sprite asset has the
      /// element, "[element]" for any other mapped element, an empty string when a modifier fails,
      /// and the bare action name when no controller or map matches.
      /// </summary>
      public string GetInputActionSpriteName(string actionName)
      {
         if (mLastActiveController != null)
         {
            var seperators = actionName.Split(new[] { '.' });
            actionName = seperators[0]; // the first seperator is the action name

            // The modifiers are parsed again for each map, but the result depends only on the name
            // and the controller type, so every map sees the same type and pole.
            foreach (var map in Input.controllers.maps.GetMaps(mLastActiveController))
            {
               var type = ControllerElementType.Button;
               var pole = Pole.Positive;

               // "+" or "-" switches the lookup from button to axis with that pole. "k" and "c"
               // pass only for the matching controller type. Any other token, or a failed "k" or
               // "c", returns an empty string at once.
               for (int i = 1; i < seperators.Length; i++)
               {
                  var sep = seperators[i];

                  // + means positive axis
                  // - means negative axis
                  // k means keyboard only
                  // c means controller only

                  if (sep == "+")
                  {
                     type = ControllerElementType.Axis;
                     pole = Pole.Positive;
                  }
                  else if (sep == "-")
                  {
                     type = ControllerElementType.Axis;
                     pole = Pole.Negative;
                  }
                  else if (sep == "k" && mLastActiveController.type == ControllerType.Keyboard)
                  {
                  }
                  else if (sep == "c" && mLastActiveController.type == ControllerType.Joystick)
                  {
                  }
                  else
                  {
                     return string.Empty;
                  }
               }

               ActionElementMap actionMap = null;

               if (type == ControllerElementType.Button)
               {
                  actionMap = map.GetFirstElementMapWithAction(actionName);
               }
               else if (type == ControllerElementType.Axis)
               {
                  // Axis lookup keeps the first element map that has the requested pole, so
                  // "Move.-" finds the negative half of a split axis.
                  var actionMaps = map.GetElementMapsWithAction(actionName);
                  foreach (var am in actionMaps)
                  {
                     if (am.elementType == type && am.axisContribution == pole)
                     {
                        actionMap = am;
                        break;
                     }
                  }
               }

               if (actionMap != null)
               {
                  if (mLastActiveController.type == ControllerType.Joystick)
                  {
                     var joystick = mLastActiveController as Joystick;

                     TMP_SpriteAsset spriteAsset;
                     // Uses the sprite asset registered for the joystick's hardware type; the tag
                     // is emitted only if that asset contains a sprite named after the element.
                     if (Game.Instance.InputSystem.GetSpriteAsset(joystick.hardwareTypeGuid, out spriteAsset))
                     {
                        var spriteIndex = spriteAsset.GetSpriteIndexFromName(actionMap.elementIdentifierName);
                        if (spriteIndex != -1)
                        {
                           return $"<sprite=\"{spriteAsset.name}\" name=\"{actionMap.elementIdentifierName}\">";
                        }
                     }
                  }
                  // default: show action name
                  return $"[{actionMap.elementIdentifierName}]";
               }
            }
         }
         return actionName;
      }

      /// <summary>
      /// Never returns a mouse: with no recent activity it falls back to the first joystick, and
      /// then a mouse or no controller becomes the keyboard.
      /// </summary>
      Rewired.Controller GetLastActiveController()
      {
         var lastActiveController = Input.controllers.GetLastActiveController();

         if (lastActiveController == null && Input.controllers.joystickCount > 0)
         {
            lastActiveController = Input.controllers.Joysticks[0];
         }

         if (lastActiveController == null || lastActiveController.type == ControllerType.Mouse)
            lastActiveController = Input.controllers.Keyboard;

         return lastActiveController;
      }

      /// <summary>
      /// Expects a spawned avatar with health, inventory, stats, pet-owner and scratch-pad
      /// extensions. Events stay off until the end, so each upgrade, equip and resource change is
      /// applied without raising avatar events.
      /// </summary>
      public void RestoreSaveData()
      {
         var health = Avatar.GetExtension<HealthExt>();
         var inventory = Avatar.GetExtension<InventoryExt>();
         var stats = Avatar.GetExtension<StatsExt>();
         var owner = Avatar.GetExtension<PetOwnerExt>();
         var scratchPad = Avatar.GetExtension<ScratchPadExt>();

         // disable avatar events

         Avatar.EventsEnabled = false;

         // force altar item restore

         RestoreAltarItem();

         GameData.AutoSaveData saveData;

         // Story mode applies one modifier per upgrade level. For example, pickaxe_upgrade 3 adds
         // three +4 modifiers to each of damageCategory1 and damageCategory2, +12 in total, and
         // tunic_upgrade 2 adds +40 MaxHP.
         if (Game.Instance.Mode == Game.GameMode.Story)
         {
            // pickaxe upgrade damage
            for (int i = 0; i < GameData.Instance.GetUpgradeValue(Upgrade.pickaxe_upgrade); ++i)
            {
               Avatar.AddModifier(Modifier.Create<DamageExt>("damageCategory1", Modifier.Increment, 4)); // axe
               Avatar.AddModifier(Modifier.Create<DamageExt>("damageCategory2", Modifier.Increment, 4)); // pickaxe
            }

            // glove upgrade
            for (int i = 0; i < GameData.Instance.GetUpgradeValue(Upgrade.glove_upgrade); ++i)
            {
               Avatar.AddModifier(Modifier.Create<DamageExt>("damageCategory3", Modifier.Increment, 3)); // glove
            }

            // counterweight upgrade
            for (int i = 0; i < GameData.Instance.GetUpgradeValue(Upgrade.counterweight_upgrade); ++i)
            {
               Avatar.AddModifier(Modifier.Create<DamageExt>("ThrowRange", Modifier.Increment, 1)); // glove throw range
            }

            // bomb upgrade
            for (int i = 0; i < GameData.Instance.GetUpgradeValue(Upgrade.bomb_upgrade); ++i)
            {
               Avatar.AddModifier(Modifier.Create<DamageExt>("damageCategory4", Modifier.Increment, 10)); // bomb
            }

            // tunic upgrade
            for (int i = 0; i < GameData.Instance.GetUpgradeValue(Upgrade.tunic_upgrade); ++i)
            {
               Avatar.AddModifier(Modifier.Create<HealthExt>("MaxHP", Modifier.Increment, 20)); // hp
            }

            // potion duration upgrade
            for (int i = 0; i < GameData.Instance.GetUpgradeValue(Upgrade.drink_duration); ++i)
            {
               // Each drink_duration level applies the configured drink-duration status effect
               // once more with default data.
               health.AddStatusEffect(GameData.Instance.DrinkDuration, new StatusEffectExt.StatusEffectData(), Avatar);
            }

            // potion upgrade
            for (int i = 0; i < GameData.Instance.GetUpgradeValue(Upgrade.potion_count); ++i)
            {
               inventory.AddPotionSlot();
            }

            // other upgrades

            scratchPad.SetScratchValue("altar_blessing_count", GameData.Instance.GetUpgradeValue(Upgrade.altar_blessing_count));
            scratchPad.SetScratchValue("shaker", GameData.Instance.GetUpgradeValue(Upgrade.shaker));
            scratchPad.SetScratchValue("shop_transmute_machine", GameData.Instance.GetUpgradeValue(Upgrade.shop_transmute_machine));
            scratchPad.SetScratchValue("shop_food", GameData.Instance.GetUpgradeValue(Upgrade.shop_food));
            scratchPad.SetScratchValue("shop_basic_item", GameData.Instance.GetUpgradeValue(Upgrade.shop_basic_item));
            scratchPad.SetScratchValue("shop_potion_relic", GameData.Instance.GetUpgradeValue(Upgrade.shop_potion_relic));
         }
         else if (Game.Instance.Mode == Game.GameMode.Rogue)
         {
            // Rogue mode gets a single extra potion slot and none of the story upgrades.
            inventory.AddPotionSlot();
         }

         // These four scratch values are set in every mode, after the mode-specific upgrades.
         scratchPad.SetScratchValue("show_enemy_hp", GameData.Instance.GetUpgradeValue(Upgrade.show_enemy_hp));
         scratchPad.SetScratchValue("geckos_foot", GameData.Instance.GetUpgradeValue(Upgrade.geckos_foot));
         scratchPad.SetScratchValue("big_bomb_upgrade", GameData.Instance.GetUpgradeValue(Upgrade.big_bomb_upgrade));
         scratchPad.SetScratchValue("speedboost_boots", GameData.Instance.GetUpgradeValue(Upgrade.speedboost_boots));

         // With a valid auto-save the avatar is rebuilt from it. Otherwise it starts at full HP,
         // using MaxHP after the tunic modifiers, with resources taken from upgrade values.
         saveData = GameData.Instance.ActiveSaveData.AutoSaveData;
         if (saveData.IsValid)
         {
            // equipment
            inventory.EquipEquipment(GameData.Instance.GetEquipment(saveData.bomb), "bomb");
            inventory.EquipEquipment(GameData.Instance.GetEquipment(saveData.gloves), "gloves");
            inventory.EquipEquipment(GameData.Instance.GetEquipment(saveData.weapon), "weapon");
            inventory.EquipEquipment(GameData.Instance.GetEquipment(saveData.hat), "hat");

            // status effects
            var effects = new List<KeyValuePair<StatusEffectExt, GameData.AutoSaveData.StatusEffectData>>();
            foreach (var statusEffect in saveData.statusEffects)
            {
               var statusEffectExt = GameData.Instance.GetStatusEffect(statusEffect.id);
               if (statusEffectExt != null)
               {
                  effects.Add(new KeyValuePair<StatusEffectExt, GameData.AutoSaveData.StatusEffectData>(statusEffectExt, statusEffect));
               }
            }
            // Effects are sorted by LoadOrder. Those below 2 are applied now, and those at 2 or
            // above wait until HP and resources are set.
            effects.Sort((KeyValuePair<StatusEffectExt, GameData.AutoSaveData.StatusEffectData> lhs, KeyValuePair<StatusEffectExt, GameData.AutoSaveData.StatusEffectData> rhs) => lhs.Key.LoadOrder.CompareTo(rhs.Key.LoadOrder));
            foreach (var statusEffect in effects)
            {
               if (statusEffect.Key.LoadOrder < 2) // altar_potion/collectors_thirst last
               {
                  // add without stats overrides
                  health.AddStatusEffect(statusEffect.Key, new StatusEffectExt.StatusEffectData(statusEffect.Value.level, statusEffect.Value.duration, statusEffect.Value.userData, statusEffect.Value.userString, string.Empty, statusEffect.Value.sticky), Avatar);
               }
            }

            // modifiers
            foreach (var modifier in saveData.modifiers)
            {
               Avatar.AddModifier(Modifier.Create(modifier.id, modifier.typeName, modifier.memberName, modifier.operatorName, modifier.boolAmount, modifier.floatAmount));
            }

            // familiars
            if (saveData.familiarXP.Count > 0)
            {
               // A saved familiar the owner lacks is spawned from the familiar list and equipped
               // in the primary slot, then its XP is restored and its level recalculated from that
               // XP.
               foreach (var familiarXP in saveData.familiarXP)
               {
                  var familiar = owner.GetPet(familiarXP.id);
                  if (familiar == null)
                  {
                     foreach (var pet in GameData.Instance.Familiars)
                     {
                        if (pet.Entity.Data is FamiliarData && pet.Entity.Data.guid == familiarXP.id)
                        {
                           GameData.Instance.SetFamiliar(pet.Entity.Data);
                           familiar = Game.Instance.Simulation.SpawnEntity(pet.Entity, Avatar.Position, Quaternion.identity, ID, Avatar, transform);
                           owner.EquipPet(familiar, PetOwnerExt.PetSlotType.Primary);
                           break;
                        }
                     }
                  }

                  var inv = familiar.GetExtension<InventoryExt>();
                  if (inv != null)
                  {
                     inv.SetResource(GameData.Instance.XPResource, familiarXP.xp);
                  }

                  var pe = familiar.GetExtension<PetExt>();
                  if (pe != null)
                  {
                     pe.CalculateLevel();
                  }
               }
            }
            else
            {
               // un-equip primary familiar
               owner.UnequipPet(PetOwnerExt.PetSlotType.Primary);
            }

            // histories
            foreach (var id in saveData.dropHistory)
            {
               var itemData = GameData.Instance.GetItemData(id);
               if (itemData != null) ++itemData.DropCount;
            }

            foreach (var id in saveData.killHistory)
            {
               var enemyData = GameData.Instance.GetEnemyData(id);
               if (enemyData != null) stats.AddToKillHistory(enemyData);
            }

            foreach (var id in saveData.pickupHistory)
            {
               var itemData = GameData.Instance.GetItemData(id);
               if (itemData != null) stats.AddToPickupHistory(itemData);
            }

            foreach (var id in saveData.prayHistory)
            {
               var itemData = GameData.Instance.GetItemData(id);
               if (itemData != null) stats.AddToPrayHistory(itemData);
            }

            // set timer
            stats.SetTimer(saveData.timer);

            // set health values
            health.SetCurrentHP(saveData.hp);
            health.SetPadding(saveData.padding);

            // set resource values
            inventory.SetResource(GameData.Instance.GoldResource, saveData.gold);
            inventory.SetResource(GameData.Instance.ThoriumResource, saveData.thorium);
            inventory.SetResource(GameData.Instance.NetherResource, saveData.nether);
            inventory.SetResource(GameData.Instance.BombResource, saveData.bombs);
            inventory.SetResource(GameData.Instance.KeyResource, saveData.keys);

            // altar effects
            foreach (var statusEffect in effects)
            {
               if (statusEffect.Key.LoadOrder >= 2) // altar_potion/collectors_thirst go next
               {
                  health.AddStatusEffect(statusEffect.Key, new StatusEffectExt.StatusEffectData(statusEffect.Value.level, statusEffect.Value.duration, statusEffect.Value.userData, statusEffect.Value.userString, string.Empty, statusEffect.Value.sticky), Avatar);
               }
            }

            // equip potions
            foreach (var id in saveData.potions)
            {
               // Plain potion ids are equipped with a value of 5; entries in potionDatas carry
               // their own saved currentHP.
               inventory.EquipPotion(GameData.Instance.GetEquipment(id), 5);
            }

            foreach (var potionData in saveData.potionDatas)
            {
               inventory.EquipPotion(GameData.Instance.GetEquipment(potionData.id), potionData.currentHP);
            }
         }
         else
         {
            health.SetCurrentHP(health.MaxHP);
            inventory.SetResource(GameData.Instance.GoldResource, GameData.Instance.GetUpgradeValue(Upgrade.gold_retained));
            inventory.SetResource(GameData.Instance.ThoriumResource, GameData.Instance.GetUpgradeValue(Upgrade.thorium_collected));
            inventory.SetResource(GameData.Instance.NetherResource, GameData.Instance.GetUpgradeValue(Upgrade.nether_collected));
         }

         // Events come back on before the rebind loop, so the AnimationRebind events below are
         // delivered.
         Avatar.EventsEnabled = true;

         // refresh exposed attributes on equipment

         foreach (var slot in inventory.EquipmentSlots)
         {
            // Every equipped item gets an AnimationRebind at the avatar's position so its exposed
            // attributes refresh against the new avatar.
            if (slot.equipment != null)
            {
               slot.equipment.Entity.FireEvent(new EntityEvent.AnimationRebind(Avatar.Position));
            }
         }
      }

      /// <summary>
      /// Raises the drop count of the stored altar item and of every relic whose ComboResult is
      /// that item. Calling it twice raises the counts twice, and nothing happens when the altar
      /// item id does not resolve.
      /// </summary>
      void RestoreAltarItem()
      {
         var altarItem = GameData.Instance.GetItemData(GameData.Instance.AltarItemID);
         if (altarItem != null)
         {
            ++altarItem.DropCount;

            // add accompanying relics

            foreach (var relic in GameData.Instance.RelicCollection)
            {
               var itemData = relic as ItemData;

               if (itemData.ComboResult == altarItem)
               {
                  ++itemData.DropCount;
               }
            }
         }
      }

      /// <summary>
      /// The context registered with the input system for the current avatar; it is kept so the
      /// same context can be removed on destroy or respawn.
      /// </summary>
      private InputContext mAvatarInputContext = null;

      /// <summary>
      /// Shared rumble level in 0..1. Rumble adds to it and its delayed callbacks subtract from it;
      /// Update writes it to the joysticks and zeroes it when the avatar is dead.
      /// </summary>
      float mRumbleAccumulator = 0;

      /// <summary>
      /// One multicast handler slot per PlayerEvent.EventType value, indexed by the enum's integer
      /// value; four slots.
      /// </summary>
      EventHandler[] Events = new EventHandler[4];

		// mouse
		float mMouseTimer = 0;
		/// <summary>
		/// Last observed mouse position. Update compares against it to restart the half-second
		/// cursor window whenever the mouse moves.
		/// </summary>
		Vector2 mPreviousMousePosition = new Vector2(-1, -1);

		// controller
		Rewired.Controller mLastActiveController = null;

      // replays

      ReplayController mReplayController = null;

      /// <summary>
      /// Signature shared by every PlayerEvent listener; the event object carries its own type.
      /// </summary>
      public delegate void EventHandler(PlayerEvent playerEvent);

   }
}
