using PartsDesignControl.Command;

namespace PartsDesignControl.Command;

/// <summary>
/// Command for changing the z-order of drawing elements.
/// Supports sending elements forward, backward, to front, or to back.
/// </summary>
public class ZorderArrangeCommand : ICommand
{
	private ZorderArrangeType mType;
	private DrawingItem mEntity;
	private DrawingItem mPrevEntity;
	private Drawing mWorld;

	/// <summary>
	/// Creates a new ZorderArrangeCommand.
	/// </summary>
	/// <param name="world">The drawing world.</param>
	/// <param name="t">The type of z-order arrangement to perform.</param>
	/// <param name="e">The drawing item to reorder.</param>
	public ZorderArrangeCommand(Drawing world, ZorderArrangeType t, DrawingItem e)
	{
		mType = t;
		mEntity = e;
		mWorld = world;
	}

	/// <inheritdoc />
	public void Execute()
	{
		switch (mType)
		{
			case ZorderArrangeType.SendBackwards:
				// Each call's return value is kept, and Unexecute passes it to SetZorderAfter to
				// put the item back in its place.
				mPrevEntity = mWorld.SendBackwards(mEntity);
				break;
			case ZorderArrangeType.SendForwards:
				mPrevEntity = mWorld.BringForwards(mEntity);
				break;
			case ZorderArrangeType.SendToBack:
				mPrevEntity = mWorld.SendToBack(mEntity);
				break;
			case ZorderArrangeType.SendToFront:
				mPrevEntity = mWorld.BringToFront(mEntity);
				break;
		}
	}

	/// <inheritdoc />
	public void Unexecute()
	{
		// This relies on Execute having run and stored mPrevEntity for the same item.
		mWorld.SetZorderAfter(mPrevEntity, mEntity);
	}

	/// <inheritdoc />
	public string GetDescription()
	{
		return null;
	}

	/// <summary>
	/// Defines the types of z-order arrangement operations.
	/// </summary>
	public enum ZorderArrangeType
	{
		SendForwards,
		SendToFront,
		SendBackwards,
		SendToBack
	}
}
