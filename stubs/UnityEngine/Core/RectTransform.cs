// Stand-in for UnityEngine.RectTransform: anchors, pivot, size and anchored position; the rect and local position follow from them and the parent rect.
namespace UnityEngine
{
	public sealed class RectTransform : Transform
	{
		Vector2 mAnchorMin = new Vector2(0.5f, 0.5f);
		Vector2 mAnchorMax = new Vector2(0.5f, 0.5f);
		Vector2 mPivot = new Vector2(0.5f, 0.5f);
		Vector2 mSizeDelta = new Vector2(100f, 100f);
		Vector2 mAnchoredPosition = new Vector2(0f, 0f);

		public Vector2 anchorMin
		{
			get { return mAnchorMin; }
			set { mAnchorMin = value; hasChanged = true; }
		}

		public Vector2 anchorMax
		{
			get { return mAnchorMax; }
			set { mAnchorMax = value; hasChanged = true; }
		}

		public Vector2 pivot
		{
			get { return mPivot; }
			set { mPivot = value; hasChanged = true; }
		}

		public Vector2 sizeDelta
		{
			get { return mSizeDelta; }
			set { mSizeDelta = value; hasChanged = true; }
		}

		public Vector2 anchoredPosition
		{
			get { return mAnchoredPosition; }
			set { mAnchoredPosition = value; hasChanged = true; }
		}

		/// <summary>Lower left corner relative to the lower left anchor.</summary>
		public Vector2 offsetMin
		{
			get { return new Vector2(mAnchoredPosition.x - mSizeDelta.x * mPivot.x, mAnchoredPosition.y - mSizeDelta.y * mPivot.y); }
		}

		/// <summary>Upper right corner relative to the upper right anchor.</summary>
		public Vector2 offsetMax
		{
			get { return new Vector2(mAnchoredPosition.x + mSizeDelta.x * (1f - mPivot.x), mAnchoredPosition.y + mSizeDelta.y * (1f - mPivot.y)); }
		}

		/// <summary>The rectangle in local space: the size the anchors span in the parent plus sizeDelta, placed around the pivot.</summary>
		public Rect rect
		{
			get
			{
				Vector2 size = Size;
				return new Rect(-mPivot.x * size.x, -mPivot.y * size.y, size.x, size.y);
			}
		}

		Vector2 Size
		{
			get
			{
				var parentRect = mParent as RectTransform;
				if (parentRect == null)
					return mSizeDelta;
				Vector2 parentSize = parentRect.Size;
				return new Vector2(parentSize.x * (mAnchorMax.x - mAnchorMin.x) + mSizeDelta.x,
					parentSize.y * (mAnchorMax.y - mAnchorMin.y) + mSizeDelta.y);
			}
		}

		/// <summary>Where anchoredPosition is measured from, in the parent's local space.</summary>
		Vector2 AnchorReference
		{
			get
			{
				var parentRect = mParent as RectTransform;
				if (parentRect == null)
					return new Vector2(0f, 0f);
				Vector2 parentSize = parentRect.Size;
				Vector2 parentPivot = parentRect.mPivot;
				float ax = mAnchorMin.x + (mAnchorMax.x - mAnchorMin.x) * mPivot.x;
				float ay = mAnchorMin.y + (mAnchorMax.y - mAnchorMin.y) * mPivot.y;
				return new Vector2(parentSize.x * (ax - parentPivot.x), parentSize.y * (ay - parentPivot.y));
			}
		}

		internal override Vector3 LocalPos
		{
			get
			{
				Vector2 reference = AnchorReference;
				return new Vector3(reference.x + mAnchoredPosition.x, reference.y + mAnchoredPosition.y, mLocalPosition.z);
			}
			set
			{
				Vector2 reference = AnchorReference;
				mAnchoredPosition = new Vector2(value.x - reference.x, value.y - reference.y);
				mLocalPosition = new Vector3(0f, 0f, value.z);
			}
		}

		internal override void CopyFrom(Transform source)
		{
			if (source is RectTransform rect)
			{
				mAnchorMin = rect.mAnchorMin;
				mAnchorMax = rect.mAnchorMax;
				mPivot = rect.mPivot;
				mSizeDelta = rect.mSizeDelta;
				mAnchoredPosition = rect.mAnchoredPosition;
				mLocalPosition = rect.mLocalPosition;
				mLocalRotation = rect.mLocalRotation;
				mLocalScale = rect.mLocalScale;
			}
			else
			{
				base.CopyFrom(source);
			}
		}
	}
}
