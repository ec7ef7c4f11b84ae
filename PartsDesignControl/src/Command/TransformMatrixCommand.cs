using System.Drawing.Drawing2D;

namespace PartsDesignControl.Command;

/// <summary>
/// Command that applies a translate+rotate transform to a selection.
/// The matrix is constructed directly from parameters and stored for undo.
/// </summary>
public class TransformMatrixCommand : ICommand
{
	private readonly float _transformX;
	private readonly float _transformY;
	private readonly float _angleDegrees;
	private readonly Selection _selection;
	private readonly Matrix _matrix = new Matrix();

	/// <summary>
	/// Creates a transform command with the given displacement and rotation.
	/// The selection is cloned at construction time to avoid mutation issues.
	/// </summary>
	public TransformMatrixCommand(Selection s, float transformX, float transformY, float degrees)
	{
		_transformX = transformX;
		_transformY = transformY;
		_angleDegrees = degrees;
		// Both calls use the default prepend order, so points are rotated about the origin first
		// and then translated by (X, Y).
		_matrix.Translate(_transformX, _transformY);
		_matrix.Rotate(_angleDegrees);
		// The clone fixes which items undo and redo act on, even if the caller's selection changes
		// later.
		_selection = s.Clone();
	}

	/// <inheritdoc />
	public void Execute()
	{
		_selection.Transform(_matrix);
	}

	/// <inheritdoc />
	public string GetDescription() => "Transform Matrix";

	/// <inheritdoc />
	public void Unexecute()
	{
		// The inverse is built on a copy so that _matrix stays unchanged for a later redo.
		Matrix invert = _matrix.Clone();
		invert.Invert();
		_selection.Transform(invert);
	}
}
