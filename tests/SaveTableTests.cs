/*
 * Checks that a table of end-game note rows, saved through a BinaryWriter at the current row
 * version, loads back with the same row count and field values. A second test feeds Load a stream
 * of just two ints, 1 and -5, and expects it to return false and keep no rows.
 */
using System.IO;
using Xunit;

public class SaveTableTests
{
    [Fact]
    public void EndGameNotesTableRoundTripsThroughItsBinaryFormat()
    {
        var table = new SaveGameTable();
        var row = new EndGameNoteSaveGameRow();
        row.SetData(new EndGameNoteData { Day = 7, TextTag = "note_siege", ImageName = "sketch_gate", CharacterId = 3 });
        table.AddRow(row);
        table.AddRow(new EndGameNoteSaveGameRow());

        var stream = new MemoryStream();
        table.Save(new BinaryWriter(stream), SaveGameRow.CurrentVersion);
        // Rewind after writing, or Load would begin reading at the end of the stream.
        stream.Position = 0;
        var loaded = new SaveGameTable();
        Assert.True(loaded.Load<EndGameNoteSaveGameRow>(new BinaryReader(stream)));

        Assert.Equal(2, loaded.Rows.Count);
        EndGameNoteData first = ((EndGameNoteSaveGameRow)loaded.Rows[0]).GetEndGameNoteData();
        Assert.Equal(7, first.Day);
        Assert.Equal("note_siege", first.TextTag);
        Assert.Equal("sketch_gate", first.ImageName);
        Assert.Equal(3, first.CharacterId);
        // A row added without SetData comes back with CharacterId -1.
        Assert.Equal(-1, ((EndGameNoteSaveGameRow)loaded.Rows[1]).GetEndGameNoteData().CharacterId);
    }

    [Fact]
    public void RowOfUnknownVersionStopsTheLoad()
    {
        var stream = new MemoryStream();
        var writer = new BinaryWriter(stream);
        writer.Write(1);
        writer.Write(-5);
        stream.Position = 0;
        var table = new SaveGameTable();
        Assert.False(table.Load<EndGameNoteSaveGameRow>(new BinaryReader(stream)));
        Assert.Empty(table.Rows);
    }
}
