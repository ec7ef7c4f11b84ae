using System.Drawing;

namespace PartsDesignControl.Command
{
    /// <summary>
    /// Moves a selection from a start point. While dragging, UpdatePosition moves it on to each
    /// new point; Execute moves it to the last point reached, Unexecute back to the start.
    /// </summary>
    public class MoveCommand : ICommand
    {
        private Selection mSelection;
        private PointF mStartPoint;
        private PointF mEndPoint;
        private PointF mCurrentPoint;

        public MoveCommand(Selection s, PointF startPoint)
            : this(s, startPoint, startPoint)
        {
        }

        public MoveCommand(Selection s, PointF startPoint, PointF endPoint)
        {
            // Cloned so later changes to the caller's selection do not change what moves.
            mSelection = s.Clone();
            mStartPoint = startPoint;
            mCurrentPoint = startPoint;
            mEndPoint = endPoint;
        }

        /// <summary>Where the selection's start point now lies.</summary>
        public PointF LastPoint => mCurrentPoint;

        public void UpdatePosition(PointF p)
        {
            MoveTo(p);
            mEndPoint = p;
        }

        public void Execute()
        {
            MoveTo(mEndPoint);
        }

        public void Unexecute()
        {
            MoveTo(mStartPoint);
        }

        public string GetDescription()
        {
            return "Move Selection";
        }

        private void MoveTo(PointF p)
        {
            // Moves by the difference from where the selection now is, not from the start point.
            // Start (0,0), drag to (5,0): the drag moves 5, Execute then moves 0, Unexecute moves
            // -5.
            float dx = p.X - mCurrentPoint.X;
            float dy = p.Y - mCurrentPoint.Y;
            if (dx != 0 || dy != 0)
                mSelection.Translate(dx, dy);
            mCurrentPoint = p;
        }
    }
}
