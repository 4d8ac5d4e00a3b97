/*
 * Turns one player's input into avatar actions each frame: pause, minimap, book and speed toggles,
 * movement and facing, potions, and weapon, glove, jump and bomb abilities. Popup and prompt
 * contexts derive from this class and call base.Tick to keep the avatar playable behind them. The
 * only state kept between frames is mDirectionOverride. Shutdown clears movement when a non-avatar
 * context takes over.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using Rewired;

namespace Landetor
{
	public class PeonAvatarControllerContext : InputContext
	{
		/// <summary>
		/// Holds the direction chosen when both opposing buttons of an axis are held. Every write
		/// assigns a vector, so Value is always safe to read.
		/// </summary>
		private Nullable<Vector3> mDirectionOverride = Vector3.zero;
		
		static float kDiagonal = 0.8f;

		public override bool CanBeDisabled { get { return true; } }

		/// <summary>
		/// Clears the UI selection so no UI element stays selected while the avatar is controlled.
		/// </summary>
		public override void Activate(SimulationPlayer player) {
			base.Activate(player);

			EventSystem.current.SetSelectedGameObject(null);
		}

		public override void Tick(SimulationPlayer player) {
			Entity playerAvatar = player.Avatar;

			MoverExt mover = playerAvatar.GetExtension<MoverExt>();
			FacingExt facing = playerAvatar.GetExtension<FacingExt>();
			CasterExt caster = playerAvatar.GetExtension<CasterExt>();
			InventoryExt inventory = playerAvatar.GetExtension<InventoryExt>();
			HealthExt health = playerAvatar.GetExtension<HealthExt>();

			EquipmentExt weapon = inventory.GetEquipment("weapon", 0);
			EquipmentExt gloves = inventory.GetEquipment("gloves", 0);
			CasterExt potionCaster = null;

			if (inventory.ActivePotion != null) {
				potionCaster = inventory.ActivePotion.Entity.GetExtension<CasterExt>();
			}

			// A dead or inactive avatar gets its movement zeroed, and no other input is read that
			// frame.
			if (!playerAvatar.Alive || !playerAvatar.gameObject.activeInHierarchy) {
				mover.MoveDirection = Vector3.zero;
				return;
			}

			// Action ids here are raw numbers. Ids 55 and 56 match the defaults that
			// PausePopupContext and BookPopupContext use to close those popups.
			if (player.Input.GetButtonDown(55)) {
				Game.Instance.Hud.ShowPausePopup(playerAvatar);
			}

			if (player.Input.GetButtonDown(67) && !Game.Instance.Simulation.Zone.MovingRooms) {
				Game.Instance.Hud.MiniMap.Toggle();
			}

			if (player.Input.GetButtonDown(68)) {
				GameData.Instance.SpeedBoots = !GameData.Instance.SpeedBoots;
			}

			if (player.Input.GetButtonDown(56) && GameData.Instance.GetUpgradeValue(Upgrade.tome_unlocked) > 0) {
				Game.Instance.Hud.ShowBookPopup(playerAvatar);
			}
			
            bool walk = player.Input.GetButton(43);
            bool lockFacing = player.Input.GetButton(63);

            Vector3 moveDirection = new Vector3(player.Input.GetAxis(2), 0f, player.Input.GetAxis(3));

            // Analog input snaps to an axis when one component is more than three times the other;
            // for example, (0.9, 0.2) becomes (0.9, 0). Any real input clears the override.
            if (moveDirection.sqrMagnitude > 0f) {
                if (Mathf.Abs(moveDirection.x) > Mathf.Abs(moveDirection.z) * 3f) {
                    moveDirection.z = 0f;
                }

                if (Mathf.Abs(moveDirection.z) > Mathf.Abs(moveDirection.x) * 3f) {
                    moveDirection.x = 0f;
                }

                mDirectionOverride = Vector3.zero;
            }
            else {
                // The axes read zero here, which also happens when opposing buttons are both held.
                // The newer press wins: holding right and then adding left sets left, and that
                // choice persists while both stay held because no branch matches. Releasing both
                // axes resets the override to zero.
                if (
                    player.Input.GetButton(2) &&
                    player.Input.GetButtonPrev(2) &&
                    player.Input.GetNegativeButton(2) &&
                    !player.Input.GetNegativeButtonPrev(2)
                    ) {
                    mDirectionOverride = Vector3.left;
                }
                else if (
                    player.Input.GetNegativeButton(2) &&
                    player.Input.GetNegativeButtonPrev(2) &&
                    player.Input.GetButton(2) &&
                    !player.Input.GetButtonPrev(2)
                    ) {
                    mDirectionOverride = Vector3.right;
                }
                else if (
                    player.Input.GetButton(3) &&
                    player.Input.GetButtonPrev(3) &&
                    player.Input.GetNegativeButton(3) &&
                    !player.Input.GetNegativeButtonPrev(3)
                    ) {
                    mDirectionOverride = Vector3.back;
                }
                else if (
                    player.Input.GetNegativeButton(3) &&
                    player.Input.GetNegativeButtonPrev(3) &&
                    player.Input.GetButton(3) &&
                    !player.Input.GetButtonPrev(3)
                    ) {
                    mDirectionOverride = Vector3.forward;
                }
                else if (
                    !player.Input.GetButton(2) &&
                    !player.Input.GetButton(3)
                    ) {
                    mDirectionOverride = Vector3.zero;
                }

                moveDirection = mDirectionOverride.Value;
            }

            // An exact diagonal such as (1,0,1) becomes (0.81,0,0.8), with magnitude about 1.14.
            if (Mathf.Abs(moveDirection.x) == 1f && Mathf.Abs(moveDirection.z) == 1f) {
                moveDirection = new Vector3(moveDirection.x * (kDiagonal + 0.01f), moveDirection.y, moveDirection.z * kDiagonal);
            }

			// Unless action 63 locks facing, the avatar turns toward movement above the deadzone.
			// Otherwise it is re-set to its current FacingAngle.
			if (!lockFacing) {
                if (moveDirection.magnitude > GameData.Instance.Deadzone) {
                    facing.LookTowards(moveDirection);
                }
                else {
                    facing.SetRotation(Vector3.up * facing.FacingAngle);
                }
            }
			
			// Holding action 43 zeroes movement but still allows the facing update above.
			mover.MoveDirection = !walk && moveDirection.magnitude > GameData.Instance.Deadzone ? moveDirection : Vector3.zero;

			// Axes 64 and 65 turn the avatar even while facing is locked. They run after the
			// movement facing, so they take precedence.
			Vector3 facingDirection = new Vector3(player.Input.GetAxis(64), 0f, player.Input.GetAxis(65));

			if (facingDirection.sqrMagnitude > 0f) {
				facing.LookTowards(facingDirection);
			}

			if (potionCaster != null) {
				// A press maps to Stage1 and a release to Stage2; with neither, the ability is not
				// called.
				ActivationStage triggerAbilityStage = player.Input.GetButtonDown(13) ? ActivationStage.Stage1 : (player.Input.GetButtonUp(13) ? ActivationStage.Stage2 : ActivationStage.Disabled);

				if (triggerAbilityStage != ActivationStage.Disabled) {
					potionCaster.UseAbility("drink", triggerAbilityStage, TargetData.kEmptyTarget);
				}

				AbilityExt abilityExt = potionCaster.GetAbility("drink");

				// Potions can be cycled only while the drink ability is missing or inactive.
				if (abilityExt == null || abilityExt.AbilityState == AbilityState.Inactive) {
					if (player.Input.GetButtonDown(50)) {
						inventory.CyclePotion(-1);
					}
					
					if (player.Input.GetButtonDown(52)) {
						inventory.CyclePotion(1);
					}
				}
			}

			// Attacks are skipped while the pointer is over a UI object. Holding the button with
			// no press or release that frame sends Stage3.
			if (!EventSystem.current.IsPointerOverGameObject()) {
				ActivationStage attackStage = ActivationStage.Disabled;

				if (player.Input.GetButtonDown(1)) {
					attackStage = ActivationStage.Stage1;
				}
				else if (player.Input.GetButtonUp(1)) {
					attackStage = ActivationStage.Stage2;
				}
				else if (player.Input.GetButton(1)) {
					attackStage = ActivationStage.Stage3;
				}

				if (attackStage != ActivationStage.Disabled && weapon != null) {
					TargetData target = TargetData.kEmptyTarget;

					// Mouse aim applies only when facing is unlocked, a mouse button is held and
					// MouseAim is on. The 2D world point maps x to x and y to z, at the avatar's
					// height.
					if (!lockFacing && player.Input.controllers.Mouse.GetAnyButton() && GameData.Instance.MouseAim) {
						Vector2 mousePosition = player.Input.controllers.Mouse.screenPosition;
						Vector2 worldPosition = Game.Instance.Simulation.CameraController.GetWorldCoordinates(mousePosition);

						target = new TargetData(new Vector3(worldPosition.x, player.Avatar.Position.y, worldPosition.y));
					}

					weapon.Use("primary", attackStage, target);
				}
			}

			ActivationStage triggerDodgeStage = player.Input.GetButtonDown(4) ? ActivationStage.Stage1 : (player.Input.GetButtonUp(4) ? ActivationStage.Stage2 : ActivationStage.Disabled);

			if (triggerDodgeStage != ActivationStage.Disabled && gloves != null) {
				TargetData target = TargetData.kEmptyTarget;

				if (!lockFacing && player.Input.controllers.Mouse.GetAnyButton() && GameData.Instance.MouseAim) {
					Vector2 mousePosition = player.Input.controllers.Mouse.screenPosition;
					Vector2 worldPosition = Game.Instance.Simulation.CameraController.GetWorldCoordinates(mousePosition);

					target = new TargetData(new Vector3(worldPosition.x, player.Avatar.Position.y, worldPosition.y));
				}

				if (weapon != null) weapon.Stop("primary");
				gloves.Use("secondary", triggerDodgeStage, target);
			}

			ActivationStage triggerJumpStage = player.Input.GetButtonDown(0) ? ActivationStage.Stage1 : (player.Input.GetButtonUp(0) ? ActivationStage.Stage2 : ActivationStage.Disabled);

			// Jump stops both the weapon and glove uses before starting; as with the dodge above,
			// the newer action cancels the weapon's primary use.
			if (triggerJumpStage != ActivationStage.Disabled) {
				if (weapon != null) weapon.Stop("primary");
				if (gloves != null) gloves.Stop("secondary");
				
				caster.UseAbility("jump", triggerJumpStage, TargetData.kEmptyTarget);
			}

			ActivationStage triggerBombStage = player.Input.GetButtonDown(7) ? ActivationStage.Stage1 : (player.Input.GetButtonUp(7) ? ActivationStage.Stage2 : ActivationStage.Disabled);

			if (triggerBombStage != ActivationStage.Disabled) {
				caster.UseAbility("bomb", triggerBombStage, TargetData.kEmptyTarget);
			}
		}

		/// <summary>
		/// If the active context is not avatar control, the move target and direction are cleared;
		/// subclasses count as avatar control. With no active context, nothing changes.
		/// </summary>
		public override void Shutdown(SimulationPlayer player) {
			InputContext context = Game.Instance.InputSystem.GetActiveContext(player.ID);

			if (context != null && !(context is PeonAvatarControllerContext)) {
				MoverExt mover = player.Avatar.GetExtension<MoverExt>();
				mover.MoveTarget = null;
				mover.MoveDirection = Vector3.zero;
			}
		}
	}
}
