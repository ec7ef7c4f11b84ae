/*
 * Reports the width and height of the world's bounding rectangle by writing them into a
 * caller-supplied Dimensions object, as a one-shot operation.
 */
using System.Drawing;

namespace PartsDesignControl.Operation.temp
{
public class OperationGetDrawingDimensions : Operation
{
    public OperationGetDrawingDimensions()
    {
        
    }

    /// <summary>
    /// Mutable holder passed in as args[0]; Execute fills its fields, which is how the result
    /// reaches the caller.
    /// </summary>
    public class Dimensions
    {
        public float Width;
        public float Height;

        public Dimensions(float width, float height)
        {
            this.Width = width;
            this.Height = height;
        }
    }

    public override OperationType Execute(params object[] args)
    {
        // With no arguments nothing is measured; args[0] must be a Dimensions or the cast throws.
        if (args.Length >= 1)
        {
            Dimensions dimensions = (Dimensions)args[0];
            RectangleF bounds = GetWorld().GetBoundingRectangle(true);
            dimensions.Width = bounds.Width;
            dimensions.Height = bounds.Height;
        }

        return OperationType.OneTimeOperation;
    }

    public override string GetName()
    {
        return "Get Dimensions";

            
    }

    public override Operation NewInstance()
    {
        return new OperationGetDrawingDimensions();
    }



    
    
}
}
