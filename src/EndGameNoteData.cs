/*
 * Serializable note record: day, text tag, image name and character id, which defaults to −1.
 */
using System;

[Serializable]
public class EndGameNoteData
{
	public int Day;

	public string TextTag;

	public string ImageName;

	public int CharacterId = -1;
}
