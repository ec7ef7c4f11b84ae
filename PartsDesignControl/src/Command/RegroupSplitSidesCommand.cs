using System.Collections.Generic;
using System.Drawing;
using PartsDesignControl.Command;

namespace PartsDesignControl.Command;

/// <summary>
/// Command that regroups split entities into two sub-groups based on their position
/// relative to a split line. Each side gets its own group, or if a side has only one
/// item, the group is dissolved and the item placed directly in the world.
/// Undo restores the original single group.
/// </summary>
public class RegroupSplitSidesCommand : ICommand
{
	/// <summary>
	/// World and group are held by reference, so Execute and Unexecute act on the live objects
	/// rather than on copies.
	/// </summary>
	private readonly Drawing mWorld;
	private readonly Group mOriginalGroup;
	private readonly PointF mSplitMidpoint;
	private readonly PointF mPerpDirection;

	// State after Execute
	private List<SelectionItem> mOriginalMembers;
	private List<DrawingItem> mSide1Items;
	private List<DrawingItem> mSide2Items;
	private Group mSide1Group;
	private Group mSide2Group;

	/// <summary>
	/// Creates a new RegroupSplitSidesCommand.
	/// </summary>
	/// <param name="world">The drawing world containing the group.</param>
	/// <param name="originalGroup">The original group being split.</param>
	/// <param name="splitMidpoint">The midpoint of the split line.</param>
	/// <param name="perpDirection">The normalized perpendicular direction of the split line.</param>
	public RegroupSplitSidesCommand(Drawing world, Group originalGroup, PointF splitMidpoint, PointF perpDirection)
	{
		mWorld = world;
		mOriginalGroup = originalGroup;
		mSplitMidpoint = splitMidpoint;
		mPerpDirection = perpDirection;
	}

	/// <inheritdoc />
	public void Execute()
	{
		// Extract original members
		mOriginalMembers = new List<SelectionItem>();
		// Members are copied out first so the removal loop below never enumerates the group's
		// selection while changing it. This list also fixes the order used for undo.
		foreach (SelectionItem item in mOriginalGroup.GetSelection())
		{
			mOriginalMembers.Add(item);
		}

		// Remove each member from group and place individually in world
		foreach (var member in mOriginalMembers)
		{
			mOriginalGroup.Remove(member);
			mWorld.Add(member.GetItem());
			mWorld.AddEditables(member.GetItem());
		}

		// Remove the (now-empty) original group
		mWorld.Remove(mOriginalGroup);

		// Partition members by side of split line
		mSide1Items = new List<DrawingItem>();
		mSide2Items = new List<DrawingItem>();

		foreach (var member in mOriginalMembers)
		{
			var item = member.GetItem();
			if (item is Entity entity)
			{
				RectangleF bounds = entity.GetBoundingRectangle(false);
				float cx = bounds.X + bounds.Width / 2f;
				float cy = bounds.Y + bounds.Height / 2f;
				// Signed distance of the bounding-box centre from the split line along the
				// perpendicular. Example: midpoint (10,0), perpendicular (0,1), centre (3,5) gives
				// dot = 5, so the item goes to side 1. A centre exactly on the line (dot 0) also
				// goes to side 1.
				float dot = (cx - mSplitMidpoint.X) * mPerpDirection.X + (cy - mSplitMidpoint.Y) * mPerpDirection.Y;
				if (dot >= 0f)
					mSide1Items.Add(item);
				else
					mSide2Items.Add(item);
			}
			else
			{
				// Non-entity items go to Side 1 by default
				mSide1Items.Add(item);
			}
		}

		// Side 1: create group if 2+ items, otherwise stay as individual item
		mSide1Group = null;
		// A side with zero or one item gets no group, and its item stays loose in the world as
		// placed above.
		if (mSide1Items.Count > 1)
		{
			mSide1Group = CreateGroupFromItems(mSide1Items);
		}

		// Side 2: create group if 2+ items, otherwise stay as individual item
		mSide2Group = null;
		if (mSide2Items.Count > 1)
		{
			mSide2Group = CreateGroupFromItems(mSide2Items);
		}
	}

	/// <inheritdoc />
	public void Unexecute()
	{
		// Undo Side 1: dissolve group back into individual items
		UndoSideGroup(mSide1Group, mSide1Items);

		// Undo Side 2: dissolve group back into individual items
		UndoSideGroup(mSide2Group, mSide2Items);

		// Remove all original members from world
		foreach (var member in mOriginalMembers)
		{
			// Every member is pulled out here, including those just released from the side groups,
			// so each one ends up only inside the original group.
			var item = member.GetItem();
			mWorld.Remove(item);
			mWorld.RemoveEditable(item);
		}

		// Re-add members to original group
		foreach (var member in mOriginalMembers)
		{
			mOriginalGroup.Add(member);
		}

		// Re-add original group
		mWorld.Add(mOriginalGroup);
		mWorld.AddEditables(mOriginalGroup);
	}

	/// <summary>
	/// Creates a new Group from the given drawing items and adds it to the world.
	/// </summary>
	private Group CreateGroupFromItems(List<DrawingItem> items)
	{
		var selection = new Selection();
		foreach (var item in items)
		{
			selection.Add(item.GetSelectionItem(), false);
		}

		// The selection is built before the items leave the world, so the group captures the items
		// as they were placed.
		var group = new Group(selection);

		// Remove individual items from world
		foreach (var item in items)
		{
			mWorld.Remove(item);
			mWorld.RemoveEditable(item);
		}

		// Add group to world
		mWorld.Add(group);
		mWorld.AddEditable(group);

		return group;
	}

	/// <summary>
	/// Undoes a side group by dissolving it back to individual items.
	/// </summary>
	private void UndoSideGroup(Group group, List<DrawingItem> items)
	{
		// Null means that side had fewer than two items and was never grouped, or Execute has not
		// run yet.
		if (group == null || items == null)
			return;

		// Extract members from group
		var members = new List<SelectionItem>();
		foreach (SelectionItem item in group.GetSelection())
		{
			members.Add(item);
		}

		// Remove each member from group, add to world
		foreach (var member in members)
		{
			group.Remove(member);
			mWorld.Add(member.GetItem());
			mWorld.AddEditables(member.GetItem());
		}

		// Remove the group from world
		mWorld.Remove(group);
		mWorld.RemoveEditable(group);
	}

	/// <inheritdoc />
	public string GetDescription() => "Regroup Split Sides";
}
