/*
 * Waits for a left click on a reference item, then copies and arranges the current selection
 * around it with a GroupCopyFlipTranslateCommand. The first item whose hit test at the press point
 * returns an entity, group or segment becomes the reference. Once a reference exists and the
 * selection is not empty, the command runs and is added to the history, the user is notified, the
 * view zooms to extents and the tool switches to New Pointer.
 */
using System.Windows.Forms;

namespace PartsDesignControl.Operation
{
  public class OperationGroupCopyFlipTranslate : Operation
  {
    /// <summary>
    /// Kept between clicks and never cleared, so a click that hits nothing reuses the reference
    /// from an earlier click.
    /// </summary>
    private DrawingItem mSecondEntity;

    public OperationGroupCopyFlipTranslate() : base()
    {
    }

    #region implemented abstract members of Operation

    public override string GetName()
    {
      return "Copy And Arrange";
    }

    public override Operation NewInstance()
    {
      return new OperationGroupCopyFlipTranslate();
    }

    public override void OnInitialize(MouseDragInfo m, DrawingSettings s, Drawing w)
    {
      s.NotifyUser("Select entity to copy selected items about.", false);
      base.OnInitialize(m, s, w);
    }

    public override void MouseDown(DrawingSettings settings, Drawing m)
    {
      if (GetMouse().Button == MouseButtons.Left)
      {
        foreach (DrawingItem di in m)
        {
          SelectionItem si = null;
          if ((si = di.HitTest(GetMouse().StartPoint.X, GetMouse().StartPoint.Y)) != null)
          {
            if (si.IsEntity() || si.IsGrouping() || si.IsSegment())
            {
              mSecondEntity = si.GetItem();
              break;
            }
          }
        }
      }

      if (mSecondEntity != null && m.GetSelection().Count() > 0)
      {
        global::PartsDesignControl.Command.GroupCopyFlipTranslateCommand command = new global::PartsDesignControl.Command.GroupCopyFlipTranslateCommand(settings, m,
            m.GetSelection(), mSecondEntity);
        command.Execute();
        GetHistory().Add(command);
        string opToRun = "New Pointer";
        settings.NotifyUser("Items copied and moved about selected entity.", false);
        global::PartsDesignControl.Operation.ZoomHelper.ZoomExtents(m, settings);
        settings.SetCurrentTool(opToRun);
      }
    }

    #endregion
  }
}
