using System.Drawing;
using System.Drawing.Drawing2D;

namespace PartsDesignControl.Command;

/// <summary>
/// Command to translate (move) an entity by a specified offset.
/// Can be undone to restore the original position.
/// </summary>
public class TranslateEntityCommand : ICommand
{
	private readonly Entity mEntity;
	private readonly PointF mOffset;

	/// <summary>
	/// Creates a command to translate the specified entity by the given offset.
	/// </summary>
	/// <param name="entity">The entity to translate</param>
	/// <param name="offset">The offset to translate by</param>
	public TranslateEntityCommand(Entity entity, PointF offset)
	{
		mEntity = entity;
		mOffset = offset;
	}

	/// <inheritdoc />
	public void Execute()
	{
		Translate(mOffset.X, mOffset.Y);
	}

	/// <inheritdoc />
	public void Unexecute()
	{
		// The negated offset undoes Execute, up to float rounding.
		Translate(-mOffset.X, -mOffset.Y);
	}

	/// <summary>
	/// Translates the entity by the specified delta values.
	/// </summary>
	private void Translate(float dx, float dy)
	{
		using (var transform = new Matrix())
		{
			transform.Translate(dx, dy);

			// Only the vertices go through the matrix. The position and vector points below are
			// shifted by hand by the same delta.
			foreach (Vertex vertex in mEntity.myVerticies)
			{
				vertex.Transform(transform, TransformType.StandardTransform);
			}
		}

		// All four reference points move with the vertices. Example: offset (5,-2) moves
		// EntityPosition (10,10) to (15,8).
		mEntity.EntityPosition = new PointF(mEntity.EntityPosition.X + dx, mEntity.EntityPosition.Y + dy);
		mEntity.EntityVector = new PointF(mEntity.EntityVector.X + dx, mEntity.EntityVector.Y + dy);
		mEntity.ArtworkPosition = new PointF(mEntity.ArtworkPosition.X + dx, mEntity.ArtworkPosition.Y + dy);
		mEntity.ArtworkVector = new PointF(mEntity.ArtworkVector.X + dx, mEntity.ArtworkVector.Y + dy);
	}

	/// <inheritdoc />
	public string GetDescription() => "Translate Entity (Group Split)";
}
