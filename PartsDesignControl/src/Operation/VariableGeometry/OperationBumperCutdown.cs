using System;
using PartsDesignControl.Command.VariableGeometry;
using PartsDesignControl.Utility;

namespace PartsDesignControl.Operation.VariableGeometry
{
	/// <summary>
	/// Cuts down a bumper entity with a curved cutting profile.
	/// </summary>
	/// 

    [Obsolete("This class is obsolete, OperationBumperCutdown IS NO LONGER APPLICABLE")]
	public class OperationBumperCutdown : Operation
	{
		//This one is a 2 part operation, thus we have the following member fields
		DrawingItem mSelectedBumper;
		CutdownPreviewer mCutDownPreview = null;
		/// <summary>
		/// Set while the preview is in the world, so it is never added twice.
		/// </summary>
		bool mRunning = false;
		/// <summary>
		/// False while the mouse sets the cut's X position, true while it sets the curve deviation.
		/// </summary>
		bool mSelectedHorizontalPos = false;

	
		public OperationBumperCutdown()
		{
		}

		public override string GetName()
		{
			return "Bumper Cutter";
		}

		public override Operation NewInstance()
		{
			return new OperationBumperCutdown();

		}

		/// <summary>
		/// True for an Entity whose coverage name contains "Bumper" (case-sensitive), or for a
		/// Group with such an Entity among its direct editables. A null coverage name never
		/// matches.
		/// </summary>
		private bool selectionIsOrContainsBumperEntity(DrawingItem diToTest)
		{
			if ( diToTest is Entity )
			{
				Entity eToTest = (Entity) diToTest;
				String covName = GetSettings().LookupCoverage(eToTest.CoverageId);
				if ((covName != null) && (covName.IndexOf("Bumper") >= 0))
					return true;
			}
			else if ( diToTest is Group )
			{
				Group gToTest = (Group) diToTest;
				foreach ( DrawingItem diInGroup in gToTest.GetEditables() )
				{
					if ( diInGroup is Entity )
					{
						Entity eTest = (Entity) diInGroup;
						String covName = GetSettings().LookupCoverage(eTest.CoverageId);
						if ((covName != null) && (covName.IndexOf("Bumper") >= 0))
							return true;
					}
				}
			}

			return false;
		}


		/// <summary>
		/// Three left clicks drive this operation: the first picks a bumper under the cursor and
		/// shows the preview, the second fixes the cut's horizontal position, and the third fixes
		/// the curve deviation, builds the cut outline and resets. Other buttons are ignored.
		/// </summary>
		public override void MouseDown(DrawingSettings settings, Drawing m)
		{
            bool foundEntity = false;
            //If button pressed was Left button
            if (GetMouse().Button != System.Windows.Forms.MouseButtons.Left)
            {
                return;
            }
			
			//If we haven't selected our bumper to cut then
			if (mSelectedBumper == null)
			{
				//Find object under mouse to use as bumper, must be an bumper entity
				foreach(DrawingItem obj in GetWorld())
				{
					foreach(DrawingItem ed in obj.GetEditables())
					{
						if (ed.HitTest(GetMouse().CurrentPoint.X,
							GetMouse().CurrentPoint.Y) != null
							&& selectionIsOrContainsBumperEntity(ed))
						{
							mSelectedBumper = ed;
							foundEntity = true;
							break;
						}
					}
					//Leave it so we don't scroll in to lower coverages
					if (foundEntity) break;
				}				
				
				// Only a click that hits a bumper creates the preview; a miss leaves the operation
				// waiting for the first click again.
				if (mCutDownPreview == null && mSelectedBumper != null)
					mCutDownPreview = new CutdownPreviewer(mSelectedBumper);
				

				//If we selected some Bumper then add a cutting preview and mark ourselves as running
				if (!mRunning && mSelectedBumper != null)
				{
					GetWorld().AddDrawingItem(mCutDownPreview);
					mRunning = true;
				}
			}
			else
			{
				//Are we selecting the vertical or horizontal position
				//If mSelectedHorizontalPos is false then this is the first selection
				if (!mSelectedHorizontalPos)
				{
					mSelectedHorizontalPos = true;
				}
				else
				//We've picked the Vertical position
				{
					//Create a new entity representing the cut
					Entity cutObject = new Entity(settings);

					//Just using bounding rectangles for everything
					System.Drawing.RectangleF bounds = mSelectedBumper.GetBoundingRectangle(true);

					// mX1 is clamped to the left half of the bounds, so deviation runs from 0 to
					// half the width. E.g. bounds Left 0, Right 10 and a line at x 3 give
					// deviation 3 and inner cuts at x 3 and x 7.
					float deviation = mCutDownPreview.line1Start.X - bounds.Left;
					float leftExpansion = 1, rightExpansion = 1;

					// Outer corners sit 1 unit outside the bounds on every side; the floor between
					// the inner cuts sits 0.5 past Bottom, so the strip from Left+deviation to
					// Right-deviation is left out of the outline down to there.
					System.Drawing.PointF BottomLeft = new System.Drawing.PointF(bounds.Left - leftExpansion, bounds.Bottom + 1);
					System.Drawing.PointF BottomRight = new System.Drawing.PointF(bounds.Right + rightExpansion, bounds.Bottom + 1);
					System.Drawing.PointF BottomRightCutOutSide = new System.Drawing.PointF(bounds.Right + rightExpansion, bounds.Top - 1);
					System.Drawing.PointF BottomRightCutInSide = new System.Drawing.PointF(bounds.Right - deviation, bounds.Top - 1);
					System.Drawing.PointF BottomRightCutInSideUpperVertex = new System.Drawing.PointF(bounds.Right - deviation, bounds.Bottom + 0.5f);
					System.Drawing.PointF BottomLeftCutInSideUpperVertex = new System.Drawing.PointF(bounds.Left + deviation, bounds.Bottom + 0.5f);
					System.Drawing.PointF BottomLeftCutInSide = new System.Drawing.PointF(bounds.Left + deviation, bounds.Top - 1);
					System.Drawing.PointF BottomLeftCutOutSide = new System.Drawing.PointF(bounds.Left - leftExpansion, bounds.Top - 1);


					//Reference corners on picture
					CreateAndAddCurve(cutObject, BottomLeft, BottomRight);
					CreateAndAddCurve(cutObject, BottomRight, BottomRightCutOutSide);
					CreateAndAddCurve(cutObject, BottomRightCutOutSide, BottomRightCutInSide);
					CreateAndAddCurve(cutObject, BottomRightCutInSide, BottomRightCutInSideUpperVertex);

					//Deviation/movement of second to last ingress control vertex
					ControlVertex cutObjDeviationVertex = cutObject.myVerticies[cutObject.myVerticies.Count-1].IngressControlPoint as ControlVertex;
					ControlVertex cutObjDeviationEgressVertex = cutObject.myVerticies[cutObject.myVerticies.Count - 2].EgressControlPoint as ControlVertex;
					// This must run before the next curve is added, since it reads the last two
					// vertices. X is subtracted here and added on the left side, mirroring the
					// preview's two curves; both control points share one position, as in the
					// preview.
					System.Drawing.PointF newPosition = new System.Drawing.PointF(cutObjDeviationVertex.Position.X - mCutDownPreview.Deviation.X, cutObjDeviationVertex.Position.Y + mCutDownPreview.Deviation.Y );
					cutObjDeviationVertex.Position = newPosition;
					cutObjDeviationEgressVertex.Position = newPosition;
			
			
					CreateAndAddCurve(cutObject, BottomRightCutInSideUpperVertex, BottomLeftCutInSideUpperVertex);
					CreateAndAddCurve(cutObject, BottomLeftCutInSideUpperVertex, BottomLeftCutInSide);

					//Deviation/movement of first ingress control vertex
					ControlVertex firstCutObjDeviationVertex = cutObject.myVerticies[cutObject.myVerticies.Count - 1].IngressControlPoint as ControlVertex;
					ControlVertex firstCutObjDeviationEgressVertex = cutObject.myVerticies[cutObject.myVerticies.Count - 2].EgressControlPoint as ControlVertex;
					newPosition = new System.Drawing.PointF(firstCutObjDeviationVertex.Position.X + mCutDownPreview.Deviation.X, firstCutObjDeviationVertex.Position.Y+mCutDownPreview.Deviation.Y);
					firstCutObjDeviationVertex.Position = newPosition;
					firstCutObjDeviationEgressVertex.Position = newPosition;

					//Final input into polygon
					CreateAndAddCurve(cutObject, BottomLeftCutInSide, BottomLeftCutOutSide);
					CreateAndAddCurve(cutObject, BottomLeftCutOutSide, BottomLeft);

					//Finished the piece, now send it off to the command
					BumperCutDownCommand cmd = new BumperCutDownCommand(GetWorld(), (Entity) mSelectedBumper, cutObject);

					//Execute Command
					if (PDCDebugConditions.IsConditionSet("BumperCutDownAddNotIntersect"))
						GetWorld().AddDrawingItem(cutObject);
					else
						GetSettings().Execute("Execute Command", cmd);

					//Reset ourselves to ready for next bumper
					mSelectedBumper	= null;
					mSelectedHorizontalPos = false;
					// The preview is removed before it is dropped; the next bumper gets a fresh
					// previewer built from its own bounds.
					GetWorld().RemoveDrawingItem(mCutDownPreview);
					mCutDownPreview = null;
					mRunning = false;
				}
			}
		}


		/// <summary>
		/// Both control points sit at the midpoint, so the curve is a straight segment until its
		/// control points are moved.
		/// </summary>
		private void CreateAndAddCurve(Entity e, System.Drawing.PointF p1, System.Drawing.PointF p2)
		{
			System.Drawing.PointF midPoint = MathUtils.CalcMidPoint(p1, p2);
			e.AddCurve(p1, midPoint, midPoint, p2);
		}


		/// <summary>
		/// Before the second click the mouse X moves the cut lines; after it, the mouse position
		/// sets the curve deviation.
		/// </summary>
		public override void MouseMove(DrawingSettings settings, Drawing m)
		{
			if (mCutDownPreview != null)
			{
				if (!mSelectedHorizontalPos)
				{
					mCutDownPreview.UpdateXPosition(GetMouse().CurrentPoint.X);
				}
				else
				{
					mCutDownPreview.UpdateDeviation(new System.Drawing.PointF(GetMouse().CurrentPoint.X, GetMouse().CurrentPoint.Y));

				}
			}
		}

		public override void MouseUp(DrawingSettings settings, Drawing m)
		{
		}


		/// <summary>
		/// Removes a preview still shown when the operation ends between clicks.
		/// </summary>
		public override void OnDeinitialize()
		{
			if (mCutDownPreview != null)
				GetWorld().RemoveDrawingItem(mCutDownPreview);
		}

		//Nested class used by OperationBumperCutdown as an image to show user his potential removal
		public class CutdownPreviewer : DrawingItem
		{
			MouseDragInfo myMm;
			DrawingItem myBumperItem;
			System.Drawing.RectangleF mRect;

			float mX1, mX2;
			float mCurrentX;
			System.Drawing.PointF mMidPointDeviation;

			/// <summary>
			/// The bounds are captured only here; moving the bumper afterwards does not change the
			/// preview.
			/// </summary>
			public CutdownPreviewer(DrawingItem bumperItem)
			{
				myBumperItem = bumperItem;

				//We don't use the orientation of the shape, because it's really odd looking
				mRect = myBumperItem.GetBoundingRectangle(true);
				
				mMidPointDeviation = new System.Drawing.PointF(0,0);
			}

			public void UpdateXPosition(float x)
			{
				mCurrentX = x;
			}

			/// <summary>
			/// Stored as an offset from line1's midpoint. E.g. a line at x 3 with Top 0 and Bottom
			/// 10 has midpoint (3, 5); a mouse at (4, 6) gives deviation (1, 1).
			/// </summary>
			public void UpdateDeviation(System.Drawing.PointF deviation)
			{
				System.Drawing.PointF midPoint = MathUtils.CalcMidPoint(line1Start, line1End);
				System.Drawing.PointF newDeviation = new System.Drawing.PointF(deviation.X-midPoint.X, deviation.Y-midPoint.Y);
				mMidPointDeviation = newDeviation;
			}

			public System.Drawing.PointF Deviation
			{
				get{return mMidPointDeviation;}
			}

			/// <summary>
			/// mX1 and mX2 are set only in Draw, so these give the positions from the last draw.
			/// </summary>
			public System.Drawing.PointF line1Start
			{
				get{return new System.Drawing.PointF(mX1, mRect.Bottom);}
			}
			public System.Drawing.PointF line1End
			{
				get{return new System.Drawing.PointF(mX1, mRect.Top);}
			}
			public System.Drawing.PointF line2Start
			{
				get{return new System.Drawing.PointF(mX2, mRect.Bottom);}
			}
			public System.Drawing.PointF line2End
			{
				get{return new System.Drawing.PointF(mX2, mRect.Top);}
			}

			public override void Draw(DrawingSettings d, System.Drawing.Graphics g, DrawMode m)
			{
				//We set the position of the cutter each time we draw it's image
				float curX = mCurrentX;

				//Set the two x positions, so that we don't go beyond square and the cuts stay together
				mX1 = System.Math.Max(System.Math.Min(mRect.Right-mRect.Width/2, curX), 
									mRect.Left);
				// mX1 is clamped to Left..centre and mX2 mirrors it about the centre, so the lines
				// never cross. E.g. Left 0, Width 10: x 3 gives 3 and 7, x 8 gives 5 and 5, x -2
				// gives 0 and 10.
				mX2 = mRect.Right - (mX1-mRect.Left);

				
				using (System.Drawing.Pen redpen = new System.Drawing.Pen(d.GetColorizer().GetVisualizationRedColor(), 0.005f))
				{
					System.Drawing.PointF midPoint = MathUtils.CalcMidPoint(line1Start, line1End);
					System.Drawing.PointF controlPoint = new System.Drawing.PointF(midPoint.X + mMidPointDeviation.X, midPoint.Y + mMidPointDeviation.Y);
					g.DrawBezier(redpen, line1Start, controlPoint, controlPoint, line1End);

					midPoint = MathUtils.CalcMidPoint(line2Start, line2End);
					// The X offset is negated so the right curve mirrors the left; MouseDown
					// applies the same signs.
					controlPoint = new System.Drawing.PointF(midPoint.X - mMidPointDeviation.X, midPoint.Y + mMidPointDeviation.Y );
					g.DrawBezier(redpen, line2Start, controlPoint, controlPoint, line2End);
				}
			}

			public override System.Drawing.RectangleF GetBoundingRectangle()
			{
				return new System.Drawing.RectangleF();
			}

			public override System.Drawing.RectangleF GetBoundingRectangle(bool ultraPrecise)
			{
				return new System.Drawing.RectangleF();
			}
		}
	}
}
