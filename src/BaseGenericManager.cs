/*
 * Keeps a list of components of one type without duplicates and announces each addition and
 * removal. Register and Unregister first check membership, so a repeated add or an unknown remove
 * does nothing. Otherwise they run the pre hook, change the list, run the post hook and then raise
 * the event with the object.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public abstract class BaseGenericManager<T> : MonoBehaviour where T : MonoBehaviour
{
	#region Events

	public event System.Action<T> OnRegister;
	public event System.Action<T> OnUnregister;

	#endregion

	#region Ctor

	protected BaseGenericManager()
	{
	}

	#endregion

	#region Properties

	/// <summary>
	/// Returns the live list, so callers that edit it bypass the hooks and the events.
	/// </summary>
	public List<T> GetRegisteredObjects
	{
		get
		{
			return this._registeredObjects;
		}
	}

	#endregion

	#region Methods

	public void Register(T objectToRegister)
	{
		if (!this._registeredObjects.Contains(objectToRegister))
		{
			this.OnPreRegister();

			this._registeredObjects.Add(objectToRegister);
			this.OnPostRegister();
			if (this.OnRegister != null)
			{
				this.OnRegister(objectToRegister);
			}
		}
	}

	public void Unregister(T objectToUnregister)
	{
		if (this._registeredObjects.Contains(objectToUnregister))
		{
			this.OnPreUnregister();
			this._registeredObjects.Remove(objectToUnregister);
			this.OnPostUnregister();
			if (this.OnUnregister != null)
			{
				this.OnUnregister(objectToUnregister);
			}
		}
	}

	public virtual void OnPreRegister()
	{
	}

	public virtual void OnPostRegister()
	{
	}

	public virtual void OnPreUnregister()
	{
	}

	public virtual void OnPostUnregister()
	{
	}

	#endregion

	#region Fields

	protected List<T> _registeredObjects = new List<T>();

	#endregion
}
