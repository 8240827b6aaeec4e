/*
 * Base for UI components that exposes the RectTransform's anchored position and local scale as
 * properties. Once per frame, in LateUpdate, it records how far the anchored position moved since
 * the previous frame.
 */
using UnityEngine;

public abstract class UIItem : MonoBehaviour
{
	// -------------------------------------------------
	// Properties
	// -------------------------------------------------
	public RectTransform Transform
	{
		get
		{
			// Requires a RectTransform; with a plain Transform the as cast gives null.
			return base.transform as RectTransform;
		}
	}

	public Vector2 Position
	{
		get
		{
			return this.Transform.anchoredPosition;
		}
		set
		{
			this.Transform.anchoredPosition = value;
		}
	}

	public Vector2 DeltaPosition { get; private set; }

	public Vector3 Scale
	{
		get
		{
			return this.transform.localScale;
		}
		set
		{
			this.transform.localScale = value;
		}
	}

	// -------------------------------------------------
	// Variables
	// -------------------------------------------------
	private Vector2 oldPosition = Vector2.zero;

	// -------------------------------------------------
	// Methods
	// -------------------------------------------------
	protected virtual void LateUpdate()
	{
		// Runs after the Update calls, so moves made this frame are included; the first frame
		// measures from zero.
		this.DeltaPosition = this.Position - this.oldPosition;

		this.oldPosition = this.Position;
	}
}
