/*
 * Records one change to a mod: its author, time, comment and change log, with a copy constructor
 * and a text form for display.
 */
using System;

[Serializable]
public class ModChangeData
{
    public string Author;
    public DateTime Date;
    public string Comment;
    public string ChangeLog;

    public ModChangeData()
    { }

    public ModChangeData(ModChangeData modelData)
    {
        this.Author = modelData.Author;
        this.Date = modelData.Date;
        this.Comment = modelData.Comment;
        this.ChangeLog = modelData.ChangeLog;
    }

    public override string ToString()
    {
        // Puts each field on its own line after a label.
        return $"Author: {Author} \nDate: {Date} \nComment: {Comment} \nLog: {ChangeLog}";
    }
}
