using System;
using System.Drawing;
using PartsDesignControl.Command;

namespace PartsDesignControl.Command.VariableGeometry;

/// <summary>
/// Command that cuts a windshield visor down along a cut line (the straight or curved line that
/// "Visor Cut Down" draws from the visor's left to its right side): the part of the visor above the
/// line is taken away. If the visor belongs to a group, the group is cut as a bumper cut-down does.
/// </summary>
public class WindshieldVisorCutdownCommand : ICommand
{
	private BumperCutDownCommand mCutDown;

	/// <summary>
	/// Creates a new WindshieldVisorCutdownCommand. The cut line is read at once, as the operation
	/// takes its line away after the cut.
	/// </summary>
	/// <param name="settings">The drawing settings of the new entities.</param>
	/// <param name="drawing">The drawing containing the visor.</param>
	/// <param name="visorEntity">The visor entity to cut down.</param>
	/// <param name="cutLine">The one-curve entity running from the left to the right end of the cut.</param>
	public WindshieldVisorCutdownCommand(DrawingSettings settings, Drawing drawing, Entity visorEntity, Entity cutLine)
	{
		mCutDown = new BumperCutDownCommand(drawing, visorEntity, CreateRegionAboveCutLine(settings, visorEntity, cutLine));
	}

	/// <summary>
	/// The region bounded below by the cut line and reaching above the visor, widened on both sides so
	/// that the ends of the line lie inside the cut.
	/// </summary>
	private static Entity CreateRegionAboveCutLine(DrawingSettings settings, Entity visorEntity, Entity cutLine)
	{
		Vertex left = cutLine.GetVertexAtPosition(0);
		Vertex right = cutLine.GetVertexAtPosition(1);
		float margin = 1f;
		// The far edge sits one margin past the larger Bottom of the visor and the cut line, so
		// the region covers the visor's whole extent on that side of the line.
		float top = Math.Max(visorEntity.GetBoundingRectangle(true).Bottom, cutLine.GetBoundingRectangle(true).Bottom) + margin;

		Entity e = new Entity(settings);
		e.AddCurve(left.Position, left.EgressControlPoint.Position, right.IngressControlPoint.Position, right.Position);
		// The edge from the right end of the cut line to the first corner must be straight, not
		// bent by that vertex's own handle.
		e.GetVertexAtPosition(1).EgressType = VertexType.Line;
		// The corners go out past the right end, across the far edge and back past the left end,
		// so the outline runs one way round. The margin puts both ends of the line inside the cut.
		PointF[] corners =
		{
			new PointF(right.Position.X + margin, right.Position.Y),
			new PointF(right.Position.X + margin, top),
			new PointF(left.Position.X - margin, top),
			new PointF(left.Position.X - margin, left.Position.Y),
		};
		foreach (PointF corner in corners)
		{
			Vertex v = new Vertex(e, corner.X, corner.Y);
			v.IngressType = VertexType.Line;
			v.EgressType = VertexType.Line;
			e.AddVertexAndPreserve(v);
		}
		// The closing edge from the last corner back to the left end is straight too. Only the
		// first curve keeps the cut line's control points.
		e.GetVertexAtPosition(0).IngressType = VertexType.Line;
		return e;
	}

	/// <inheritdoc />
	public void Execute()
	{
		mCutDown.Execute();
	}

	/// <inheritdoc />
	public void Unexecute()
	{
		mCutDown.Unexecute();
	}

	/// <inheritdoc />
	public string GetDescription()
	{
		return "Visor Cut Down";
	}
}
