using System.Drawing;
using PartsDesignControl.Localization;

namespace PartsDesignControl.Operation
{
    /// <summary>
	/// This is eithe a line or curve operation operation
    /// This operation adds ability to mark line/curve in a seam segment
    /// </summary>
	public abstract class OperationMarkSegmentType : OperationSelectionRectangleSelector
    {
        #region Methods - Private
        protected VertexType mSegmentType;
		/// <summary>
		/// Keeps the constructor value so every Execute starts from it; a null value means the wrap
		/// direction from settings is used.
		/// </summary>
		private readonly VertexType mInitialSegmentType;

		public OperationMarkSegmentType(VertexType segmentType)
		{
			mSegmentType = segmentType;
			mInitialSegmentType = segmentType;
		}

		/// <summary>
		/// Marks every curve segment hit by the box. Each line segment hit shows the notice again
		/// and is left unchanged.
		/// </summary>
		public override void OnDragBoxDone(DrawingSettings settings, Drawing world, RectangleF selectionRectangle)
		{
			int markedCount = 0;
			int skippedCount = 0; // Segments skipped (not curves)

			var processedItems = new System.Collections.Generic.HashSet<DrawingItem>();

			foreach (DrawingItem i in world.Editables)
			{
				foreach (DrawingItem i2 in i.GetEditables())
				{
					// HashSet.Add returns false for an item already handled, so an editable
					// reached twice is marked only once.
					if (processedItems.Add(i2))
					{
						SelectionItemList intersectingList = null;

						intersectingList = i2.HitTest(selectionRectangle);

						if (intersectingList.Count > 0)
						{
							foreach (SelectionItem item in intersectingList)
							{
								if (item.IsSegment())
								{
									EntitySegment s = (EntitySegment)item.GetItem();

									// Show error if selected segment is not a curve
									Vertex start = s.GetStartVertex();
									Vertex end = s.GetEndVertex();

									// Only curve segments can be marked as pre-wrap or wrap
									// Pattern pieces can have line segments, which cannot be marked
									if (!start.EgressType.IsCurve || !end.IngressType.IsCurve)
									{
										// Skip this segment - line segments cannot be marked
										string message = PdcLanguageManager.GetMessagesString("Error.CurveMarkingOnlyForCurves", "This operation only works on curve segments, not line segments.");
										settings.NotifyUser(message, false);
										skippedCount++;
									}
									else
									{
										VertexType extendedType = GetExtendibleType(start, end);
										VertexType originalSegmentType = start.EgressType.IsCurve ? VertexType.Curve : VertexType.Line;

										FlipVertexType(start, end, originalSegmentType, extendedType);
										markedCount++;
									}

								}
							}
						}
					}
				}
			}

			// Show success message if segments were marked
			if (markedCount > 0)
			{
				string message = PdcLanguageManager.GetMessagesString("Success.CurveMarkingApplied", "{0} applied to {1} curve segment(s).");
				settings.NotifyUser(string.Format(message, GetName(), markedCount), false);
			}
		}

		public override void OnSingleClick(DrawingSettings settings, Drawing world)
		{
			OnClickMark();
		}

		public override Operation.OperationType Execute(params object[] args)
		{
			// Resets to the constructor type on each run so a previous wrap-direction fallback is
			// not carried over.
			mSegmentType = mInitialSegmentType ?? GetSettings().GetWrapDirection();
			OnClickMark();
			return base.Execute(args);
		}

		private void OnClickMark()
		{
			DrawingSettings settings = GetSettings();
			Colorizer colorizer = settings.GetColorizer();
            mSegmentType ??= settings.GetWrapDirection();

            bool didActuallyMarkSomething = false;
			MouseDragInfo m = GetMouse();

			// Selection colouring is cleared before marking.
			foreach (SelectionItem item in mWorld.GetSelection())
			{
				colorizer.RemoveColor(item);
			}

			//loop through each editable so we get all the first level grouping
			didActuallyMarkSomething = false;
			m = GetMouse();
			// Stops after the first marked segment; a line segment under the point ends the whole
			// click with a notice.
			foreach (DrawingItem i in mWorld.Editables)
			{
				//start here
				foreach (DrawingItem i2 in i.GetEditables())
				{
					SelectionItem s = i2.HitTest(m.StartPoint.X, m.StartPoint.Y);

					if (s != null)
					{
						if (s.IsSegment())
						{
							EntitySegment segment = (EntitySegment)s.GetItem();

							// Check if this is the applicable segment type
							Vertex start = segment.GetStartVertex();
							Vertex end = segment.GetEndVertex();

							// Only curve segments can be marked as pre-wrap or wrap
							if (!start.EgressType.IsCurve || !end.IngressType.IsCurve)
							{
								string message = PdcLanguageManager.GetMessagesString("Error.CurveMarkingOnlyForCurves", "This operation only works on curve segments, not line segments.");
								settings.NotifyUser(message, false);
								return;
							}

							VertexType extendedType = GetExtendibleType(start, end);
							VertexType originalSegmentType = start.EgressType.IsCurve ? VertexType.Curve : VertexType.Line;

							FlipVertexType(start, end, originalSegmentType, extendedType);

							didActuallyMarkSomething = true;
							string message2 = PdcLanguageManager.GetMessagesString("Success.CurveMarkingApplied", "{0} applied to {1} curve segment(s).");
							settings.NotifyUser(string.Format(message2, GetName(), 1), false);
						}
					}
					if (didActuallyMarkSomething)
					{
						break;
					}
				}
				if (didActuallyMarkSomething)
				{
					break;
				}
			}
		}

		/// <summary>
		/// Chooses the type the clicked segment should toggle to, based on the start vertex's
		/// current egress value range.
		/// </summary>
		private VertexType GetExtendibleType(Vertex start, Vertex end)
		{
			VertexType extendibleType = VertexType.None;

			// Handle special case for wrap marking
			if (start.EgressType.Value < 3)
			{
				if (start.EgressType.IsCurve && start.EgressType.IsCurve)
				{
					// Marking with the type already present gives Curve; otherwise the requested
					// type is used.
					extendibleType = mSegmentType == start.EgressType ? VertexType.Curve : mSegmentType;
				}
			}
			else if (start.EgressType.Value >= 3 && start.EgressType.Value <= 6)
			{
				// When unchecking a curved edge marking, revert to basic curve instead of straight line
				if (mSegmentType == start.EgressType)
				{
					// If clicking on an already-marked curve, uncheck it back to basic curve
					extendibleType = VertexType.Curve;
				}
				else
				{
					// Update to the new marking type
					extendibleType = mSegmentType;
				}

			}
			else if (start.EgressType.Value >= 7 && start.EgressType.Value <= 8)
			{
				// In the 7–8 range a requested type whose name contains "Outward" turns the
				// segment into a line.
				if (mSegmentType.ToString().Contains("Outward"))
				{
					extendibleType = VertexType.Line;
				}
				else
				{
					extendibleType = mSegmentType;
				}
			}
			else if (start.EgressType == VertexType.ButtSeam)
			{
				if (mSegmentType == start.EgressType)
				{
					// If clicking on an already-marked ButtSeam, uncheck it back to basic curve
					extendibleType = VertexType.Curve;
				}
				else
				{
					// Update to the new marking type
					extendibleType = mSegmentType;
				}
			}
			else
			{
				// For any other type the current type is returned, which makes FlipVertexType set
				// the segment back to its original type.
				extendibleType = start.EgressType;
			}

			return extendibleType;
		}

		/// <summary>
		/// Start egress and end ingress are always set together so both ends of the segment agree.
		/// Callers pass only curve segments, so originalVType is always Curve here.
		/// </summary>
		private void FlipVertexType(Vertex start, Vertex end, VertexType originalVType, VertexType extendedType)
		{
			if (start.EgressType == extendedType)
			{
				start.EgressType = end.IngressType = originalVType;
			}
			else
			{
				start.EgressType = end.IngressType = extendedType;
			}
		}

        #endregion

        #region Methods - Public
        public override bool DefaultDisplayControlPoints()
		{
			return false;
		}

		public override bool ShouldDisplayVerticies()
		{
			return true;
		}
		#endregion
    }
}
