namespace PartsDesignControl.Command
{
    /// <summary>What "Move Precise" is asked to do: which point of the selection's bounds moves, to (X, Y) or by (X, Y).</summary>
    public class MoveProperties
    {
        /// <summary>
        /// Values are stored unchecked; MoveType decides whether X and Y are a target or an offset.
        /// </summary>
        public MoveProperties(SelectionMovePoint movePoint, SelectionMoveType moveType, float x, float y)
        {
            MovePoint = movePoint;
            MoveType = moveType;
            X = x;
            Y = y;
        }

        public SelectionMovePoint MovePoint { get; }

        public SelectionMoveType MoveType { get; }

        public float X { get; }

        public float Y { get; }
    }
}
