using System;
using System.Collections;
using PartsDesignControl.DrawingPathLib.Boolean;
using PartsDesignControl.Operation.DrawingPathOperations;

namespace PartsDesignControl.Command.VariableGeometry;

/// <summary>
/// Drawing-path based contour subtractor.
/// Converts entities to drawing paths, runs a polygon comparison and converts
/// the resulting paths back to entities.
/// </summary>
public class DrawingPathContourSubtractor
{
	private ArrayList mContoursToMerge;
	private ArrayList mAdditionalEntities;
	private DrawingPathObject mSubtractionPath;
	private Drawing mDrawing;
	private DrawingPathObject mMainPath;
	private ArrayList mModifiedEntities;
	private Entity mMainEntity;
	/// <summary>
	/// float.MinValue means "not set". Cut-line marking is skipped unless SetCutLineY was called.
	/// </summary>
	private float mCutLineY = float.MinValue;

	/// <summary>
	/// Creates a new DrawingPathContourSubtractor.
	/// </summary>
	/// <param name="mainDrawing">The drawing containing the entities.</param>
	/// <param name="main">The main entity to subtract from.</param>
	public DrawingPathContourSubtractor(Drawing mainDrawing, Entity main)
	{
		mContoursToMerge = new ArrayList();
		mDrawing = mainDrawing;
		mMainEntity = main;
		mMainPath = DrawingPathFromEntity(main);
		// The main path is always first in the merge list. Additional paths follow, and the
		// subtraction path is appended last by SubtractEntity.
		mContoursToMerge.Add(mMainPath);
		mModifiedEntities = new ArrayList();
		mAdditionalEntities = new ArrayList();
	}

	/// <summary>
	/// Converts an entity to a drawing path whose parent is the entity.
	/// </summary>
	/// <param name="e">The entity to convert.</param>
	public DrawingPathObject DrawingPathFromEntity(Entity e)
	{
		var sources = new ArrayList();
		var results = new ArrayList();
		var converter = new OperationConvertToDrawingPath();
		converter.Initialize((MouseDragInfo)null, mDrawing);
		sources.Add(e);
		converter.Execute(new object[] { sources, results });
		// One entity goes in, and its path is read from the first slot of the results list.
		DrawingPathObject path = (DrawingPathObject)results[0];
		// The parent link lets a result path be traced back to its source entity.
		path.Parent = e;
		return path;
	}

	/// <summary>
	/// Sets the Y coordinate of the cut line whose edges get marked as hood edges.
	/// </summary>
	/// <param name="cutLineY">The cut line Y coordinate.</param>
	public void SetCutLineY(float cutLineY)
	{
		mCutLineY = cutLineY;
	}

	/// <summary>
	/// Gets the list of modified entities after subtraction.
	/// </summary>
	public ArrayList ModifiedEntities => mModifiedEntities;

	/// <summary>
	/// Adds an additional entity to be merged with the main entity.
	/// </summary>
	/// <param name="e">The additional entity.</param>
	public void AddAdditionalEntity(Entity e)
	{
		DrawingPathObject path = DrawingPathFromEntity(e);
		mContoursToMerge.Add(path);
		mAdditionalEntities.Add(path);
	}

	/// <summary>
	/// Sets the entity to subtract, closing it first if necessary.
	/// </summary>
	/// <param name="toSubtract">The entity to subtract.</param>
	public void AddSubtractionEntity(Entity toSubtract)
	{
		// An open entity is closed in place, so the caller's entity is changed.
		if (!toSubtract.IsClosed())
		{
			toSubtract.Close();
		}
		mSubtractionPath = DrawingPathFromEntity(toSubtract);
	}

	/// <summary>
	/// Performs the subtraction and converts the resulting paths to entities.
	/// </summary>
	public void SubtractEntity()
	{
		var comparison = new PolygonComparison();
		mContoursToMerge.Add(mSubtractionPath);
		PolygonMergeResult mergeResult = comparison.ProcessPaths(mContoursToMerge);
		var resultPaths = new ArrayList();

		if (PDCDebugConditions.IsConditionSet("AddIntersectionEntities"))
		{
			foreach (PolygonMergeResult.ComparisonResult intersection in mergeResult.Intersections)
			{
				resultPaths.Add(intersection.DrawingPath);
			}
		}

		if (PDCDebugConditions.IsConditionSet("AddUnionEntities"))
		{
			foreach (DrawingPathObject union in mergeResult.Unions)
			{
				resultPaths.Add(union);
			}
		}

		foreach (PolygonMergeResult.ComparisonResult subtraction in mergeResult.Subtractions)
		{
			// Only pieces whose first parent is the main path are kept, unless the
			// AddEntityToSubtract debug condition is set.
			if (ReferenceEquals(subtraction.Parents[0], mMainPath) || PDCDebugConditions.IsConditionSet("AddEntityToSubtract"))
			{
				resultPaths.Add(subtraction.DrawingPath);
			}
		}

		// Nothing was subtracted: fall back to the intersections of the main path
		if (resultPaths.Count == 0)
		{
			foreach (PolygonMergeResult.ComparisonResult intersection in mergeResult.Intersections)
			{
				// The Count check skips entries with no parents before indexing the first one.
				if (intersection.Parents.Count > 0 && ReferenceEquals(intersection.Parents[0], mMainPath))
				{
					resultPaths.Add(intersection.DrawingPath);
				}
			}
		}

		// Keep additional paths that are not touched by the operation
		foreach (DrawingPathObject additional in mAdditionalEntities)
		{
			// Additional paths that the operation does not intersect are carried through
			// unchanged.
			if (!mergeResult.CheckForPathIntersection(additional) || PDCDebugConditions.IsConditionSet("AddEntityToSubtract"))
			{
				resultPaths.Add(additional);
			}
		}

		if (resultPaths.Count > 0)
		{
			var converter = new ConvertDrawingPathToEntity();
			converter.Initialize((MouseDragInfo)null, mDrawing);
			converter.Execute(new object[] { resultPaths, mModifiedEntities });

			// Marking runs before RadiusEdges, so edges it marks already carry their type when
			// radiusing runs.
			if (mCutLineY != float.MinValue)
			{
				foreach (object item in mModifiedEntities)
				{
					if (item is Entity entity)
					{
						MarkCutLineEdges(entity, mCutLineY);
					}
				}
			}

			foreach (object item in mModifiedEntities)
			{
				if (item is Entity entity)
				{
					entity.RadiusEdges();
				}
			}
		}
	}

	/// <summary>
	/// Marks horizontal edges lying on the cut line as hood edges.
	/// </summary>
	private void MarkCutLineEdges(Entity entity, float cutLineY)
	{
		if (entity == null)
		{
			return;
		}

		const float tolerance = 0.5f;
		for (int i = 0; i < entity.VertexCount; i++)
		{
			Vertex current = entity.myVerticies[i];
			// The modulo wraps the last vertex back to the first, which closes the contour.
			Vertex next = entity.myVerticies[(i + 1) % entity.VertexCount];
			bool currentOnLine = Math.Abs(current.Position.Y - cutLineY) < tolerance;
			bool nextOnLine = Math.Abs(next.Position.Y - cutLineY) < tolerance;
			if (currentOnLine && nextOnLine)
			{
				float dx = Math.Abs(next.Position.X - current.Position.X);
				float dy = Math.Abs(next.Position.Y - current.Position.Y);
				// This counts as horizontal when dx > 1 and dy < 0.15·dx, roughly under 8.5°.
				// Example: dx 10 with dy 0.4 qualifies.
				if (dx > 1f && dy < dx * 0.15f)
				{
					current.EgressType = VertexType.CurveHood;
					next.IngressType = VertexType.CurveHood;
				}
			}
		}
	}
}
