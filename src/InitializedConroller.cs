using System;
using UnityEngine;

/// <summary>
/// Base class for controllers that have to be initialized before use.
/// Derived classes implement Initialize() and set Initialized
/// once they are ready.
/// </summary>
public abstract class InitializedConroller : ScriptableObject
{
	public bool Initialized
	{
		get;
		protected set;
	}

	/// <summary>
	/// This throws if it is called before a derived class sets Initialized.
	/// </summary>
	protected void CheckState()
	{
		if (!Initialized)
		{
			throw new Exception("Controller is not initialized! " + GetType());
		}
	}

	public abstract void Initialize();
}
