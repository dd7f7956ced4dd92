/*
 * Keeps each character's biography as notes grouped by day, picks note texts from a biography
 * database by tag, speaker and subject, and blocks repeats. Three maps are keyed by character id:
 * day to note texts, tag to the ids each tagged entry was about, and an unread flag.
 * MakeCharacterBiography must create a character's entries before any note, read or check touches
 * them. Tagged notes go through AddNoteWithTag, which finds text and applies the one-per-day and
 * duplicate rules before AddNote stores it. Scripted day notes are added on each new day, and the
 * Save methods and LoadBio hand the maps out and back in.
 */
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using System;
using PrineRel;

public class CharacterBioManager : MonoBehaviour
{
	public CharacterBioDatabase BiographyDatabase;
	/// <summary>
	/// Character id, then day, then note texts in the order they were added.
	/// </summary>
	SerializableDictionary<uint, SerializableDictionary<int, List<string>>>
		_characterBiographies = new SerializableDictionary<uint, SerializableDictionary<int, List<string>>>();
	/// <summary>
	/// Character id, then tag, then the ids of the characters each entry with that tag was about;
	/// an entry with no subject records the speaker's own id.
	/// </summary>
	SerializableDictionary<uint, SerializableDictionary<BiographyTag, List<uint>>>
		_characterBiographyTagEntries = new SerializableDictionary<uint, SerializableDictionary<BiographyTag, List<uint>>>();
	/// <summary>
	/// Character id to true while the biography holds a note not yet marked read.
	/// </summary>
	SerializableDictionary<uint, bool> _newEntry = new SerializableDictionary<uint, bool>();


	void Start()
	{
		// SetDayBiography then runs once per new day through the core loop.
		StaticTagFinder.CoreLoop.RegisterNewDayAction(SafeActionPiorities.Normal, SetDayBiography);
	}

	public void MakeCharacterBiography(Character character)
	{
		if (!_characterBiographies.ContainsKey(character.Id))
		{
			Debug.Log("make char bio: " + character.Id + " go: " + gameObject.GetInstanceID());
			SerializableDictionary<int, List<string>> characterBio = new SerializableDictionary<int, List<string>>();
			_characterBiographies.Add(character.Id, characterBio);
		}

		// Both checks let this be called repeatedly; _newEntry gets its false flag only when the
		// tag-entry map is created.
		if (!_characterBiographyTagEntries.ContainsKey(character.Id))
		{
			SerializableDictionary<BiographyTag, List<uint>> characterBioTagEntries = new SerializableDictionary<BiographyTag, List<uint>>();
			_characterBiographyTagEntries.Add(character.Id, characterBioTagEntries);
			_newEntry.Add(character.Id, false);
		}
	}

	public Dictionary<int, List<string>> GetAllCharacterNotes(Character character)
	{
		// Throws for an id without a biography; the keys are days.
		return _characterBiographies[character.Id];
	}

	public bool HaveNewEntry(Character character)
	{
		// Throws for an id never set up by MakeCharacterBiography.
		return _newEntry[character.Id];
	}

	public void SetBioReaded(Character character)
	{
		// Read state is written both to the character and to its save row.
		character.BiographyEntered = true;
		character.CharacterSaveGameRow.BiographyEntered = true;
		_newEntry[character.Id] = false;
	}

	public void AddNoteForAll(BiographyTag biographyTag, Character speakAbout)
	{
		List<Character> playableCharacters = StaticTagFinder.CharactersRefManager.GetPlayableCharacters();
		// Random.Range with ints excludes the upper bound, so with 3 playable characters the index
		// is 0, 1 or 2. The subject itself can be chosen, and an empty list fails the index.
		int randomSpeakerIndex = UnityEngine.Random.Range(0, playableCharacters.Count);
		AddNoteWithTag(biographyTag, playableCharacters[randomSpeakerIndex], speakAbout);
	}

	public void AddNoteForAllExceptSelf(BiographyTag biographyTag, Character speakAbout)
	{
		// Copied so that removing the subject leaves the list returned by the manager unchanged.
		List<Character> playableCharacters = new List<Character>(StaticTagFinder.CharactersRefManager.GetPlayableCharacters());
		playableCharacters.Remove(speakAbout);
		if (playableCharacters.Count > 0) //King's exception (is only element and not Playable)
		{
			int randomSpeakerIndex = UnityEngine.Random.Range(0, playableCharacters.Count);
			AddNoteWithTag(biographyTag, playableCharacters[randomSpeakerIndex], speakAbout);
		}
	}

	public void AddNoteWithTag(BiographyTag biographyTag, Character whoSpeak, Character speakAbout = null)
	{
		string note = GetNoteFromDatabase(whoSpeak, speakAbout, biographyTag);
		string nameTag;
		// The '#' placeholder names the subject when there is one, otherwise the speaker.
		if (speakAbout == null)
		{
			nameTag = whoSpeak.NameTag;
		}
		else
		{
			nameTag = speakAbout.NameTag;
		}

		// The note is added only if text was found, the speaker has no note yet today, and
		// HaveSameBiographyEntry reports no earlier matching entry. Any failed condition goes to
		// the log below.
		if (!String.IsNullOrEmpty(note) && !FoundBiographyEntryToday(whoSpeak)
			&& !HaveSameBiographyEntry(whoSpeak, biographyTag, speakAbout))
		{
			// Text is translated before substitution, so '#' must survive translation; e.g.
			// translated 'I saw # eating' with subject NameTag Guard becomes 'I saw Guard eating'.
			note = LanguageManager.Translate(note).Replace("#", nameTag);
			AddNote(whoSpeak, Castle.Day, note, biographyTag, speakAbout);
		}
		else
		{
			Debug.Log(String.Format("Note with tag {0} for character {1} speaking about {2} is empty.",
				biographyTag, whoSpeak.NameTag, nameTag));
		}
	}

	public void AddNoteWithTag(BiographyTag biographyTag, Character whoSpeak, string speakAbout)
	{
		// Only the speaker's non-targeted text or the default is used, since the subject here is
		// plain text rather than a character.
		string note = GetDefaultNoteFromDatabase(biographyTag, whoSpeak);

		// Checked with no subject, so for per-subject tags any earlier entry with this tag blocks
		// the note; AddNote then records the speaker's own id.
		if (!String.IsNullOrEmpty(note) && !FoundBiographyEntryToday(whoSpeak)
			&& !HaveSameBiographyEntry(whoSpeak, biographyTag, null))
		{
			// Occurrences of the speaker's NameTag in the subject text become 'Me' before they
			// fill '#'.
			speakAbout = speakAbout.Replace(whoSpeak.NameTag, "Me");
			note = LanguageManager.Translate(note).Replace("#", speakAbout);
			AddNote(whoSpeak, Castle.Day, note, biographyTag);
			Debug.Log(string.Format("Note with tag {0} added.", biographyTag));
		}
		else
		{
			Debug.LogWarning(String.Format("Note with tag {0} is empty.", biographyTag));
		}
	}

	public SerializableDictionary<uint, SerializableDictionary<int, List<string>>> SaveBiographies()
	{
		return _characterBiographies;
	}

	public SerializableDictionary<uint, SerializableDictionary<BiographyTag, List<uint>>> SaveBioTagEntries()
	{
		return _characterBiographyTagEntries;
	}

	public SerializableDictionary<uint, bool> SaveNewEntries()
	{
		return _newEntry;
	}

	public void LoadBio(SerializableDictionary<uint, SerializableDictionary<int, List<string>>> biographies,
		SerializableDictionary<uint, SerializableDictionary<BiographyTag, List<uint>>> bioEntries,
		SerializableDictionary<uint, bool> newEntries)
	{
		// The given maps become the live state; each must hold entries for every character used
		// later, or lookups throw.
		_characterBiographyTagEntries = bioEntries;
		_characterBiographies = biographies;
		_newEntry = newEntries;
	}

	void AddNote(Character character, int day, string note, BiographyTag tag, Character speakingAbout = null)
	{
		// The day list is created under Castle.Day but read under day, so day must equal
		// Castle.Day, as it does in every call here.
		if (!_characterBiographies[character.Id].ContainsKey(Castle.Day))
		{
			_characterBiographies[character.Id].Add(Castle.Day, new List<string>());
		}

		// An empty note leaves an empty list for the day, which is why FoundBiographyEntryToday
		// also checks Count.
		if (!String.IsNullOrEmpty(note))
		{
			List<string> characterNotes = _characterBiographies[character.Id][day];
			characterNotes.Add(LanguageManager.Translate(note));
			// Any stored note, tagged or not, marks the biography unread.
			_newEntry[character.Id] = true;
			// Untagged notes, such as day biographies, leave no tag entry and so never count as
			// duplicates.
			if (tag != BiographyTag.None)
			{
				AddTagEntry(character, tag, speakingAbout);
			}
			Debug.Log(string.Format("Note: {0} added.", note));
		}
		else
		{
			Debug.LogWarning(String.Format("Day note for character {0} is empty.", character.NameTag));
		}
	}

	private void AddTagEntry(Character character, BiographyTag tag, Character speakingAbout)
	{
		if (!_characterBiographyTagEntries[character.Id].ContainsKey(tag))
		{
			_characterBiographyTagEntries[character.Id].Add(tag, new List<uint>());
		}

		// Ids may repeat in the list; FoundSameTag needs only one match.
		if (speakingAbout != null)
		{
			_characterBiographyTagEntries[character.Id][tag].Add(speakingAbout.Id);
		}
		else
		{
			_characterBiographyTagEntries[character.Id][tag].Add(character.Id);
		}
	}

	private string GetTextFromNote(Character speakAbout, List<Note> notes)
	{
		for (int i = 0; i < notes.Count; i++)
		{
			// The first target whose id matches the subject and whose text is not blank wins; null
			// when none does.
			if (speakAbout.Id == notes[i].TargetID && !Tools.IsNullOrWhiteSpace(notes[i].NoteText))
			{
				return notes[i].NoteText;
			}
		}
		return null;
	}

	private string SearchProperNote(Character whoSpeak, Character speakAbout, BiographyData bioData)
	{
		string returningNote = null;
		if (speakAbout != null)
		{
			// The loop does not stop at a match, so the last entry for this speaker decides, even
			// when its targeted lookup yields null. Without a subject the customized notes are
			// skipped.
			for (int i = 0; i < bioData.CustomizedNotes.CustomizedNote.Count; i++)
			{
				if (whoSpeak.Id == bioData.CustomizedNotes.CustomizedNote[i].SpeakerId)
				{
					if (!bioData.CustomizedNotes.CustomizedNote[i].TargetedNote)
					{
						returningNote = bioData.CustomizedNotes.CustomizedNote[i].NonTargetedNoteText;
					}
					else
					{
						returningNote = GetTextFromNote(speakAbout, bioData.CustomizedNotes.CustomizedNote[i].Targets);
					}
				}
			}
		}
		// Only null falls back to DefaultNote; an empty customized text stays empty, and
		// AddNoteWithTag then adds nothing.
		return returningNote ?? bioData.DefaultNote;
	}

	private string GetNoteFromDatabase(Character whoSpeak, Character speakAbout, BiographyTag biographyTag)
	{
		// Only the first database entry with the tag is used; String.Empty when the tag is absent.
		for (int i = 0; i < BiographyDatabase.BiographyData.Count; i++)
		{
			if (biographyTag == BiographyDatabase.BiographyData[i].BiographyTag)
			{
				BiographyData biographyData = BiographyDatabase.BiographyData[i];
				return SearchProperNote(whoSpeak, speakAbout, biographyData);
			}
		}
		return String.Empty;
	}

	private string TryFindNonTargetedText(Character whoSpeak, BiographyData bioData)
	{
		// Unlike SearchProperNote, this returns the first non-targeted entry for the speaker and
		// skips targeted ones.
		for (int j = 0; j < bioData.CustomizedNotes.CustomizedNote.Count; j++)
		{
			if (whoSpeak.Id == bioData.CustomizedNotes.CustomizedNote[j].SpeakerId && !bioData.CustomizedNotes.CustomizedNote[j].TargetedNote)
			{
				return bioData.CustomizedNotes.CustomizedNote[j].NonTargetedNoteText;
			}
		}
		return null;
	}

	private string GetDefaultNoteFromDatabase(BiographyTag biographyTag, Character whoSpeak)
	{
		for (int i = 0; i < BiographyDatabase.BiographyData.Count; i++)
		{
			if (biographyTag == BiographyDatabase.BiographyData[i].BiographyTag)
			{
				BiographyData biographyData = BiographyDatabase.BiographyData[i];
				string nonTargetedText = TryFindNonTargetedText(whoSpeak, biographyData);
				if (nonTargetedText != null)
				{
					return nonTargetedText;
				}
				return biographyData.DefaultNote;
			}
		}
		return String.Empty;
	}

	private void SetDayBiography()
	{
		// Every scripted entry for today is added for characters that exist, straight through
		// AddNote, so the one-per-day and duplicate checks don't apply. The note then makes
		// FoundBiographyEntryToday true for that character today.
		for (int i = 0; i < BiographyDatabase.DayBiographyData.Count; i++)
		{
			DayBiographyData dayBio = BiographyDatabase.DayBiographyData[i];
			if (dayBio.Day == Castle.Day)
			{
				Character character = Castle.GetCharacterOfId(dayBio.CharacterId);
				if (character != null)
				{
					AddNote(character, Castle.Day, dayBio.BiographyNote, BiographyTag.None);
				}
			}
		}
	}

	private bool FoundSameTag(Character character, BiographyTag tag, Character speakingAbout = null)
	{
		// Without a subject, any recorded entry with the tag matches; with one, only an entry
		// about that id. E.g. FriendVeryHungry ids [5, 9]: subject 9 matches, subject 7 doesn't.
		bool foundMatchingTag = _characterBiographyTagEntries[character.Id].ContainsKey(tag);

		if (foundMatchingTag && speakingAbout != null)
		{
			List<uint> entryIds = _characterBiographyTagEntries[character.Id][tag];
			for (int i = 0; i < entryIds.Count; i++)
			{
				if (entryIds[i] == speakingAbout.Id)
				{
					return true;
				}
			}
			return false; // found Tag, but id not match
		}
		return foundMatchingTag; //found Tag, no need to check id
	}

	private bool FoundBiographyEntryToday(Character character)
	{
		// Limits tagged notes to one per character per day.
		return _characterBiographies[character.Id].ContainsKey(Castle.Day) && _characterBiographies[character.Id][Castle.Day].Count > 0;
	}

	public bool HaveSameBiographyEntry(Character character, BiographyTag tag, Character speakingAbout)
	{
		// None never counts as a duplicate. VeryHungry ignores the subject, so any earlier
		// VeryHungry entry blocks another. The other listed tags match per subject, and unlisted
		// tags never block.
		switch (tag)
		{
			case BiographyTag.None:
				return false;
			case BiographyTag.VeryHungry:
				return FoundSameTag(character, tag);
			case BiographyTag.FriendVeryHungry:
				return FoundSameTag(character, tag, speakingAbout);
			case BiographyTag.HungerEnds:
				return FoundSameTag(character, tag, speakingAbout);
			case BiographyTag.VeryThirsted:
				return FoundSameTag(character, tag, speakingAbout);
			case BiographyTag.FriendVeryThirsted:
				return FoundSameTag(character, tag, speakingAbout);
			case BiographyTag.ThirstEnds:
				return FoundSameTag(character, tag, speakingAbout);
			case BiographyTag.VeryFatigued:
				return FoundSameTag(character, tag, speakingAbout);
			case BiographyTag.FriendVeryFatigued:
				return FoundSameTag(character, tag, speakingAbout);
			case BiographyTag.FatigueEnds:
				return FoundSameTag(character, tag, speakingAbout);
			case BiographyTag.VeryWounded:
				return FoundSameTag(character, tag, speakingAbout);
			case BiographyTag.FriendVeryWounded:
				return FoundSameTag(character, tag, speakingAbout);
			case BiographyTag.AppliedWeakBandage:
				return FoundSameTag(character, tag, speakingAbout);
			case BiographyTag.AppliedBandage:
				return FoundSameTag(character, tag, speakingAbout);
			case BiographyTag.WoundsEnds:
				return FoundSameTag(character, tag, speakingAbout);
			case BiographyTag.VerySick:
				return FoundSameTag(character, tag, speakingAbout);
			case BiographyTag.FriendVerySick:
				return FoundSameTag(character, tag, speakingAbout);
			case BiographyTag.AppliedHerbs:
				return FoundSameTag(character, tag, speakingAbout);
			case BiographyTag.AppliedMedicine:
				return FoundSameTag(character, tag, speakingAbout);
			case BiographyTag.SicknessEnds:
				return FoundSameTag(character, tag, speakingAbout);
			case BiographyTag.VerySad:
				return FoundSameTag(character, tag, speakingAbout);
			case BiographyTag.FriendVerySad:
				return FoundSameTag(character, tag, speakingAbout);
			case BiographyTag.SadnessEnds:
				return FoundSameTag(character, tag, speakingAbout);
			case BiographyTag.FriendDeathByHunger:
				return FoundSameTag(character, tag, speakingAbout);
			case BiographyTag.FriendDeathByThirst:
				return FoundSameTag(character, tag, speakingAbout);
			case BiographyTag.FriendDeathByWounds:
				return FoundSameTag(character, tag, speakingAbout);
			case BiographyTag.FriendDeathBySickness:
				return FoundSameTag(character, tag, speakingAbout);
			case BiographyTag.FriendDeathByFight:
				return FoundSameTag(character, tag, speakingAbout);
			case BiographyTag.FriendDeathByTrebuchet:
				return FoundSameTag(character, tag, speakingAbout);
			default:
				return false;
		}
	}
}
