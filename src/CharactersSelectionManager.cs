/*
 * Keeps the ids chosen for play and resolves them, along with other character lookups, through the
 * CharactersDatabase cached when the object wakes. Selected ids are held in order and mapped to
 * character data only when GetSelectedCharactersData is called.
 */
using System.Collections.Generic;
using UnityEngine;

public class CharactersSelectionManager : DontDestroyOnLoadStaticTagFinderObject
{
	private CharactersDatabase _charactersDB;

	private List<uint> _selectedCharacters = new List<uint>();

	private static bool _initialized;

	protected override DontDestroyOnLoadStaticTagFinderObjectType _myType => DontDestroyOnLoadStaticTagFinderObjectType.CharactersSelectionManager;

	/// <summary>
	/// base.Awake runs first, then the database reference is taken from StaticTagFinder.
	/// </summary>
	protected override void Awake()
	{
		base.Awake();
		_charactersDB = StaticTagFinder.CharactersDatabase;
	}

	public CharactersDatabase GetCharactersDatabase()
	{
		return _charactersDB;
	}

	public List<CharacterData> GetAllCharactersData()
	{
		return _charactersDB.Characters;
	}

	/// <summary>
	/// Replaces the earlier selection; the ids are copied, so later changes to the caller's list do
	/// not reach it.
	/// </summary>
	public void SetSelectedCharacters(List<uint> selectedCharactersIds)
	{
		_selectedCharacters.Clear();
		_selectedCharacters.AddRange(selectedCharactersIds);
	}

	/// <summary>
	/// Keeps the selection order and any duplicates; an id with no matching character yields a null
	/// entry.
	/// </summary>
	public List<CharacterData> GetSelectedCharactersData()
	{
		List<CharacterData> selectedCharactersData = new List<CharacterData>();
		for (int i = 0; i < _selectedCharacters.Count; i++)
		{
			selectedCharactersData.Add(_charactersDB.GetCharacterData(_selectedCharacters[i]));
		}
		return selectedCharactersData;
	}

	public CharacterData GetCharacterData(uint id)
	{
		return _charactersDB.GetCharacterData(id);
	}
}
