using System.Collections;
using System.Collections.Generic;
using PartsDesignControl.Command;

namespace PartsDesignControl.Command.VariableGeometry;

/// <summary>
/// Command that subtracts a drawing item from a bumper entity (variable geometry cut down).
/// If the bumper belongs to a group, the other group members are processed as well
/// and the results are wrapped back into a new group.
/// </summary>
public class BumperCutDownCommand : ICommand
{
	private Entity mBumperEntity;
	private Entity mEntityToSubtract;
	private bool mHasComputed;
	private ArrayList mNewEntities;
	private ArrayList mOrigEntities;
	private Drawing mDrawing;

	/// <summary>
	/// Creates a new BumperCutDownCommand.
	/// </summary>
	/// <param name="drawing">The drawing containing the entities.</param>
	/// <param name="bumperEntity">The bumper entity to cut down.</param>
	/// <param name="entityToSubtract">The entity to subtract from the bumper (typically an ellipse shape).</param>
	public BumperCutDownCommand(Drawing drawing, Entity bumperEntity, Entity entityToSubtract)
	{
		mHasComputed = false;
		mDrawing = drawing;
		mNewEntities = new ArrayList();
		mOrigEntities = new ArrayList();
		mEntityToSubtract = entityToSubtract;
		mBumperEntity = bumperEntity;
	}

	/// <summary>
	/// Computes the subtraction operation using SkiaContourSubtractor.
	/// </summary>
	private void ComputeEntities()
	{
		// Use SkiaSharp-based subtraction
		var subtractor = new SkiaContourSubtractor(mDrawing, mBumperEntity);

		// Check if bumper is part of a group - if so, include all other group members
		// as additional entities (so they remain visible)
		Group parentGroup = GroupHelper.GetGroupContainingEntity(mDrawing, mBumperEntity);
		// When the bumper is grouped, the whole parent group is swapped out, not just the bumper.
		if (parentGroup != null)
		{
			mOrigEntities.Add(parentGroup);
		}
		else
		{
			mOrigEntities.Add(mBumperEntity);
		}

		if (parentGroup != null)
		{
			// Add other entities from the same group as additional entities
			foreach (DrawingItem item in parentGroup.GetEditables())
			{
				// The other group members get the same subtraction as the bumper, so the
				// replacement group contains cut versions of all of them.
				if (item.IsEntity() && item != mBumperEntity)
				{
					subtractor.AddAdditionalEntity((Entity)item);
				}
			}
		}

		subtractor.AddSubtractionEntity(mEntityToSubtract);
		subtractor.SubtractEntity();

		// If bumper was grouped, wrap modified entities back into a group
		if (parentGroup != null)
		{
			Selection newGroupSelection = new Selection();
			foreach (DrawingItem entity in subtractor.ModifiedEntities)
			{
				newGroupSelection.Add(entity.GetSelectionItem(), true);
			}
			// Only result entities join the new group, so a member that yields none is left out.
			Group newGroup = new Group(newGroupSelection);
			mNewEntities.Add(newGroup);
		}
		else
		{
			// No group - just add entities directly
			foreach (DrawingItem entity in subtractor.ModifiedEntities)
			{
				mNewEntities.Add(entity);
			}
		}

		mHasComputed = true;
	}

	/// <inheritdoc />
	public void Execute()
	{
		// Computed only once, so every redo re-adds the same result objects that undo removed.
		if (!mHasComputed)
		{
			ComputeEntities();
		}

		// New items go in before the originals come out. Unexecute reverses both steps.
		foreach (DrawingItem entity in mNewEntities)
		{
			mDrawing.Add(entity);
		}

		foreach (DrawingItem entity in mOrigEntities)
		{
			mDrawing.Remove(entity);
		}
	}

	/// <inheritdoc />
	public void Unexecute()
	{
		foreach (DrawingItem entity in mNewEntities)
		{
			mDrawing.Remove(entity);
		}

		foreach (DrawingItem entity in mOrigEntities)
		{
			mDrawing.Add(entity);
		}
	}

	/// <inheritdoc />
	public string GetDescription()
	{
		return "Cut Down Bumper";
	}
}
