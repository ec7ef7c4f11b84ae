/*
 * Shared cursor contract for walking the vertices or transitions of a drawing path.
 */
namespace PartsDesignControl.DrawingPath.Iterator;

public abstract class DrawingPathIterator
{
	 public abstract bool HasMore();
    public abstract void MoveNext();
    public abstract object Data();
}
