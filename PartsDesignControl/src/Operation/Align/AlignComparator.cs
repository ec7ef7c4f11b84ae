/*
 * Computes the offset that aligns one selection item with a shared bounding rectangle, with each
 * subclass supplying the formula in CalculateDelta from getSRect and getBRect. Callers set the
 * bounding rectangle first, then call SetSelectionItem for each item and read GetDelta. Inverse
 * flips the sign of what GetDelta returns, and the transform list records which transformables
 * have already been moved.
 */
namespace PartsDesignControl.Operation.Align;

using System.Collections;
using System.Drawing;

public abstract class AlignComparator
{
    private RectangleF mSelectionRect;
    private RectangleF mBoundingRect;
    /// <summary>
    /// Caches each item's delta the first time it is seen, so a later bounding-rectangle change
    /// does not alter an item already seen.
    /// </summary>
    private Hashtable mSelectionItemDeltas;

    private PointF mDelta;

    private ArrayList mTransformList;

    private bool mInverse;

    protected abstract PointF CalculateDelta ();

    public AlignComparator ()
    {
        mTransformList = new ArrayList ();
        mSelectionItemDeltas = new Hashtable ();
        mInverse = false;
    }

    public void SetSelectionItem (SelectionItem i)
    {
        if (mSelectionItemDeltas.Contains (i))
        {
            mDelta = (PointF)mSelectionItemDeltas [i];
            return;
        }

        mSelectionRect = i.GetBoundingRectangle ();
        mDelta = CalculateDelta ();

        mSelectionItemDeltas.Add (i, mDelta);
    }

    public void SetBoundingRectangle (RectangleF boundingRect)
    {
        mBoundingRect = boundingRect;
    }

    public PointF GetDelta ()
    {
        if (mInverse)
        {
            return new PointF ((-1 * mDelta.X), (-1 * mDelta.Y));
        }
        else
        {
            return mDelta;
        }
    }

    public void Inverse ()
    {
        mInverse = !mInverse;
    }

    public bool IsTransformed (ITransformable trans)
    {
        return mTransformList.Contains (trans);
    }

    public void AddTransformed (ITransformable trans)
    {
        mTransformList.Add (trans);
    }

    public void ClearTransformed ()
    {
        mTransformList.Clear ();
    }

    protected RectangleF getSRect ()
    {
        return mSelectionRect;
    }

    protected RectangleF getBRect ()
    {
        return mBoundingRect;
    }
}
