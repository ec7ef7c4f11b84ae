using System.Drawing;

namespace PartsDesignControl.Tessellation
{
	/// <summary>
	/// A cubic Bezier curve: start point P1, control points P2 and P3, end point P4.
	/// </summary>
	public class Curve
	{
		private PointF mP1;
		private PointF mP2;
		private PointF mP3;
		private PointF mP4;

		public Curve(PointF p1, PointF p2, PointF p3, PointF p4)
		{
			mP1 = p1;
			mP2 = p2;
			mP3 = p3;
			mP4 = p4;
		}

		/// <summary>The piece between the parameters tStart and tEnd of the curve p1..p4.</summary>
		public Curve(PointF p1, PointF p2, PointF p3, PointF p4, float tStart, float tEnd)
			: this(p1, p2, p3, p4)
		{
			// The first cut keeps 0..tEnd, and that piece is then parametrised 0..1 again. The cut
			// order must stay tEnd then tStart.
			if (tEnd < 1f)
			{
				Curve piece = Split(tEnd)[0];
				mP2 = piece.mP2;
				mP3 = piece.mP3;
				mP4 = piece.mP4;
			}
			if (tStart > 0f)
			{
				// tStart is rescaled onto the kept piece. Example: tStart 0.2 and tEnd 0.5 split
				// the 0..0.5 piece at 0.4.
				Curve piece = Split(tStart / tEnd)[1];
				mP1 = piece.mP1;
				mP2 = piece.mP2;
				mP3 = piece.mP3;
			}
		}

		public PointF P1 => mP1;
		public PointF P2 => mP2;
		public PointF P3 => mP3;
		public PointF P4 => mP4;
		public float X1 => mP1.X;
		public float Y1 => mP1.Y;
		public float X2 => mP2.X;
		public float Y2 => mP2.Y;
		public float X3 => mP3.X;
		public float Y3 => mP3.Y;
		public float X4 => mP4.X;
		public float Y4 => mP4.Y;

		/// <summary>Splits the curve at t (de Casteljau) into the pieces 0..t and t..1.</summary>
		public Curve[] Split(float t)
		{
			PointF p12 = Lerp(mP1, mP2, t);
			PointF p23 = Lerp(mP2, mP3, t);
			PointF p34 = Lerp(mP3, mP4, t);
			PointF p123 = Lerp(p12, p23, t);
			PointF p234 = Lerp(p23, p34, t);
			// mid is the curve point at t and is shared as the end of the first piece and the
			// start of the second.
			PointF mid = Lerp(p123, p234, t);
			return new Curve[] { new Curve(mP1, p12, p123, mid), new Curve(mid, p234, p34, mP4) };
		}

		private static PointF Lerp(PointF a, PointF b, float t)
		{
			return new PointF(a.X + (b.X - a.X) * t, a.Y + (b.Y - a.Y) * t);
		}
	}
}
