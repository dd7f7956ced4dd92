/*
 * Marker that follows an animal's transform through UiStickToObject and is shown or hidden by
 * toggling its own GameObject.
 */
using UnityEngine;

public class UiAnimalHungerIndicator : MonoBehaviour
{
	public UiStickToObject StickToObject;

	public void Init(Transform animal)
	{
		StickToObject.ObjectToFollow = animal;
	}

	public void Show(bool value)
	{
		gameObject.SetActive(value);
	}
}
