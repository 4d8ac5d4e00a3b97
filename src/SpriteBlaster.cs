using System.Collections.Generic;
using UnityEngine;

namespace Landetor
{
	/// <summary>
	/// Breaks sprites into debris. Each Blast or Shatter cuts the sprite's area into pieces, spawned
	/// as child GameObjects of this one, that fly, fall and come to rest on the floor (y = 0).
	/// Resting pieces are baked into the debris camera's picture (CameraController.RenderDebris),
	/// which then calls ClearInactiveDebris to remove them; fading pieces vanish after m_fadeTime
	/// and are never baked. ClearAllDebris removes every piece and wipes the baked picture.
	/// </summary>
	public class SpriteBlaster : MonoBehaviour
	{
		/// <summary>
		/// One flying or resting piece of a sprite.
		/// </summary>
		private class Piece
		{
			public GameObject gameObject;
			public Vector3 velocity;
			public float age;
			public bool fade;
			public bool resting;
		}

		private static SpriteBlaster sInstance;

		/// <summary>
		/// Made for each piece when set (e.g. a SpriteRenderer with a DebrisView); otherwise a
		/// piece is a bare GameObject.
		/// </summary>
		[SerializeField]
		private GameObject m_debrisPrefab;

		/// <summary>
		/// Grid used to cut a sprite that has no blast map.
		/// </summary>
		[SerializeField]
		private int m_columns = 4;
		[SerializeField]
		private int m_rows = 4;

		[SerializeField]
		private float m_blastSpeed = 12f;
		[SerializeField]
		private float m_shatterSpeed = 2f;
		[SerializeField]
		private float m_gravity = 40f;
		[SerializeField]
		private float m_fadeTime = 1f;

		private List<Piece> mPieces = new List<Piece>();
		private List<Vector2> mCentres = new List<Vector2>();

		/// <summary>
		/// The blaster set up in the scene; when there is none yet, one is made on a new
		/// GameObject.
		/// </summary>
		public static SpriteBlaster instance
		{
			get
			{
				if (sInstance == null)
				{
					sInstance = new GameObject("SpriteBlaster").AddComponent<SpriteBlaster>();
				}
				return sInstance;
			}
		}

		private void Awake()
		{
			if (sInstance == null)
			{
				sInstance = this;
			}
		}

		private void OnDestroy()
		{
			if (sInstance == this)
			{
				sInstance = null;
			}
		}

		/// <summary>
		/// Blows the sprite apart away from source: every piece flies outward from it and up, then
		/// falls. With fade the pieces vanish instead of staying on the floor.
		/// </summary>
		public void Blast(Vector3 source, Sprite sprite, Matrix4x4 localToWorld, Texture2D blastMap, bool fade)
		{
			foreach (Vector3 position in Cut(sprite, localToWorld, blastMap))
			{
				Vector3 away = position - source;
				away.y = 0f;
				if (away.sqrMagnitude < 0.0001f)
				{
					Vector2 random = Rand.InsideUnitCircle;
					away = new Vector3(random.x, 0f, random.y);
				}
				float speed = m_blastSpeed * Rand.Range(0.5f, 1f);
				Spawn(position, away.normalized * speed + Vector3.up * speed * 0.5f, fade);
			}
		}

		/// <summary>
		/// Breaks the sprite where it stands: the pieces drift apart a little and drop to the
		/// floor.
		/// </summary>
		public void Shatter(Sprite sprite, Matrix4x4 localToWorld, Texture2D blastMap)
		{
			foreach (Vector3 position in Cut(sprite, localToWorld, blastMap))
			{
				Vector2 random = Rand.InsideUnitCircle * m_shatterSpeed;
				Spawn(position, new Vector3(random.x, 0f, random.y), false);
			}
		}

		/// <summary>
		/// Removes the pieces at rest; they are already in the debris camera's picture.
		/// </summary>
		public void ClearInactiveDebris()
		{
			for (int i = mPieces.Count - 1; i >= 0; --i)
			{
				if (mPieces[i].resting)
				{
					Remove(i);
				}
			}
		}

		/// <summary>
		/// Removes every piece and wipes the debris camera's picture, e.g. when the room changes.
		/// </summary>
		public void ClearAllDebris()
		{
			for (int i = mPieces.Count - 1; i >= 0; --i)
			{
				Remove(i);
			}

			CameraController cameraController = CurrentCameraController;
			if (cameraController != null)
			{
				cameraController.ClearDebris();
			}
		}

		private void Update()
		{
			float deltaTime = Time.deltaTime;
			bool landed = false;
			for (int i = mPieces.Count - 1; i >= 0; --i)
			{
				Piece piece = mPieces[i];
				if (piece.gameObject == null)
				{
					mPieces.RemoveAt(i);
					continue;
				}

				piece.age += deltaTime;
				if (piece.fade && piece.age >= m_fadeTime)
				{
					Remove(i);
					continue;
				}

				if (!piece.resting)
				{
					piece.velocity.y -= m_gravity * deltaTime;
					Vector3 position = piece.gameObject.transform.position + piece.velocity * deltaTime;
					if (position.y <= 0f)
					{
						position.y = 0f;
						piece.velocity = Vector3.zero;
						// A fading piece lies on the floor until it vanishes; any other is baked.
						if (!piece.fade)
						{
							piece.resting = true;
							landed = true;
						}
					}
					piece.gameObject.transform.position = position;
				}
			}

			if (landed)
			{
				CameraController cameraController = CurrentCameraController;
				if (cameraController != null)
				{
					cameraController.RenderDebris();
				}
			}
		}

		/// <summary>
		/// World positions of the pieces' centres. With a blast map, every distinct colour of its
		/// visible pixels is one piece, centred on that colour's pixels laid over the sprite;
		/// otherwise the sprite is cut into an m_columns by m_rows grid.
		/// </summary>
		private List<Vector3> Cut(Sprite sprite, Matrix4x4 localToWorld, Texture2D blastMap)
		{
			List<Vector3> positions = new List<Vector3>();
			if (sprite == null)
			{
				return positions;
			}

			Vector2 min;
			Vector2 max;
			GetLocalBounds(sprite, out min, out max);

			mCentres.Clear();
			if (blastMap != null)
			{
				GetBlastMapCentres(blastMap, mCentres);
			}
			if (mCentres.Count == 0)
			{
				int columns = Mathf.Max(1, m_columns);
				int rows = Mathf.Max(1, m_rows);
				for (int y = 0; y < rows; ++y)
				{
					for (int x = 0; x < columns; ++x)
					{
						mCentres.Add(new Vector2((x + 0.5f) / columns, (y + 0.5f) / rows));
					}
				}
			}

			foreach (Vector2 centre in mCentres)
			{
				Vector3 local = new Vector3(Mathf.Lerp(min.x, max.x, centre.x), Mathf.Lerp(min.y, max.y, centre.y), 0f);
				positions.Add(localToWorld.MultiplyPoint3x4(local));
			}
			return positions;
		}

		/// <summary>
		/// The sprite's rectangle in its own units, from its mesh vertices; a sprite without them
		/// is taken at 100 pixels a unit around its pivot.
		/// </summary>
		private static void GetLocalBounds(Sprite sprite, out Vector2 min, out Vector2 max)
		{
			Vector2[] vertices = sprite.vertices;
			if (vertices != null && vertices.Length > 0)
			{
				min = vertices[0];
				max = vertices[0];
				foreach (Vector2 vertex in vertices)
				{
					min = Vector2.Min(min, vertex);
					max = Vector2.Max(max, vertex);
				}
				return;
			}

			Rect rect = sprite.rect;
			min = -sprite.pivot / 100f;
			max = (rect.size - sprite.pivot) / 100f;
		}

		/// <summary>
		/// Adds the centre, as 0..1 across the map, of each colour's visible pixels, in the order
		/// the colours are first met.
		/// </summary>
		private static void GetBlastMapCentres(Texture2D blastMap, List<Vector2> centres)
		{
			int width = blastMap.width;
			int height = blastMap.height;
			if (width <= 0 || height <= 0)
			{
				return;
			}

			Color[] pixels = blastMap.GetPixels(0, 0, width, height);
			Dictionary<int, int> indexByColour = new Dictionary<int, int>();
			List<Vector2> sums = new List<Vector2>();
			List<int> counts = new List<int>();
			for (int i = 0; i < pixels.Length; ++i)
			{
				Color pixel = pixels[i];
				if (pixel.a <= 0f)
				{
					continue;
				}

				int key = (Mathf.RoundToInt(pixel.r * 255f) << 16) | (Mathf.RoundToInt(pixel.g * 255f) << 8) | Mathf.RoundToInt(pixel.b * 255f);
				int index;
				if (!indexByColour.TryGetValue(key, out index))
				{
					index = sums.Count;
					indexByColour.Add(key, index);
					sums.Add(Vector2.zero);
					counts.Add(0);
				}
				sums[index] += new Vector2(i % width + 0.5f, i / width + 0.5f);
				counts[index] += 1;
			}

			for (int i = 0; i < sums.Count; ++i)
			{
				Vector2 centre = sums[i] / counts[i];
				centres.Add(new Vector2(centre.x / width, centre.y / height));
			}
		}

		private void Spawn(Vector3 position, Vector3 velocity, bool fade)
		{
			GameObject piece = m_debrisPrefab != null ? Instantiate(m_debrisPrefab) : new GameObject("Debris");
			piece.transform.SetParent(transform, false);
			piece.transform.position = position;
			mPieces.Add(new Piece { gameObject = piece, velocity = velocity, fade = fade });
		}

		private void Remove(int index)
		{
			if (mPieces[index].gameObject != null)
			{
				Destroy(mPieces[index].gameObject);
			}
			mPieces.RemoveAt(index);
		}

		private static CameraController CurrentCameraController
		{
			get
			{
				Game game = Game.Instance;
				return (game != null && game.Simulation != null) ? game.Simulation.CameraController : null;
			}
		}
	}
}
