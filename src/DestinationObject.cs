/*
 * Marks a destination that characters cannot interact with and that shows no map mark; InitData
 * stores its data and registers it with the interactive object manager as a destination.
 */
using UnityEngine;

public class DestinationObject : InteractiveObjectBase
{
	public override InteractiveBaseData InteractiveData 
	{ 
		get => interactiveData_; 
		set => interactiveData_ = value; 
	}
	private InteractiveBaseData interactiveData_;
	

	public override bool StartInteraction(CharacterAction characterAction, int actionNumber = 0)
	{
		return false;
	}
	public override UiMapMark RegisterMapMark()
	{
		return null;
	}
	public void InitData(DestinationObjectData data)
	{
		InteractiveData = data;
		RegisterObject();
	}

	public override void RegisterObject()
	{
		StaticTagFinder.InteractiveObjectManager.RegisterDestinationObject(this);
	}
}
