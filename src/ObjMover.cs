/*
 * Moves the object's local position back and forth between startPosition and endPosition at 4
 * units per second while move is true, turning around once within 0.1 of either end.
 */
using UnityEngine;

public class ObjMover : MonoBehaviour
{

	public Vector3 startPosition;
	public Vector3 endPosition;

	public bool move;

	/// <summary>
	/// 6 means heading to endPosition; any other value means heading back to startPosition.
	/// </summary>
	private int direction = 6;

	private void Update()
	{
		if (!move)
			return;

		if(direction == 6)
		{	
			transform.localPosition = Vector3.MoveTowards(transform.localPosition, endPosition, 
				4 * Time.deltaTime);

			if (Vector3.Distance(transform.localPosition, endPosition) < 0.1f)
				direction = 4;
		}
		else
		{
			transform.localPosition = Vector3.MoveTowards(transform.localPosition, startPosition,
				4 * Time.deltaTime);

			if (Vector3.Distance(transform.localPosition, startPosition) < 0.1f)
				direction = 6;
		}
	}
}
