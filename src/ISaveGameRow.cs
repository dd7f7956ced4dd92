/*
 * Save row that is filled from loose parameters, written with a format version and read back with
 * a success result. It raises an event when it asks to be saved.
 */
using System;
using System.IO;

public interface ISaveGameRow
{
	void SetData(params object[] param);
	void Serialize(BinaryWriter writer, FormatterVersion version);
	bool Deserialize(BinaryReader reader);
	event Action<ISaveGameRow> OnSaveRequested;
	void SaveRequested();
}
