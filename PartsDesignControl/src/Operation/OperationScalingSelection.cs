/*
 * Handles left clicks that build the selection. It finds the hit entity with the lowest Zorder,
 * searching inside groups. Depending on Ctrl and Shift, it then replaces, extends or toggles the
 * selection, keeping the selection, the drawing's editables and the selected color in step. Each
 * left click ends with selection-changed and drawing-changed notifications. Mouse moves do
 * nothing, and mouse up resets the two click flags.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using PartsDesignControl.Command;

namespace PartsDesignControl.Operation
{
	/// <summary>
	/// Assigns points for scaling.
	/// </summary>
	public class OperationScalingSelection : Operation
	{
		/// <summary>
		/// Copied from the mouse info at mouse down and cleared on mouse up; nothing shown here
		/// reads them.
		/// </summary>
		private bool mClickedInEntity;
		private bool mClickedItemSelected;

		public override string GetName()
		{
			return "Scaling Selection";
		}

		public override Operation NewInstance()
		{
			return new OperationScalingSelection();
		}

		/// <summary>
		/// Check if Ctrl key is pressed
		/// </summary>
		/// <returns>True if Ctrl key is pressed</returns>
		private bool IsCtrlPressed()
		{ 
			return (Control.ModifierKeys & Keys.Control) != 0;
		}

		/// <summary>
		/// Check if Shift key is pressed
		/// </summary>
		/// <returns>True if ShiftKey key is pressed</returns>
		private bool IsShiftPressed()
		{ 
			return (Control.ModifierKeys & Keys.Shift) != 0;
		}

		public override void MouseDown(DrawingSettings settings, Drawing m)
		{
			MouseDragInfo d = GetMouse();
			MouseButtons button = d.Button;
			
			// Other buttons leave the selection unchanged and raise no notifications.
			if (button != MouseButtons.Left)
				return;

			mClickedInEntity = d.ClickedInsideEntity;
			mClickedItemSelected = d.ClickedItemIsSelected;

			// Find the entity that was clicked on
			DrawingItem clickedItem = FindClickedItem(m, d.CurrentPoint.X, d.CurrentPoint.Y);

			// Cases: a plain click on A selects only A. Ctrl or Shift on a selected A removes it,
			// and on an unselected A adds it. A plain click on empty space clears all, and a
			// modified click there changes nothing.
			if (clickedItem != null)
			{
				// Clear current selection if Ctrl or Shift is not pressed
				if (!IsShiftPressed() && !IsCtrlPressed())
				{
					ClearCurrentSelection(settings, m);
				}

				// Handle selection based on modifier keys
				if (IsCtrlPressed() || IsShiftPressed())
				{
					// Toggle selection if already selected
					if (IsItemSelected(m, clickedItem))
					{
						RemoveItemFromSelection(settings, m, clickedItem);
					}
					else
					{
						AddItemToSelection(settings, m, clickedItem);
					}
				}
				else
				{
					// Select the clicked item
					AddItemToSelection(settings, m, clickedItem);
				}
			}
			else
			{
				// Clear selection if click is empty and no modifier keys are pressed
				if (!IsShiftPressed() && !IsCtrlPressed())
				{
					ClearCurrentSelection(settings, m);
				}
			}

			// Fire selection changed event
			m.GetSelection().FireSelectionChangedAddManual();

			// The control-level event is raised only when the settings object is a
			// PartsDesignControl.
			if (settings is PartsDesignControl pdc)
			{
				pdc.FireSelectionChangedEvent();
			}

			settings.FireDrawingChanged();
		}

		private DrawingItem FindClickedItem(Drawing drawing, float x, float y)
		{
			// Starting at Int16.MaxValue lets the first hit win. A later hit replaces it only with
			// a strictly smaller Zorder, so on a tie the earlier item stays.
			Int16 zOrder = Int16.MaxValue;
			DrawingItem foundItem = null;

			foreach (DrawingItem di in drawing)
			{
				// Check if the item is a group
				if (di.GetSelectionItem().IsGrouping())
				{
					Group group = (Group)di;
					// A group itself is never returned, only the best entity inside it, so clicks
					// act on single entities.
					Entity entity = FindEntityInGroup(group, x, y);

					if (entity != null && entity.Zorder < zOrder)
					{
						foundItem = entity;
						zOrder = entity.Zorder;
					}
				}
				else if (di.IsEntity() && di.HitTest(x, y) != null && di.Zorder < zOrder)
				{
					foundItem = di;
					zOrder = di.Zorder;
				}
			}

			return foundItem;
		}

		/// <summary>
		/// Recursive, so nested groups are searched to any depth. Returns the lowest-Zorder entity
		/// among direct hits and nested results, or null if none is hit.
		/// </summary>
		private Entity FindEntityInGroup(Group group, float x, float y)
		{
			Int16 zOrder = Int16.MaxValue;
			Entity foundEntity = null;

			foreach (SelectionItem item in group.GetSelection())
			{
				if (item.IsEntity())
				{
					Entity entity = (Entity)item.GetItem();
					if (entity.HitTest(x, y) != null && entity.Zorder < zOrder)
					{
						foundEntity = entity;
						zOrder = entity.Zorder;
					}
				}
				else if (item.IsGrouping())
				{
					Group nestedGroup = (Group)item.GetItem();
					Entity nestedEntity = FindEntityInGroup(nestedGroup, x, y);

					if (nestedEntity != null && nestedEntity.Zorder < zOrder)
					{
						foundEntity = nestedEntity;
						zOrder = nestedEntity.Zorder;
					}
				}
			}

			return foundEntity;
		}

		private bool IsItemSelected(Drawing drawing, DrawingItem item)
		{
			return drawing.GetSelection().Contains(item.GetSelectionItem());
		}

		private void AddItemToSelection(DrawingSettings settings, Drawing drawing, DrawingItem item)
		{
			Selection selection = drawing.GetSelection();
			Colorizer colorizer = settings.GetColorizer();
			SelectionItem itemSelection = item.GetSelectionItem();

			// The Contains check stops a repeated add from duplicating the editable and color.
			if (!selection.Contains(itemSelection))
			{
				selection.Add(itemSelection, false);
				drawing.AddEditable(item);
				colorizer.SetColor(itemSelection, colorizer.GetSelectedEntityColor());
			}
		}

		private void RemoveItemFromSelection(DrawingSettings settings, Drawing drawing, DrawingItem item)
		{
			Selection selection = drawing.GetSelection();
			Colorizer colorizer = settings.GetColorizer();
			SelectionItem itemSelection = item.GetSelectionItem();

			if (selection.Contains(itemSelection))
			{
				selection.Remove(itemSelection, false);
				drawing.RemoveEditable(item);
				colorizer.RemoveColor(itemSelection);
			}
		}

		/// <summary>
		/// Colors are removed while the selection still lists its items, before it is emptied.
		/// </summary>
		private void ClearCurrentSelection(DrawingSettings settings, Drawing drawing)
		{
			Selection selection = drawing.GetSelection();
			settings.GetColorizer().RemoveFromSelection(selection);
			drawing.RemoveAllEditable();
			selection.RemoveAll(false);
		}

		public override void MouseMove(DrawingSettings settings, Drawing m){}

		public override void MouseUp(DrawingSettings settings, Drawing m)
		{
			mClickedItemSelected = false;
			mClickedInEntity = false;
		}
		public override string GetMouseUpCursorName()
		{
			return null;
		}

		public override bool DefaultDisplayControlPoints()
		{ 
			return false;
		}

		public override bool ShouldDisplayVerticies()
		{ 
			return false;
		}
	}
}
