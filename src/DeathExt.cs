/*
 * Plays an Entity's death effects once it stops being alive, then may drop loot and destroy it.
 * Process records the death and PostProcess runs DoDeath once, so the effects follow every Process
 * call of that tick. DoDeath goes through the DeathData list in order. For each entry it picks a
 * sprite, then dispatches on the entry's type to SpriteBlaster, a spawn or the FX manager. Punt is
 * public and static, so it can launch the same blast-off effect for any Entity.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Landetor
{
	/// <summary>
	/// Defines how the Entity added to by this Extension will animate on Death
	/// </summary>
	public class DeathExt : Extension
	{
		public enum DeathType
		{
			Shatter,
			Blast,
			Punt,
			Spawn,
			Emit,
			Disperse,
			BlastAll
		}

		/// <summary>
		/// One configured death effect; only the fields its type reads matter, such as blastMap for
		/// the blast types, prefab for Spawn, and emit and offset for Emit.
		/// </summary>
		[Serializable]
		public class DeathData
		{
			public DeathType type;

			public Sprite sprite;
			public Texture2D blastMap;
			public Entity prefab;
			public bool fade;
			public string emit;
			public Vector3 offset;

			/// <summary>
			/// Filled at death from the visual's first SpriteRenderer when sprite is unset; it is
			/// not serialized with the rest of the entry.
			/// </summary>
			[NonSerialized]
			public Sprite spriteOverride;
		}

		[RestorableAttribute]
		[UnityEngine.SerializeField]
		private bool m_destroy = true;

		[SerializeField]
		private List<DeathData> m_deaths = new List<DeathData>();

		[Range(0.0f, 1.0f)]
		[RestorableAttribute]
		[UnityEngine.SerializeField]
		private float m_dropLootChance;

		[RestorableAttribute]
		private bool mDisabled;

		[RestorableAttribute]
		private bool mFXDisabled;

		/// <summary>
		/// Moves only from None to Processed to PostProcessed and never back, which limits DoDeath
		/// to a single call.
		/// </summary>
		[RestorableAttribute]
		private DeathStateType mDeathState = DeathStateType.None;

		private enum DeathStateType
		{
			None,
			Processed,
			PostProcessed
		}

		/// <summary>
		/// Spawns the BlastOff effect at the target's visual, giving it the supplied sprite or the
		/// visual's own, plus the visual's world scale and rotation. It then pushes the effect away
		/// from the killer's source, or from the target itself. Returns false and spawns nothing
		/// without a VisualExt.
		/// </summary>
		public static bool Punt( Entity target, Sprite sprite )
		{
			VisualExt visual = target.GetExtension<VisualExt>();
            if ( visual != null )
			{
				Entity puntFXEntity = Resources.Load<Entity>( "Entities/Effects/BlastOff" );
				Entity puntFX = Game.Instance.Simulation.SpawnEntity( puntFXEntity, visual.Position, Quaternion.identity );

				SpriteRenderer sr = puntFX.GetComponentInChildren<SpriteRenderer>();
				SpriteRenderer srVisual = visual.GetComponentInChildren<SpriteRenderer>();
				sr.sprite = sprite ?? srVisual.sprite;
				sr.transform.localScale = srVisual.transform.lossyScale;
				sr.transform.rotation = srVisual.transform.rotation;

				//Apply an explosionforce to object
				ColliderExt collider = puntFX.GetExtension<ColliderExt>();
				if ( collider != null )
				{
					//Explosion source point
					Vector3 explosionSource = target.KillerSource != null ? target.KillerSource.Position : target.Position;
					// The radius is twice the source-to-effect distance, so the effect always lies
					// inside it; a 3-unit gap gives a radius of 6.
					collider.Rigidbody.AddExplosionForce( 50.0f, explosionSource, Vector3.Distance(explosionSource, puntFX.Position)*2.0f, 1.0f, ForceMode.Impulse );
                }
				return true;
			}
			return false;
		}

		[BehaviorProperty]
		public float DropLootChance
		{
			get { return m_dropLootChance; }
			set { m_dropLootChance = value; }
		}

		public List<DeathData> Deaths
		{
			get { return m_deaths; }
		}

		[BehaviorProperty]
		public bool Disabled
		{
			get { return mDisabled; }
			set { mDisabled = value; }
		}

		[BehaviorProperty]
		public bool FXDisabled
		{
			get { return mFXDisabled; }
			set { mFXDisabled = value; }
		}

		public override void Process()
		{
			if ( !Entity.Alive && mDeathState == DeathStateType.None )
				mDeathState = DeathStateType.Processed;
		}

		public override void PostProcess()
		{
			if ( mDeathState == DeathStateType.Processed )
			{
				mDeathState = DeathStateType.PostProcessed;
				DoDeath();
            }
		}

		private void DoDeath()
		{
			if ( !mDisabled )
			{
				if ( !mFXDisabled )
				{
					//Find the sprite to use
					VisualExt visual = Entity.GetExtension<VisualExt>();
					// Starts as this component's world matrix; a sprite search below can replace
					// it with the found renderer's matrix, and that replacement carries over to
					// later entries.
					Matrix4x4 transform = this.transform.localToWorldMatrix;

					foreach ( DeathData deathData in m_deaths )
					{
						// Runs for each entry without its own sprite; the first SpriteRenderer
						// among the visual's renderers is used.
						if ( deathData.sprite == null && visual != null )
						{
							// Need to find the first sprite
							foreach ( Renderer r in visual.Renderers )
							{
								SpriteRenderer sr = r as SpriteRenderer;
								if ( sr != null )
								{
									deathData.spriteOverride = sr.sprite;
									transform = sr.transform.localToWorldMatrix;
									break;
								}
							}
						}

						Sprite sprite = deathData.sprite != null ? deathData.sprite : deathData.spriteOverride;

						switch ( deathData.type )
						{
							case DeathType.Shatter:
								{
									SpriteBlaster.instance.Shatter( sprite, transform, deathData.blastMap );
									break;
								}
							case DeathType.Blast:
								{
									// Pieces are pushed away from the KillerOrigin when there is
									// one, otherwise from the Entity's own position.
									Vector3 source = this.Entity.KillerOrigin != null ? this.Entity.KillerOrigin.Position : this.Entity.Position;
									SpriteBlaster.instance.Blast( source, sprite, transform, deathData.blastMap, deathData.fade );
									break;
								}
							case DeathType.BlastAll:
								{
									Vector3 source = this.Entity.KillerOrigin != null ? this.Entity.KillerOrigin.Position : this.Entity.Position;
									// Blasts every SpriteRenderer of the visual with its own
									// sprite and matrix, ignoring the sprite picked above; does
									// nothing without a visual.
									if ( visual == null ) break;
									foreach ( Renderer r in visual.Renderers )
									{
										SpriteRenderer sr = r as SpriteRenderer;
										if ( sr != null )
										{
											SpriteBlaster.instance.Blast( source, sr.sprite, sr.transform.localToWorldMatrix, deathData.blastMap, deathData.fade );
										}
									}
									break;
								}
							case DeathType.Punt:
								{
									Punt( this.Entity, sprite );
									break;
								}
							case DeathType.Spawn:
								{
									// With a KillerSource, the spawned prefab faces away from the
									// killer; otherwise it is not rotated.
									Quaternion rotation = this.Entity.KillerSource != null ? Quaternion.LookRotation( this.Entity.Position - this.Entity.KillerSource.Position, Vector3.up ) : Quaternion.identity;
									Game.Instance.Simulation.SpawnEntity( deathData.prefab, Entity.Position, rotation );
									break;
								}
							case DeathType.Emit:
								{
									if ( visual != null )
									{
										Game.Instance.FxManager.Emit( deathData.emit, visual.Position + deathData.offset );
									}
									else
									{
										Game.Instance.FxManager.Emit( deathData.emit, Entity.Position + deathData.offset );
									}
									break;
								}
							case DeathType.Disperse:
								{
									if ( visual != null )
									{
										// Takes the first SpriteRenderer among the visual's
										// children, inactive ones included, with the sorting layer
										// and order of the visual's main renderer.
										SpriteRenderer sr = visual.GetComponentInChildren<SpriteRenderer>(true) as SpriteRenderer;										
										Game.Instance.FxManager.Disperse( sr, visual.Visual.sortingLayerID, visual.Visual.sortingOrder );
									}
									break;
								}
						}
					}
				}

				// Loot and destruction still run when only FX are disabled. Only LootExt entries
				// whose Name is null or empty drop.
				if ( Rand.Chance(m_dropLootChance) )
				{
					var loots = new List<LootExt>();
					if ( Entity.GetExtensions(loots) )
					{
						foreach ( LootExt loot in loots )
						{
							if ( string.IsNullOrEmpty( loot.Name ) )
							{
								loot.Drop();
							}
						}
					}
				}

				if ( m_destroy )
				{
					Game.Instance.Simulation.DestroyEntity( Entity );
				}
			}
		}
	}
}
