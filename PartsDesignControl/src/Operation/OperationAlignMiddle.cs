/*
 * Six concrete align tools that differ only in the comparator they hand to OperationAlign and in
 * the name they report. The comparator decides how AlignCommand arranges the selection; running
 * the command and recording it in the history happen in the shared base.
 */
using PartsDesignControl.Command;

namespace PartsDesignControl.Operation
{
    using MiddleAlign = Align.MiddleAlign;
    using RightAlign = Align.RightAlign;
    using LeftAlign = Align.LeftAlign;
    using TopAlign = Align.TopAlign;
    using BottomAlign = Align.BottomAlign;
    using HorizontalCenterAlign = Align.HorizontalCenterAlign;

    public class OperationAlignMiddle : OperationAlign
    {
        /// <summary>
        /// Each instance creates its own comparator object, so no two operations share one.
        /// </summary>
        public OperationAlignMiddle() : base(new MiddleAlign())
        {
        }

        override public string GetName()
        {
            return "Align Selection Middle";
        }

        /// <summary>
        /// Returns a new instance with a new comparator rather than reusing this one; every class
        /// in this file follows the same pattern.
        /// </summary>
        override public Operation NewInstance()
        {
            return new OperationAlignMiddle();
        }

    }

    /// <summary>
    /// Same as the middle variant but built on RightAlign.
    /// </summary>
    public class OperationAlignRight : OperationAlign
    {
        public OperationAlignRight() : base(new RightAlign())
        {
        }

        override public string GetName()
        {
            return "Align Selection Right";
        }

        override public Operation NewInstance()
        {
            return new OperationAlignRight();
        }

    }

    /// <summary>
    /// Same pattern, built on LeftAlign.
    /// </summary>
    public class OperationAlignLeft : OperationAlign
    {
        public OperationAlignLeft() : base(new LeftAlign())
        {
        }

        override public string GetName()
        {
            return "Align Selection Left";
        }

        override public Operation NewInstance()
        {
            return new OperationAlignLeft();
        }

    }

    /// <summary>
    /// Same pattern, built on TopAlign.
    /// </summary>
    public class OperationAlignTop : OperationAlign
    {
        public OperationAlignTop() : base(new TopAlign())
        {
        }

        override public string GetName()
        {
            return "Align Selection Top";
        }

        override public Operation NewInstance()
        {
            return new OperationAlignTop();
        }

    }

    /// <summary>
    /// Same pattern, built on BottomAlign.
    /// </summary>
    public class OperationAlignBottom : OperationAlign
    {
        public OperationAlignBottom() : base(new BottomAlign())
        {
        }

        override public string GetName()
        {
            return "Align Selection Bottom";
        }

        override public Operation NewInstance()
        {
            return new OperationAlignBottom();
        }

    }

    /// <summary>
    /// Same pattern, built on HorizontalCenterAlign.
    /// </summary>
    public class OperationAlignHorizontalCenter : OperationAlign
    {

        public OperationAlignHorizontalCenter() : base(new HorizontalCenterAlign())
        {
        }

        override public string GetName()
        {
            return "Align Selection Horizontal Center";
        }

        override public Operation NewInstance()
        {
            return new OperationAlignHorizontalCenter();
        }

    }
}
