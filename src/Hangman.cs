/*
 * Keeps a hanging body model visible until a chosen in-game day, then hides it and spawns a corpse
 * on the ground beneath it. InitData restores or rolls the drop day, writes it back into the data
 * object, and registers TryDrop as a new-day action that checks the day each time it runs. Direct
 * interaction is refused.
 */
using UnityEngine;

public class Hangman : InteractiveObjectBase
{
	public Transform BodyTransform;

	private int _dayWhenWillCorpseDropped;

	private bool _wasDropped;

	public override bool StartInteraction(CharacterAction characterAction, int actionNumber = 0)
	{
		return false;
	}

	public void InitData(HangmanData hangmanData, InteractiveBaseDataSaveGameRow row)
	{
		InteractiveData = hangmanData;
		if (row != null)
		{
			// The saved day is copied into both the field and the data object; if that day has
			// already passed, the body is only hidden and no corpse is spawned here.
			_dayWhenWillCorpseDropped = (hangmanData.DayForSpawnCorpse = row.DayForSpawnHangmanCorpse);
			if (row.DayForSpawnHangmanCorpse <= Castle.Day)
			{
				DisableCorpseModelAndSetAsDropped();
			}
			else
			{
				StaticTagFinder.CoreLoop.RegisterNewDayAction(SafeActionPiorities.Normal, TryDrop);
			}
		}
		else if (hangmanData != null)
		{
			// The int upper bound of Range is exclusive, so the +1 lets MaxSpawnDay be picked: Min
			// 3 and Max 5 give 3, 4 or 5.
			_dayWhenWillCorpseDropped = (hangmanData.DayForSpawnCorpse = Random.Range(hangmanData.MinSpawnDay, hangmanData.MaxSpawnDay + 1));
			StaticTagFinder.CoreLoop.RegisterNewDayAction(SafeActionPiorities.Normal, TryDrop);
		}
		else
		{
			Debug.LogWarningFormat("HANGMAN BROKEN: {0} pos: {1}", base.gameObject.name, base.transform.position);
		}
	}

	private void TryDrop()
	{
		// The dropped flag stops a second corpse from spawning on later days.
		if (!_wasDropped && Castle.Day >= _dayWhenWillCorpseDropped)
		{
			Vector3 zero = Vector3.zero;
			Quaternion identity = Quaternion.identity;
			// On a miss the corpse still spawns, at the world origin and unrotated.
			if (Physics.Raycast(BodyTransform.position, Vector3.down, out var hitInfo, 50f, MaskConstans.TerrainAndModels))
			{
				zero = hitInfo.point;
				identity = Quaternion.Euler(0f, Random.Range(0, 360), 0f);
			}
			else
			{
				Debug.LogError("[Hangman] Raycast doesn't hit any collider on TerrainAndModels mask! Hangman corpse will not spawn correctly!");
			}
			DisableCorpseModelAndSetAsDropped();
			SpawnCorpseAndUpdateRows(zero, identity);
		}
	}

	private void DisableCorpseModelAndSetAsDropped()
	{
		_wasDropped = true;
		BodyTransform.gameObject.SetActive(false);
	}

	private void SpawnCorpseAndUpdateRows(Vector3 pos, Quaternion rot)
	{
		BurnCorpseObject burnCorpseObject = StaticTagFinder.IODatabase.InstantiateBurnCorpseObject(pos, rot, null, CorpseType.Hangman, true);
		burnCorpseObject.RottingCorpse.UpdateParticlesState();
		burnCorpseObject.RottingCorpse.UpdateSoundSourceState();
		burnCorpseObject.RottingCorpse.AllowToGetRidOfCorpse();
	}
}
