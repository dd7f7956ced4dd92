/*
 * Holds one save table's rows as a list. Saving writes a row count followed by each row in order,
 * and loading reads that count back and constructs one T for each row.
 */
using System.Collections.Generic;
using System.IO;
public class SaveGameTable : ISaveGameTable
{
    public List<ISaveGameRow> Rows { get; private set; }

    public SaveGameTable()
    {
        Rows = new List<ISaveGameRow>();
    }

    public void SaveRequested()
    {
        for (int i = 0; i < Rows.Count; i++)
        {
            Rows[i].SaveRequested();
        }
    }

    public void Save(BinaryWriter writer, FormatterVersion version)
    {
        writer.Write(Rows.Count);
        for (int i = 0; i < Rows.Count; i++)
        {
            Rows[i].Serialize(writer, version);
        }
    }

    /// <summary>
    /// Replaces Rows first, then stops at the first row that fails and returns false, keeping the
    /// rows read before it.
    /// </summary>
    public bool Load<T>(BinaryReader reader) where T : ISaveGameRow, new()
    {
        Rows = new List<ISaveGameRow>();
        int rowCount = reader.ReadInt32();
        for (int i = 0; i < rowCount; i++)
        {
            T row = new T();
            if (!row.Deserialize(reader))
            {
                return false;
            }
            AddRow(row);
        }
        return true;
    }

    public virtual ISaveGameRow AddRow(ISaveGameRow row)
    {
        Rows.Add(row);
        return row;
    }

    public bool RemoveRow(ISaveGameRow row)
    {
        return Rows.Remove(row);
    }

    /// <summary>
    /// Takes the given list object itself, so later changes to that list show up in this table.
    /// </summary>
    public virtual void SetInitData(List<ISaveGameRow> rows)
    {
        Rows = rows;
    }
}
