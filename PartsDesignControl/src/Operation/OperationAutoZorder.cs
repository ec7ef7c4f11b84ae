using System.Collections;
using System.Drawing;
using PartsDesignControl.Command;

namespace PartsDesignControl.Operation
{
  public class OperationAutoZorder : Operation
  {
    public OperationAutoZorder() : base()
    {
    }

    public override string GetName()
    {
      return "Auto ZOrder";
    }

    public override Operation NewInstance()
    {
      return new OperationAutoZorder();
    }

    /// <summary>
    /// Smaller items get lower z-orders, spread around zero. The result is applied through a
    /// command that is also recorded in history.
    /// </summary>
    public override OperationType Execute(params object[] args)
    {
      // Collect all entities and groups on the page
      ArrayList sizedItems = new ArrayList();
      foreach (DrawingItem item in GetWorld())
      {
        SelectionItem selItem = item.GetSelectionItem();
        if (selItem.IsGrouping() || selItem.IsEntity())
        {
          sizedItems.Add(item);
        }
      }

      // Sort by bounding box size: smallest first
      sizedItems.Sort(new BoundingBoxComparer());

      // Build a map of group -> sorted inner items
      Hashtable groupMap = new Hashtable();
      foreach (DrawingItem item in sizedItems)
      {
        if (item.GetSelectionItem().IsGrouping())
        {
          // Inner items are sorted on their own, so each group's children are ranked by their own
          // sizes, not by their place in the page order.
          ArrayList innerItems = new ArrayList(item.GetEditables());
          innerItems.Sort(new BoundingBoxComparer());
          groupMap[item] = innerItems;
        }
      }

      // First pass: count total slots (a group counts its inner items, or 1 if it has none)
      int totalCount = 0;
      foreach (DrawingItem item in sizedItems)
      {
        if (item.GetSelectionItem().IsGrouping())
        {
          ArrayList innerItems = (ArrayList)groupMap[item];
          totalCount += (innerItems.Count > 0 ? innerItems.Count : 1);
        }
        else
        {
          totalCount += 1;
        }
      }

      // Second pass: assign ordinal ranks and build ZorderRecords
      ArrayList records = new ArrayList();
      // Starting at minus half the slot count centres the values on zero: 5 slots give -2..2, and
      // 4 slots give -2..1.
      short currentOrdinal = (short)(-(totalCount / 2));
      int rank = 0;
      foreach (DrawingItem item in sizedItems)
      {
        if (item.GetSelectionItem().IsGrouping())
        {
          ArrayList innerItems = (ArrayList)groupMap[item];
          // Group is placed at the current slot
          short groupZorder = (short)(currentOrdinal + rank);
          // Rank is not advanced here, so the group shares its slot with its first inner item. An
          // empty group advances rank in the else branch instead.
          records.Add(new ZorderRecord(item, groupZorder, item.Zorder));
          // Inner items each take their own ordinal slots
          if (innerItems.Count > 0)
          {
            foreach (DrawingItem innerItem in innerItems)
            {
              short newZorder = (short)(currentOrdinal + rank);
              records.Add(new ZorderRecord(innerItem, newZorder, innerItem.Zorder));
              rank++;
            }
          }
          else
          {
            rank++;
          }
        }
        else
        {
          short newZorder = (short)(currentOrdinal + rank);
          records.Add(new ZorderRecord(item, newZorder, item.Zorder));
          rank++;
        }
      }

      // Each record carries both the old and the new value. The command runs before it is added to
      // history.
      AutoZorderCommand command = new AutoZorderCommand(GetWorld(), records);
      command.Execute();
      GetHistory().Add(command);
      return OperationType.OneTimeOperation;
    }

    // Comparator: smaller bounding box sorts first
    private class BoundingBoxComparer : IComparer
    {
      public int Compare(object x, object y)
      {
        // The same reference returns 0 without computing any rectangles.
        if (x == y) return 0;
        RectangleF rx = ((DrawingItem)x).GetBoundingRectangle(true);
        RectangleF ry = ((DrawingItem)y).GetBoundingRectangle(true);
        float areaX = rx.Width * rx.Height;
        float areaY = ry.Width * ry.Height;
        // Equal areas compare equal, and ArrayList.Sort is unstable, so equal-sized items can end
        // up in either order.
        if (areaX == areaY) return 0;
        if (areaX > areaY) return 1;
        return -1;
      }
    }

    // Simple DTO: holds the per-item Zorder assignment
    public class ZorderRecord
    {
      public short NewZorder;
      public short OldZorder;
      public DrawingItem Entity;

      /// <summary>
      /// oldOrder is read from the item before the command changes anything.
      /// </summary>
      public ZorderRecord(DrawingItem e, short newOrder, short oldOrder)
      {
        Entity = e;
        NewZorder = newOrder;
        OldZorder = oldOrder;
      }
    }
  }
}
