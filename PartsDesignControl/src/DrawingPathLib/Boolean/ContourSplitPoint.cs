using System.Collections;

namespace PartsDesignControl.DrawingPathLib.Boolean
{
	/// <summary>
	/// The vertices that several contours have at one intersection point; Merge joins them into one.
	/// </summary>
	public class ContourSplitPoint
	{
		private ArrayList mVertices;

		public ContourSplitPoint()
		{
			mVertices = new ArrayList();
		}

		public void AddVertex(ContourVertex v)
		{
			if (!mVertices.Contains(v))
			{
				mVertices.Add(v);
			}
		}

		/// <summary>
		/// Moves the edges of every vertex onto the first one. Returns the last vertex merged away
		/// (no longer part of any contour), or null when there was only one.
		/// </summary>
		public ContourVertex Merge()
		{
			ContourVertex merged = null;
			if (mVertices.Count == 0)
			{
				return merged;
			}
			ContourVertex kept = (ContourVertex)mVertices[0];
			for (int i = 1; i < mVertices.Count; i++)
			{
				merged = (ContourVertex)mVertices[i];
				foreach (Edge e in merged.Edges.ToArray())
				{
					if (e.StartVertex == merged)
					{
						e.StartVertex = kept;
					}
					if (e.EndVertex == merged)
					{
						e.EndVertex = kept;
					}
				}
				merged.Edges.Clear();
			}
			mVertices.RemoveRange(1, mVertices.Count - 1);
			return merged;
		}
	}
}
