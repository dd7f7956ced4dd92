/*
 * Table of save rows that can add and remove rows, take initial data and write them with a format
 * version. Load reads rows of one type, and the new() constraint lets it create each row before
 * that row fills itself.
 */
using System.Collections.Generic;
using System.IO;

public interface ISaveGameTable
{
	List<ISaveGameRow>	Rows { get; }		
	ISaveGameRow	AddRow(ISaveGameRow row);
	bool			RemoveRow(ISaveGameRow row);
	void			SetInitData(List<ISaveGameRow> list);
	void			SaveRequested();
	void			Save(BinaryWriter writer, FormatterVersion version);
	bool			Load<T>(BinaryReader reader) where T : ISaveGameRow, new();
}
