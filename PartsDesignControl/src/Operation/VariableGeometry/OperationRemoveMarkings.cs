namespace PartsDesignControl.Operation.VariableGeometry
{
	/// <summary>
	/// Takes the segment markings of one kind off every entity of the drawing: "Wrap" the wrap markings
	/// (outward and inward), "Cut" the hood (cut line) markings. A marked curve becomes a plain curve, a
	/// marked line a plain line.
	/// </summary>
	public class OperationRemoveMarkings : Operation
	{
		public OperationRemoveMarkings()
		{
		}

		public override string GetName()
		{
			return "Remove Markings";
		}

		public override Operation NewInstance()
		{
			return new OperationRemoveMarkings();
		}

		public override Operation.OperationType Execute(params object[] args)
		{
			// The marking kind is required.
			if (args.Length < 1)
				throw new InvalidOperationParametersException();

			// Any value other than "Wrap", including null, removes the cut markings; a non-string
			// argument throws on the cast.
			bool wrap = (string)args[0] == "Wrap";
			foreach (DrawingItem di in GetWorld())
			{
				foreach (DrawingItem ed in di.GetEditables())
				{
					if (ed.IsEntity())
					{
						foreach (Vertex v in ((Entity)ed).myVerticies)
						{
							v.IngressType = Unmarked(v.IngressType, wrap);
							v.EgressType = Unmarked(v.EgressType, wrap);
						}
					}
				}
			}
			return Operation.OperationType.OneTimeOperation;
		}

		/// <summary>
		/// Types outside the chosen kind are returned unchanged.
		/// </summary>
		private static VertexType Unmarked(VertexType t, bool wrap)
		{
			if (wrap && (t == VertexType.CurveWrapOutward || t == VertexType.CurveWrapInward))
				return VertexType.Curve;
			if (wrap && (t == VertexType.LineOutward || t == VertexType.LineInward))
				return VertexType.Line;
			if (!wrap && t == VertexType.CurveHood)
				return VertexType.Curve;
			return t;
		}
	}
}
