/*
 * Holds a character's name, avatar name and profession tag, copied from a CharacterSaveGameRow or
 * read from a binary stream. Serialize and Deserialize use the same three-string order, so each
 * can read what the other wrote.
 */
using System.IO;

public class ConsistentDataCharacter
{
    public string Name { get; private set; }
    public string AvatarName { get; private set; }
    public string ProfessionTag { get; private set; }

    public ConsistentDataCharacter(CharacterSaveGameRow characterRow)
    {
        Name = characterRow.Name;
        AvatarName = characterRow.AvatarName;
        ProfessionTag = characterRow.ProfessionTag;
    }

    public ConsistentDataCharacter(BinaryReader reader)
    {
        Deserialize(reader);
    }

    public void Deserialize(BinaryReader reader)
    {
        Name = reader.ReadString();
        AvatarName = reader.ReadString();
        ProfessionTag = reader.ReadString();
    }

    public void Serialize(BinaryWriter writter)
    {
        writter.Write(Name);
        writter.Write(AvatarName);
        writter.Write(ProfessionTag);
    }
}
