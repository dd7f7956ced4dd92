/*
 * Map mark that gives its data and position, registers or unregisters its UI mark, and reports
 * whether it is active.
 */
using UnityEngine;

public interface IMapMark
{
	MapMarkData GetMapMarkData ();
	UiMapMark RegisterMapMark ();
	void UnregisterMapMark ();
	Vector3 GetPostion ();
	bool IsMapMarkActive();
}
