/*
 * Drives a ScrollRect that settles its content so the nearest child is centered, using its own
 * per-frame easing and velocity in place of ScrollRect inertia. Each LateUpdate first recomputes,
 * for every child, the content anchored position that centers it, and shows only the
 * ISnapScrollRectContent items near the closest child. It then does one of three things: it
 * applies a pending jump requested through SetPosition, it eases toward the closest child while
 * not dragging, or it clamps the horizontal drag range. OnEndDrag turns the drag into a velocity
 * that the easing adds in and then decays.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace CardGameSystem
{
	public class SnapScrollRect : ScrollRect
	{
		/// <summary>
		/// True between OnBeginDrag and OnEndDrag. LateUpdate eases toward a child only while this
		/// is false and clamps the drag only while it is true.
		/// </summary>
		private bool dragging = false;
		private int childCount = 0;
		/// <summary>
		/// Per child, the negated bounds center relative to content, which is the anchored position
		/// that centers that child. The array is rebuilt only when the child count changes.
		/// </summary>
		private Vector2[] childPositions;
		ISnapScrollRectContent[] contents;
		/// <summary>
		/// Content velocity set by OnEndDrag or SetVelocity. It is scaled by velocityScale on each
		/// non-dragging frame, and only its x part is added, times Time.deltaTime.
		/// </summary>
		private Vector2 velocity;
		public float Tightness = 0.985f;

		/// <summary>
		/// Index of a pending jump target, or -1 when there is none.
		/// </summary>
		private int child = -1;
		private int selectedItem = -1;

		public int VisibleItems = 3;

		public int SelectedItem
		{
			get { return this.selectedItem; }
			set { SetPosition(value); }
		}

		public float minTime = 0.2f;
		public float maxTime = 3f;

		float timeBegin = 0;
		Vector2 dragBegin = Vector2.zero;
		public float overTime = 0.2f;

		float timeEnded = 0;
		Vector2 dragEnded = Vector2.zero;
		public float scaleTime = 2f;
		public float velocityScale = .975f;

		/// <summary>
		/// Number of LateUpdate frames a pending jump is reapplied before child resets to -1.
		/// SetPosition resets it to 2.
		/// </summary>
		private int ccount = 2;

		/// <summary>
		/// Only records the request and sets selectedItem at once. LateUpdate applies the move once
		/// child positions are valid.
		/// </summary>
		public void SetPosition(int child)
		{
			this.ccount = 2;
			this.selectedItem = child;
			this.child = child;
		}

		public void SetVelocity(Vector2 v)
		{
			this.velocity = v;
		}

		/// <summary>
		/// True when either dimension of size, truncated to an int, equals twice the absolute
		/// center coordinate, rounded. For example, size.x 600 with center.x -300 gives 600 == 600.
		/// </summary>
		private bool CheckValues(Vector2 size, Vector2 center)
		{
			int w = Mathf.RoundToInt(Mathf.Abs(center.x) * 2.0f);
			int h = Mathf.RoundToInt(Mathf.Abs(center.y) * 2.0f);

			int iw = (int)size.x;
			int ih = (int)size.y;

			return (iw == w || ih == h);
		}

		/// <summary>
		/// Moves content to center the given child when CheckValues passes. It returns true without
		/// moving when content is null, the index is out of range or the child has no
		/// RectTransform.
		/// </summary>
		private bool CalculateChildPosition(int child)
		{
			if (content != null && child >= 0 && child < content.childCount)
			{
				RectTransform rt = content.GetChild(child).gameObject.GetComponent<RectTransform>();

				if(rt != null)
				{
					Bounds bounds = RectTransformUtility.CalculateRelativeRectTransformBounds(content, rt);

					if (CheckValues (content.sizeDelta, bounds.center))
					{
						SetContentAnchoredPosition(new Vector2(-bounds.center.x, -bounds.center.y));
						return true;
					}
					else
						return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Uses Unrestricted movement and disables built-in inertia because LateUpdate does the
		/// snapping and motion itself. It builds the hierarchy and queues a jump to child 0 before
		/// base.OnEnable runs.
		/// </summary>
		protected override void OnEnable()
		{
			this.movementType = ScrollRect.MovementType.Unrestricted;
			this.inertia = false;

			this.CreateChilds();
			this.SetPosition(0);

			base.OnEnable();
		}

		/// <summary>
		/// Builds a masked Viewport that fills this rect and a Content object under it with a
		/// ContentSizeFitter, a HorizontalLayoutGroup, center anchors and a top-left pivot. It is
		/// skipped when a child named "Viewport" already exists, so existing content is kept.
		/// </summary>
		void CreateChilds()
		{
			if (this.transform.Find("Viewport") == null)
			{
				GameObject go = new GameObject();
				go.name = "Viewport";
				RectTransform rt = go.AddComponent<RectTransform>();

				rt.anchorMin = Vector2.zero;
				rt.anchorMax = Vector2.one;
				rt.anchoredPosition3D = Vector3.zero;
				rt.localPosition = Vector3.zero;
				rt.pivot = new Vector2(0, 1);
				rt.sizeDelta = Vector2.zero;

				Image img = go.AddComponent<Image>();

				viewport = rt;

				go.AddComponent<Mask>();
				rt.SetParent(transform, false);

				GameObject content = new GameObject();
				content.name = "Content";
				RectTransform crt = content.AddComponent<RectTransform>();
				ContentSizeFitter csf = content.AddComponent<ContentSizeFitter>();
				HorizontalLayoutGroup hlg = content.AddComponent<HorizontalLayoutGroup>();

				crt.anchoredPosition3D = Vector3.zero;
				crt.anchorMin = new Vector2(0.5f, 0.5f);
				crt.anchorMax = new Vector2(0.5f, 0.5f);
				crt.pivot = new Vector2(0, 1);
				rt.sizeDelta = Vector2.zero;

				crt.SetParent(rt, false);
				this.content = crt;
			}
		}

		/// <summary>
		/// Raises the drag threshold of the current EventSystem to 20 pixels so small touches do
		/// not start a drag. Nothing changes if no EventSystem is current at Awake.
		/// </summary>
		protected override void Awake()
		{
			base.Awake();
			if (EventSystem.current != null)
			{
				Debug.Log("SnapScrollRect set event pixelDragThreshold");
				Debug.Log("Screen dpi: " + Screen.dpi);
				EventSystem.current.pixelDragThreshold = 20;
			}
        }

		public override void OnBeginDrag(PointerEventData eventData)
		{
			dragging = true;
			timeBegin = Time.realtimeSinceStartup;
			dragBegin = eventData.position;
			base.OnBeginDrag(eventData);
		}

		/// <summary>
		/// The velocity is the drag displacement divided by the duration times maxTime, clamped to
		/// [minTime, maxTime], then multiplied by scaleTime. For example, a 300 px drag over 0.1 s
		/// gives 0.3, so 300 / 0.3 × 2 = 2000.
		/// </summary>
		public override void OnEndDrag(PointerEventData eventData)
		{
			timeEnded = Time.realtimeSinceStartup;
			dragEnded = eventData.position;
			base.OnEndDrag(eventData);
			dragging = false;

			velocity = dragEnded - dragBegin;
			float time = timeEnded - timeBegin;
			time *= maxTime;
			velocity /= Mathf.Clamp(time, minTime, maxTime);
			velocity *= scaleTime;
        }

		/// <summary>
		/// Fills positions and content references for every child on each call, not only when the
		/// arrays are reallocated.
		/// </summary>
		void CalculateSlotPositions()
		{
			if (content != null)
			{
				if (childPositions == null || childCount != content.childCount)
				{
					childCount = content.childCount;
					childPositions = new Vector2[childCount];
					contents = new ISnapScrollRectContent[childCount];
				}

				for (int i = 0; i < content.childCount; ++i)
				{
					RectTransform rt = content.GetChild(i).gameObject.GetComponent<RectTransform>();

					if (rt != null)
					{
						Bounds bounds = RectTransformUtility.CalculateRelativeRectTransformBounds(content, rt);
						if( childPositions != null )
						{
							childPositions[i] = new Vector2(-bounds.center.x, -bounds.center.y);
						}
						if(contents != null)
						{
							contents[i] = rt.gameObject.GetComponentInChildren<ISnapScrollRectContent>();
						}
					}
				}
			}
		}

		protected override void OnRectTransformDimensionsChange()
		{
			this.CalculateSlotPositions();
		}

		/// <summary>
		/// Positions count as laid out once the first two children differ. With zero or one child
		/// this returns true as soon as the array exists.
		/// </summary>
		bool ChildsUpdated()
		{
			if (childPositions != null)
			{
                if (this.content.childCount > 1)
                {
                    return (childPositions[0] != childPositions[1]);
                }
                else
                {
                    return true;
                }
			}
			return false;
		}

		/// <summary>
		/// Items within VisibleItems / 2 of the closest index are visible. With 3, vi is 1, so
		/// closest index 4 shows items 3 to 5. An even value such as 4 shows 5 items.
		/// </summary>
		void SetVisibility()
		{
			if(contents != null)
			{
				int fc = this.FindClosestHorizontal();
				int vi = VisibleItems / 2;
				for (int i = 0; i < contents.Length; ++i )
				{
					if (contents[i] != null)
					{
						contents[i].SetVisible(i >= fc - vi && i <= fc + vi);
					}
				}
			}
		}

		/// <summary>
		/// Returns the index whose target x is nearest the current content x, or -1 with no
		/// children. The strict &lt; lets the lower index win ties.
		/// </summary>
		int FindClosestHorizontal()
		{
			int count = this.content.childCount;
			float x = this.content.anchoredPosition.x;
			float lastPosition = 0;
			float closestPosition = float.MaxValue;
			float move = 0;

			int selectedItem = -1;
			for (int i = 0; i < count; ++i)
			{
				float childPosition = this.childPositions[i].x;
				float distance = x - childPosition;

				float distAbs = Mathf.Abs(distance);
				if (distAbs < closestPosition)
				{
					lastPosition = childPosition;
					move = distance;
					closestPosition = distAbs;
					selectedItem = i;
				}
			}
			return selectedItem;
		}

		protected override void LateUpdate ()
		{
			// Runs the base first so any drag movement this frame is included before positions,
			// visibility and snapping are worked out.
			base.LateUpdate();

			CalculateSlotPositions();
			SetVisibility();

			if (this.child != -1)
			{
				// The jump waits until layout has produced distinct child positions and the index
				// fits the array.
				if (ChildsUpdated() && this.child < this.childPositions.Length)
				{
					SetContentAnchoredPosition(this.childPositions[this.child]);

					ccount--;
					if (ccount == 0)
					{
						this.child = -1;
					}
				}
			}
			else
			{
				if (!this.dragging)
				{
					velocity *= velocityScale;
					if (this.horizontal)
					{
						int count = content.childCount;

						if (count > 0)
						{
                            float first = this.childPositions[0].x;
                            float last = this.childPositions[content.childCount - 1].x;

                            float x = this.content.anchoredPosition.x;

                            float lastPosition = 0;
							float closestPosition = float.MaxValue;
							float move = 0;

							int selectedItem = -1;
							for (int i = 0; i < count; ++i)
							{
								float childPosition = this.childPositions[i].x;
								float distance = x - childPosition;
								
								float distAbs = Mathf.Abs(distance);
								if (distAbs < closestPosition)
								{
									lastPosition = childPosition;
									move = distance;
                                    closestPosition = distAbs;
                                    selectedItem = i;
                                }
							}

							// Keeps SelectedItem pointing at the child closest to the current
							// position.
							this.selectedItem = selectedItem;
							if (selectedItem != -1)
							{
								if (x < last) //set speed down on right edger
								{
                                    // Past an end, each frame scales velocity by 0.9 on top of
                                    // velocityScale, so by 0.8775 in all.
                                    velocity *= 0.9f;
								}
                                if (x > first) //set speed down on left edger
                                {
                                    velocity *= 0.9f;
                                }

								// The remaining offset from the closest child shrinks to Tightness
								// of itself each frame. For example, 100 units off becomes 98.5
								// before the velocity term is added.
								move *= Tightness;
                                this.content.anchoredPosition = new Vector2(lastPosition + move + (velocity.x * Time.deltaTime), this.content.anchoredPosition.y);
                            }
						}
					}

					// Uses the same easing on y, but with no velocity and no edge damping.
					if (this.vertical)
					{
						int count = content.childCount;

						if (count > 0)
						{
							float y = this.content.anchoredPosition.y;

							float lastPosition = 0;
							float closestPosition = float.MaxValue;
							float move = 0;

							int selectedItem = -1;
							for (int i = 0; i < count; ++i)
							{
								float childPosition = this.childPositions[i].y;
								float distance = y - childPosition;
								
								float distAbs = Mathf.Abs(distance);
								if (distAbs < closestPosition)
								{
									lastPosition = childPosition;
									move = distance;
									closestPosition = distAbs;
									selectedItem = i;
								}
							}
							this.selectedItem = selectedItem;
							if (selectedItem != -1)
							{
								move *= Tightness;
								this.content.anchoredPosition = new Vector2(this.content.anchoredPosition.x, lastPosition + move);
							}
						}
					}
				}
				else
				{
					if (this.horizontal)
					{
						int count = content.childCount;
						if (count > 0)
						{
							// While dragging, x stays between 125 units past the last child's
							// target and 125 units past the first's.
							float first = this.childPositions[0].x + 125;
                            float last = this.childPositions[content.childCount - 1].x - 125;
							this.content.anchoredPosition = new Vector2(Mathf.Clamp(this.content.anchoredPosition.x, last, first), this.content.anchoredPosition.y);
						}
					}
				}
			}
		}
	}
}
