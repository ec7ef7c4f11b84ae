/*
 * Sums perimeter lengths over the editable items, or over every drawing item when nothing is
 * editable. It stores two totals on the settings: the first tuple value as the perimeter and the
 * second as the wrap edge length.
 */
using System.Linq;

namespace PartsDesignControl.Operation
{
    /// <summary>
    /// This operation will compute the length of the perimeter for the selected entities
    /// </summary>
    public class OperationPerimeter : Operation
    {
        #region Methods - Public
        public override string GetName()
        {
            return "Get Perimeter Length";
        }

        public override Operation NewInstance()
        {
            return new OperationPerimeter();
        }

        public OperationPerimeter()
        { }

        public override OperationType Execute(params object[] args)
        {
            Drawing world = GetWorld();
            // With no editables the whole drawing is measured, so the tool gives a result with or
            // without a selection.
            System.Collections.Generic.List<DrawingItem> editobjs = world.Editables.Count == 0 ? world.DrawingItemsList.ToList() : world.EditablesList.ToList();

            decimal length, originalLength;
            length = originalLength = 0;

            foreach (DrawingItem item in editobjs)
            {
                // First handle entities directly in the list
                if (item is Entity entity)
                {
                    var lengths = entity.PerimeterLength();
                    length += lengths.Item1;
                    originalLength += lengths.Item2;
                }
                // Then handle groups and the entities they contain
                else if (item is Group group)
                {
                    // Groups are walked through GetEditables only. Entities returned there are
                    // summed, and any Group among them is skipped.
                    foreach (DrawingItem subItem in group.GetEditables())
                    {
                        if (subItem is Entity subEntity)
                        {
                            var lengths = subEntity.PerimeterLength();
                            length += lengths.Item1;
                            originalLength += lengths.Item2;
                        }
                    }
                }
            }

            // Example: an entity with lengths (10, 12) plus a group holding one with (5, 6) gives
            // a perimeter of 15 and a wrap edge length of 18.
            GetSettings().SetPerimeter(length);
            GetSettings().SetWrapEdgeLength(originalLength);

            return OperationType.OneTimeOperation;
        }
        #endregion
    }
}
