/*
 * Serializable biography records: a character's scripted note for a given day, and per-speaker
 * custom notes holding either one general text or texts keyed by target id.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class DayBiographyData
{
	public int Day;
	public uint CharacterId;
	[TextArea]
	public string BiographyNote;
}

[Serializable]
public class CustomizedNote
{
	public int SpeakerId;
	public bool TargetedNote;
	[TextArea]
	public string NonTargetedNoteText;
	public List<Note> Targets;
}

[Serializable]
public class ListOfCustomizedNotes
{
	public List<CustomizedNote> CustomizedNote;
}

[Serializable]
public class Note
{
	public int TargetID;
	[TextArea]
	public string NoteText;
}
