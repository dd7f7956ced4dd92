/*
 * Holds the character roster, the perk table and the portrait sprites, and keeps the set of
 * unlocked character ids saved in GlobalDataSave as one separator-joined string. The unlocked set
 * is loaded lazily on first access and then only grows, with each new id appended to the saved
 * string by CharacterUnlocked. SetBaseCharacters rebuilds the roster from mod data. For characters
 * without portraits, it builds portraits from a sprite map loaded once per instance from the
 * current characters' avatars plus PNGs in a mod folder. Lookups scan arrays and lists one by one
 * and return null, or a fallback sprite, when nothing matches.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class CharactersDatabase : ScriptableObject
{
	private const char CharacterUnlockSeparator = ';';

	private const string UnlockedCharactersKey = "UnlockedCharacters";

	/// <summary>
	/// Backing store for _unlockedCharacters. It stays null until that getter runs, and it is
	/// static, so all instances share one set.
	/// </summary>
	private static HashSet<uint> unlockedCharacters_;

	public CharacterPortraits[] Portraits;

	public PerkData[] PerksData;

	private bool _portraitsLoaded;

	private List<CharacterData> _charactersData = new List<CharacterData>();

	private Dictionary<int, Sprite> _modPortraitSprites = new Dictionary<int, Sprite>();

	/// <summary>
	/// Loads on first read: the saved text ";5;9" splits into "", "5" and "9", the empty piece
	/// fails TryParse and is skipped, giving {5, 9}. When the key is missing, it writes an empty
	/// string so that later appends start from it.
	/// </summary>
	private static HashSet<uint> _unlockedCharacters
	{
		get
		{
			if (unlockedCharacters_ == null)
			{
				unlockedCharacters_ = new HashSet<uint>();
				if (GlobalDataSave.HasKey("UnlockedCharacters"))
				{
					string savedIds = GlobalDataSave.GetString("UnlockedCharacters", string.Empty);
					string[] savedIdTexts = savedIds.Split(';');
					for (int i = 0; i < savedIdTexts.Length; i++)
					{
						uint characterId;
						if (uint.TryParse(savedIdTexts[i], out characterId))
						{
							unlockedCharacters_.Add(characterId);
						}
					}
				}
				else
				{
					GlobalDataSave.SetString("UnlockedCharacters", string.Empty);
				}
			}
			return unlockedCharacters_;
		}
	}

	public List<CharacterData> Characters
	{
		get
		{
			return _charactersData;
		}
		set
		{
			_charactersData = value;
		}
	}

	/// <summary>
	/// Clears the roster first, so calling this again replaces the roster rather than adding to it.
	/// </summary>
	public void SetBaseCharacters(ModData modData)
	{
		Characters.Clear();
		for (int i = 0; i < modData.CharactersData.Count; i++)
		{
			CharacterBaseData characterBaseData = modData.CharactersData[i];
			CharacterData characterData = new CharacterData(characterBaseData, this);
			// A character without portraits gets one mod sprite reused for all three states. The
			// lookup by PortraitsId throws if that key is not in the loaded map.
			if (characterData.Portraits == null)
			{
				TryLoadPortraits(modData);
				Sprite sprite = _modPortraitSprites[characterBaseData.PortraitsId];
				CharacterPortraits avatars = new CharacterPortraits
				{
					Id = characterBaseData.PortraitsId,
					Default = sprite,
					Obscured = sprite,
					Selected = sprite
				};
				characterData.SetModAvatars(avatars);
			}
			Characters.Add(characterData);
		}
	}

	public PerkData GetPerkData(PerkType perkType)
	{
		for (int i = 0; i < PerksData.Length; i++)
		{
			if (PerksData[i].PerkType == perkType)
			{
				return PerksData[i];
			}
		}
		return null;
	}

	/// <summary>
	/// Loads the sprite map only on the first call per instance; later calls reuse it, even with
	/// different mod data.
	/// </summary>
	private void TryLoadPortraits(ModData modData)
	{
		if (!_portraitsLoaded)
		{
			_modPortraitSprites = LoadSprites(modData);
			_portraitsLoaded = true;
		}
	}

	/// <summary>
	/// Keys 0..n-1 hold the avatars of the characters returned by the selection manager, and the
	/// count continues for each custom PNG: with 3 characters and 2 PNGs the keys are 0, 1, 2, then
	/// 3, 4. At least one character is required, because sprites[0] is the model for the PNG
	/// sprites.
	/// </summary>
	private Dictionary<int, Sprite> LoadSprites(ModData modData)
	{
		Dictionary<int, Sprite> sprites = new Dictionary<int, Sprite>();
		List<CharacterData> allCharactersData = StaticTagFinder.CharactersSelectionManager.GetAllCharactersData();
		int nextKey = 0;
		for (int i = 0; i < allCharactersData.Count; i++)
		{
			CharacterData characterData = allCharactersData[i];
			sprites.Add(nextKey, characterData.Avatar);
			nextKey++;
		}
		Sprite original = sprites[0];
		foreach (Texture2D texture in SiegeModSaver.LoadPNG(modData.MainModule.PathToLocalStorage, "Custom Portraits"))
		{
			Sprite sprite = SiegeModSaver.CreateSpriteBasedOnModel(original, texture);
			sprites.Add(nextKey, sprite);
			nextKey++;
		}
		return sprites;
	}

	public List<Sprite> GetAllAvatarSprites()
	{
		List<Sprite> avatarSprites = new List<Sprite>();
		for (int i = 0; i < Portraits.Length; i++)
		{
			avatarSprites.Add(Portraits[i].Default);
		}
		return avatarSprites;
	}

	public CharacterData GetCharacterData(uint characterDataId)
	{
		for (int i = 0; i < Characters.Count; i++)
		{
			if (Characters[i].Id == characterDataId)
			{
				return Characters[i];
			}
		}
		return null;
	}

	public CharacterPortraits GetPortraitsWithId(int id)
	{
		for (int i = 0; i < Portraits.Length; i++)
		{
			if (Portraits[i].Id == id)
			{
				return Portraits[i];
			}
		}
		Debug.LogWarning("Can't find portraits with id " + id);
		return null;
	}

	/// <summary>
	/// Checks Default, Obscured, then Selected for each portrait in array order, so the first match
	/// wins. With no match, it logs an error and returns the first portrait's Default sprite, which
	/// needs a non-empty array.
	/// </summary>
	public Sprite GetAvatarWithName(string avatarName)
	{
		for (int i = 0; i < Portraits.Length; i++)
		{
			CharacterPortraits characterPortraits = Portraits[i];
			if (characterPortraits.Default.name == avatarName)
			{
				return characterPortraits.Default;
			}
			if (characterPortraits.Obscured.name == avatarName)
			{
				return characterPortraits.Obscured;
			}
			if (characterPortraits.Selected.name == avatarName)
			{
				return characterPortraits.Selected;
			}
		}
		Debug.LogError("Can't find portraits with name " + avatarName);
		return Portraits[0].Default;
	}

	public EquipmentPrefab GetPrefabWithName(string name)
	{
		return StaticTagFinder.EquipmentCache.GetEquipmentPrefab(name, false);
	}

	/// <summary>
	/// Counts by Prefabs but reads PrefabsAsEq at the same index, so the two cache lists must line
	/// up.
	/// </summary>
	public EquipmentPrefab[] GetEqPrefabsForSlot(Slot slot)
	{
		List<EquipmentPrefab> slotPrefabs = new List<EquipmentPrefab>();
		for (int i = 0; i < StaticTagFinder.EquipmentCache.Prefabs.Count; i++)
		{
			EquipmentPrefab equipmentPrefab = StaticTagFinder.EquipmentCache.PrefabsAsEq[i];
			if (equipmentPrefab.ItemSlot == slot)
			{
				slotPrefabs.Add(equipmentPrefab);
			}
		}
		return slotPrefabs.ToArray();
	}

	public void CharacterUnlocked(uint characterId, bool skipAnalytics = false)
	{
		// HashSet.Add returns false for an id already present, so a duplicate leaves the saved
		// string unchanged. In mod mode nothing is recorded.
		if (!LoadingManager.IsMod && _unlockedCharacters.Add(characterId))
		{
			string savedIds = GlobalDataSave.GetString("UnlockedCharacters", string.Empty);
			// Appends ";id" to the saved text: "" becomes ";5", then ";5;9", which the lazy loader
			// parses back.
			GlobalDataSave.SetString("UnlockedCharacters", string.Format("{0}{1}{2}", savedIds, ';', characterId));
			if (!skipAnalytics)
			{
				AnalyticsManager.AddCharacterUnlockedAnalytics(characterId);
			}
		}
	}

	public uint[] GetUnlockedCharacters()
	{
		uint[] unlockedIds = new uint[_unlockedCharacters.Count];
		int index = 0;
		foreach (uint unlockedCharacter in _unlockedCharacters)
		{
			unlockedIds[index++] = unlockedCharacter;
		}
		return unlockedIds;
	}

	/// <summary>
	/// Reading the set here triggers the lazy load on first use.
	/// </summary>
	public bool IsCharacterUnlocked(uint id)
	{
		uint[] unlockedCharacters = GetUnlockedCharacters();
		return unlockedCharacters.ToList().Contains(id);
	}

	public void SetDataFromStartingGameSettings(StartingGameSettings gameSettings)
	{
	}
}
