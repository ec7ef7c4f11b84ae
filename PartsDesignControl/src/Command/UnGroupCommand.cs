using System.Collections;
using System.Collections.Generic;

namespace PartsDesignControl.Command;

/// <summary>
/// Command that ungroups grouped elements back to their individual state.
/// When entities are removed from a group, a guide entity (a copy of the original
/// shape) is created and added to the world at the original position.
///
/// Guide entities are removed on Unexecute (grouping). When re-grouped, a new guide
/// is created on the next Execute (ungroup).
/// </summary>
public class UnGroupCommand : ICommand
{
	private Drawing mWorld;
	private DrawingSettings mSettings;
	private ArrayList myList;

	// Store group->selection mapping BEFORE operation for undo
	private System.Collections.Generic.Dictionary<Group, System.Collections.Generic.List<SelectionItem>> mGroupToEntities;

	// Guide entities created during Execute, removed on Unexecute
	private System.Collections.Generic.List<Entity> mUngroupGuides;

	/// <summary>
	/// Creates a new UnGroupCommand.
	/// </summary>
	/// <param name="d">The drawing to ungroup from.</param>
	/// <param name="s">The drawing settings.</param>
	public UnGroupCommand(Drawing d, DrawingSettings s)
	{
		mWorld = d;
		mSettings = s;
		myList = new ArrayList();
		mGroupToEntities = new System.Collections.Generic.Dictionary<Group, System.Collections.Generic.List<SelectionItem>>();
		mUngroupGuides = new System.Collections.Generic.List<Entity>();
	}

	/// <summary>
	/// Adds a group to be ungrouped, recording its current composition.
	/// </summary>
	/// <param name="s">The group to ungroup.</param>
	public void AddGrouping(Group s)
	{
		myList.Add(s);

		// Record group composition BEFORE ungrouping
		var selectionItems = new System.Collections.Generic.List<SelectionItem>();
		foreach (SelectionItem item in s.GetSelection())
		{
			selectionItems.Add(item);
		}
		// This snapshot, not the group's current contents, decides what Execute takes out and what
		// Unexecute puts back.
		mGroupToEntities[s] = selectionItems;
	}

	/// <inheritdoc />
	public void Execute()
	{
		// Clear current selection before restructuring (indices will become stale)
		mSettings.GetColorizer()?.RemoveFromSelection(mWorld.GetSelection());
		// RemoveAll runs after the colorizer call, so the colorizer still sees the selected items
		// when it clears them.
		mWorld.GetSelection().RemoveAll(true);

		foreach (Group g in myList)
		{
			foreach (var item in mGroupToEntities[g])
			{
				g.Remove(item);
				mWorld.Add(item.GetItem());
				// Released members are placed in the world as non-editable.
				item.GetItem().Editable = false;
			}
			mWorld.Remove(g);
		}

		// Collect existing ungroup guides to avoid double-creating
		var existingGuideSourceIds = new HashSet<int>();
		// Guides are matched to their source by GuideSourceUniqueId. A repeated ungroup therefore
		// adds no second guide for an entity that already has one.
		foreach (DrawingItem item in mWorld.DrawingItemsList)
		{
			if (item is Entity e && e.GuideEntity)
			{
				if (e.GuideSourceUniqueId.HasValue)
					existingGuideSourceIds.Add(e.GuideSourceUniqueId.Value);
			}
		}

		// Create guide entities from the original group members at their original positions.
		// These remain in the world and are deleted on Unexecute when re-grouping.
		foreach (Group g in myList)
		{
			foreach (var item in mGroupToEntities[g])
			{
				if (item.GetItem() is Entity entity)
				{
					// The source needs an id before the check below, because the guide links back
					// through GuideSourceUniqueId.
					CreateGuideEntitiesCommand.EnsureUniqueId(entity);

					// Skip if a guide already exists for this entity
					if (entity.UniqueId.HasValue && existingGuideSourceIds.Contains(entity.UniqueId.Value))
						continue;

					Entity guide = (Entity)entity.Clone(mSettings);
					// The clone must not carry the source's id. It is tied to the source only
					// through GuideSourceUniqueId.
					guide.UniqueId = null;
					guide.GuideEntity = true;
					guide.DisplayInArtwork = false;
					guide.GuideSourceUniqueId = entity.UniqueId;
					mSettings.GetColorizer()?.SetColor(guide.GetSelectionItem(), mSettings.GetColorizer()?.GetGuideEntityColor() ?? System.Drawing.Color.Green);
					mWorld.AddDrawingItem(guide);
					mUngroupGuides.Add(guide);
				}
			}
		}
	}

	/// <inheritdoc />
	public void Unexecute()
	{
		// Remove ungroup guide entities
		foreach (Entity guide in mUngroupGuides)
		{
			// Only guides created by this command are removed. Guides that existed before Execute
			// stay.
			mWorld.RemoveDrawingItem(guide);
		}
		// Cleared so that a redo creates fresh guides instead of keeping references to removed
		// ones.
		mUngroupGuides.Clear();

		// Restore individual entities back into their groups
		foreach (Group g in myList)
		{
			foreach (var item in mGroupToEntities[g])
			{
				mWorld.Remove(item.GetItem());
				mWorld.RemoveEditable(item.GetItem());
				g.Add(item);
			}
			mWorld.Add(g);
			mWorld.AddEditables(g);
		}
		// Clear selection before restructuring (indices will become stale)
		mSettings.GetColorizer()?.RemoveFromSelection(mWorld.GetSelection());
		mWorld.GetSelection().RemoveAll(true);
	}

	/// <inheritdoc />
	public string GetDescription() => "Ungroup Selection";
}
