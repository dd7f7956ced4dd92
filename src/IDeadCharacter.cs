/*
 * Dead character that exposes its pile, Mecanim controller and transform, and can start its
 * rotting corpse.
 */
using UnityEngine;

public interface IDeadCharacter
{
	PileObject PileObject { get; }
	MecanimController MecanimController { get;}
	Transform Transform { get; }
	bool IsCharacter { get; }
	void ActivateRottingCorpse();
}
