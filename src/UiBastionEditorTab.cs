/*
 * Base class for bastion editor tab panels: setting IsOpen shows or hides the GameObject and
 * records that state, and Init stores the shared data.
 */
using UnityEngine;

[System.Serializable]
public class UiBastionEditorTab : MonoBehaviour
{
	public BastionEditorTab Tab;

	private bool isOpen_;
	public bool IsOpen
	{
		set
		{
			gameObject.SetActive ( value );

			isOpen_ = value;

		}
		get
		{
			return isOpen_;
		}
	}

	protected BastionInitData _data;
	public virtual void Init (BastionInitData data )
	{
		_data = data;
	}


}
