
/*
 * Sets the two flags of a caller-supplied PatternFeatures object by scanning every editable entity
 * in the world. EdgesWrappable is set if a segment's start vertex uses a curve-wrap or line type;
 * HoodCurveable is set if it uses a hood-curve type. Both flags are reset, then only OR-ed upward,
 * and the scan stops once both are true.
 */
namespace PartsDesignControl.Operation.VariableGeometry
{
	/// <summary>
	/// Summary description for OperationCheckPatternFeatures.
	/// </summary>
	public class OperationCheckPatternFeatures : Operation
	{
		public OperationCheckPatternFeatures()
		{
		}


		public override Operation.OperationType Execute(params object[] args)
		{
			// With no argument there is nothing to write results into, so the world is not scanned
			// at all.
			if (args.Length > 0)
			{
				PatternFeatures pf = (PatternFeatures) args[0];
				// Reset both flags before accumulating with |=, so values left from an earlier run
				// on the same object do not carry over.
				pf.EdgesWrappable = false;
				pf.HoodCurveable = false;
			
				foreach (DrawingItem d in GetWorld())
				{
					foreach(DrawingItem ed in d.GetEditables())
					{
						if (ed.IsEntity())
						{
							foreach (EntitySegment e in ((Entity) ed).GetSegments())
							{
								// Only each segment's start vertex is examined; LineOutward counts
								// only on the egress side and LineInward only on the ingress side.
								pf.EdgesWrappable |= (e.GetStartVertex().EgressType == VertexType.CurveWrapOutward || 
													e.GetStartVertex().IngressType == VertexType.CurveWrapOutward ||	
													e.GetStartVertex().EgressType == VertexType.CurveWrapInward ||
													e.GetStartVertex().IngressType == VertexType.CurveWrapInward ||
													e.GetStartVertex().EgressType == VertexType.LineOutward ||
													e.GetStartVertex().IngressType == VertexType.LineInward );
								pf.HoodCurveable |= (e.GetStartVertex().EgressType == VertexType.CurveHood || e.GetStartVertex().IngressType == VertexType.CurveHood );
								

								// Once both flags are true neither can change, so the remaining
								// segments are skipped; the check after the editables loop then
								// leaves the world scan.
								if (pf.HoodCurveable && pf.EdgesWrappable)
									break;
							}
						}
					}
					if (pf.HoodCurveable && pf.EdgesWrappable)
						break;
				}	
			}

			return OperationType.OneTimeOperation;
		}

		public override Operation NewInstance()
		{
			return new OperationCheckPatternFeatures();
		}

		/// <summary>
		/// Name
		/// </summary>
		/// <returns></returns>
	 	public override string  GetName()
		{
			return "Check Pattern Features";
		}

		public override bool NotifyOfExecution 
		{ 
			get{return false;}
		}

		/// <summary>
		/// Result holder: the caller creates it, passes it as args[0] and reads both fields after
		/// Execute returns.
		/// </summary>
		public class PatternFeatures
		{
			public bool EdgesWrappable;
			public bool HoodCurveable;
		}
	}
}
