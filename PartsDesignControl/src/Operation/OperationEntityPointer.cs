/*
 * A click-and-drag picker, marked obsolete, that toggles entities and groups in the selection. On
 * a left press where the current mouse point equals the start point, it gathers items whose hit
 * test succeeds and whose bounding box strictly contains the point, picks one, and toggles it;
 * when nothing is picked, the selection is cleared. On release, a drag rectangle adds each entity
 * or group whose outline it touches. Selected items are kept in both the drawing's editables and
 * its selection, and the colorizer is updated to match.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace PartsDesignControl.Operation
{
  [Obsolete]
  public class OperationEntityPointer : OperationSelectionEntity
  {
    public OperationEntityPointer()
      : base(SelectionEntityDisplayTypes.Rectangle)
    {
    }

    public override void MouseMove(DrawingSettings settings, Drawing m)
    {
    }

    public override void MouseDown(DrawingSettings settings, Drawing m)
    {
      List<DrawingItem> rankedItems = new List<DrawingItem>();
      if (GetMouse().Button == MouseButtons.Left)
      {
        float entityArea;
        DrawingItem selected = null;

        PointF CurrentMousePoint = GetMouse().CurrentPoint;
        foreach (DrawingItem di in m)
        {
          if (di.IsEntity() || di.GetSelectionItem().IsGrouping())
          {
            if ((CurrentMousePoint == GetMouse().StartPoint) && (di.HitTest(CurrentMousePoint.X, CurrentMousePoint.Y) != null))
            {
              if (di.GetSelectionItem().IsEntity() || di.GetSelectionItem().IsGrouping())
              {
                RectangleF rect = di.GetBoundingRectangle();
                if ((rect.X < CurrentMousePoint.X) && (CurrentMousePoint.X < (rect.X + rect.Width)))
                {
                  if ((rect.Y < CurrentMousePoint.Y) && (CurrentMousePoint.Y < (rect.Y + rect.Height)))
                  {
                    rankedItems.Add(di);
                  }
                }
              }
            }
          }
        }

        // With several candidates, the smallest bounding-box area wins among those whose polygon
        // holds the point, starting from the first candidate's area. Because of >=, the later
        // candidate wins on equal areas: areas 40, 12, 12 pick the third. If no candidate holds
        // the point in its polygon, nothing is picked and the selection is cleared.
        if (rankedItems.Count > 1)
        {
          entityArea = (rankedItems[0].GetBoundingRectangle()).Height * (rankedItems[0].GetBoundingRectangle()).Width;
          rankedItems.ForEach(delegate(DrawingItem x)
          {
            if (x.IsInPolygon(CurrentMousePoint))
            {
              if (Convert.ToDecimal(entityArea) >= Convert.ToDecimal((x.GetBoundingRectangle()).Height * (x.GetBoundingRectangle()).Width))
              {
                selected = x;
                entityArea = (x.GetBoundingRectangle()).Height * (x.GetBoundingRectangle()).Width;
              }

            }
          });
        }
        else if (rankedItems.Count == 1)
        {
          selected = rankedItems[0];
        }

        if (selected != null)
        {
          // An unselected item is added to the editables, coloured and selected; an already
          // selected one is uncoloured, deselected and removed from the editables.
          if (!m.GetSelection().Contains(selected.GetSelectionItem()))
          {
            m.AddEditables(new DrawingItem[] { selected });
            settings.GetColorizer().SetColor(selected.GetSelectionItem(), settings.GetColorizer().GetSelectedEntityColor());
            m.GetSelection().Add(selected.GetSelectionItem(), true);
          }
          else
          {
            Selection temp = new Selection();
            temp.Add(selected.GetSelectionItem(), true);
            settings.GetColorizer().RemoveFromSelection(temp);
            m.GetSelection().Remove(selected.GetSelectionItem(), true);
            m.RemoveEditable(selected);
          }
        }
        else
        {
          settings.GetColorizer().RemoveFromSelection(m.GetSelection());
          m.RemoveAllEditable();
          m.GetSelection().RemoveAll(true);
        }
      }
      // Runs for every mouse button, so the selection display stays on until MouseUp switches it
      // off.
      SetDisplaySelectionEntity(true);
    }

    public override void MouseUp(DrawingSettings settings, Drawing m)
    {
      // Captured before the display is switched off on the next line.
      bool wasDragBox = GetRectangleDisplay();
      SetDisplaySelectionEntity(false);
      if ((GetMouse().Button == MouseButtons.Left) & wasDragBox)
      {
        foreach (DrawingItem di in m)
        {
          if (di.HitTestOutLine(GetSelectionRectangle()))
          {
            if (di.GetSelectionItem().IsEntity() || di.GetSelectionItem().IsGrouping())
            {
              m.AddEditable(di);
              settings.GetColorizer().SetColor(di.GetSelectionItem(), settings.GetColorizer().GetSelectedEntityColor());
              m.GetSelection().Add(di.GetSelectionItem(), true);
            }
          }
        }
      }
    }
    public override Operation NewInstance()
    {
      return new OperationEntityPointer();
    }

    public override string GetName()
    {
      return "Entity Pointer";
    }

    public override bool ShouldDisplayVerticies()
    {
      return false;
    }

    /// <summary>
    /// Rebuilds the selection from the drawing's existing editables, colouring each as selected,
    /// before the base initialisation runs.
    /// </summary>
    public override void OnInitialize(MouseDragInfo m, DrawingSettings s, Drawing w)
    {
      s.GetColorizer().RemoveFromSelection(GetWorld().GetSelection());
      GetWorld().GetSelection().RemoveAll(true);
      foreach (DrawingItem di in w.Editables)
      {
        s.GetColorizer().SetColor(di.GetSelectionItem(), s.GetColorizer().GetSelectedEntityColor());
        GetWorld().GetSelection().Add(di.GetSelectionItem(), true);
      }
      GetWorld().GetSelection().RegenerateTransformableList();
      base.OnInitialize(m, s, w);
    }

    /// <summary>
    /// Only the colours are removed here; the editables and the selection stay as they are.
    /// </summary>
    public override void OnDeinitialize()
    {
      foreach (DrawingItem di in GetWorld().Editables)
      {
        GetSettings().GetColorizer().RemoveColor(di.GetSelectionItem());
      }
      base.OnDeinitialize();
    }

  }
}
