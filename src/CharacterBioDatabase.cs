/*
 * Serializable biography data: each BiographyData ties a tag to a default note and per-speaker
 * customized notes, and the database asset holds these plus notes fixed to days.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

[Serializable]
public class BiographyData
{
	public BiographyTag BiographyTag;
	[TextArea]
	public string DefaultNote;

	public ListOfCustomizedNotes CustomizedNotes = new ListOfCustomizedNotes();
}

[CreateAssetMenu(fileName = "BiographyDatabase", menuName = "DBs/BiographyDB")]
public class CharacterBioDatabase : ScriptableObject
{
	public List<BiographyData> BiographyData = new List<BiographyData>();
	public List<DayBiographyData> DayBiographyData = new List<DayBiographyData>();
}
