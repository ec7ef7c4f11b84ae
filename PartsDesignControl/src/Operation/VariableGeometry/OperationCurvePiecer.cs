/*
 * Splits each segment of every selected entity into two cubic Bézier pieces at parameter 0.5. Each
 * piece is added to the world as a new single-curve entity, so one segment yields two entities.
 * Non-entity selections are skipped and the original entities stay in place.
 */
using System;
using PartsDesignControl.Command;
using PartsDesignControl.Command.VariableGeometry.TrailingEdge;
using ContourLib;
using PartsDesignControl.Tessellation;

namespace PartsDesignControl.Operation.VariableGeometry
{
	/// <summary>
	/// Class to piece curves for Robot Fin Holes
	/// </summary>
	public class OperationCurvePiecer : Operation
	{
		public OperationCurvePiecer()
		{
		}

		public override string GetName()
		{
			return "Piece Curve";
		}

		public override Operation NewInstance()
		{
			return new OperationCurvePiecer();
		}

		public override Operation.OperationType Execute(params object[] args)
		{
			//Figure out all curves selected
			foreach(SelectionItem item in GetWorld().GetSelection())
			{
				DrawingItem seldi = item.GetItem();
				//We don't account for vertices
				if ( seldi.IsEntity() )
				{
					Entity seldie = (Entity)seldi;
					foreach (EntitySegment eSeg in seldie.GetSegments())
					{
						// Control points come from the start vertex's egress handle and the end
						// vertex's ingress handle, with the curve spanning parameters 0 to 1.
						Curve c = new Curve(eSeg.GetStartVertex().Position,
							eSeg.GetStartVertex().EgressControlPoint.Position,
							eSeg.GetEndVertex().IngressControlPoint.Position,
							eSeg.GetEndVertex().Position,
							0, 1);
						Curve[] pieces = c.Split(0.5f);
						Entity en = new Entity(GetSettings());

						en.AddCurve(pieces[0].P1, pieces[0].P2, pieces[0].P3, pieces[0].P4);
						Entity en2 = new Entity(GetSettings());
						en2.AddCurve(pieces[1].P1, pieces[1].P2, pieces[1].P3, pieces[1].P4);

						GetWorld().Add(en);
						GetWorld().Add(en2);
					}
				}
			}
            return OperationType.OneTimeOperation;
		}
	}
}
