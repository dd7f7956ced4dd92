/*
 * Saves a recipe: its ingredient and output item lists, two timings, a description flag, an
 * optional description, the chosen ingredient ids and an initialized flag. A row is built from
 * RecipeData or read back through the inherited Deserialize, using the single v5_0 pair from the
 * static constructor. Each list is written as a count followed by its elements. The nullable
 * description is guarded by a presence boolean, so writer and reader stay aligned.
 */
using System.Collections.Generic;
using System.IO;

public sealed class RecipeDataSaveGameRow: SaveGameRow
{
    private static Dictionary<FormatterVersion, Pair<System.Action<BinaryReader, SaveGameRow>, System.Action<BinaryWriter, SaveGameRow>>> _binaryFormatters;

    /// <summary>
    /// Ingredients and Output hold converted item rows, not the live ItemInfo objects.
    /// </summary>
    public List<ItemInfoSaveGameRow> Ingredients { get; private set; }
    public List<ItemInfoSaveGameRow> Output { get; private set; }
    public float PreparationTime { get; private set; }
    public float ProductionTime { get; private set; }
    public bool ItemDescription { get; private set; }
    public string Description { get; private set; }
    public List<int> SelectedIngredients { get; private set; }
    public bool SelectedInitialized { get; private set; }

    public RecipeDataSaveGameRow() { }

    public RecipeDataSaveGameRow(RecipeData recipeData) 
    {
        SetInitData(recipeData);
    }

    public RecipeDataSaveGameRow(BinaryReader reader) 
    {
        Deserialize(reader);
    }

    public override Dictionary<FormatterVersion, Pair<System.Action<BinaryReader, SaveGameRow>, System.Action<BinaryWriter, SaveGameRow>>> BinaryFormatter
    {
        get
        {
            return _binaryFormatters;
        }
    }

    public override void SetData(params object[] param)
    {
        SetInitData(param[0] as RecipeData);
    }

    public void SetInitData(RecipeData recipeData)
    {
        // The lists are rebuilt from scratch on each call, so calling SetInitData again replaces
        // the old contents rather than adding to them.
        Ingredients = new List<ItemInfoSaveGameRow>();
        for (int i = 0; i < recipeData.Ingredients.Count; i++)
        {
            Ingredients.Add(new ItemInfoSaveGameRow(recipeData.Ingredients[i]));
        }

        Output = new List<ItemInfoSaveGameRow>();
        for (int i = 0; i < recipeData.Output.Count; i++)
        {
            Output.Add(new ItemInfoSaveGameRow(recipeData.Output[i]));
        }

        PreparationTime = recipeData.PreparationTime;
        ProductionTime = recipeData.ProductionTime;
        ItemDescription = recipeData.ItemDescription;
        Description = recipeData.Description;

        // The item chosen for each ingredient slot, in order, e.g. scrap picked in place of cloth
        // gives scrap's id in that slot.
        SelectedIngredients = new List<int>();

        // The chosen items are gathered anew on each read, so they are read once.
        List<ItemInfo> selectedItems = recipeData.SelectedSingleIngredients;
        for (int i = 0; i < selectedItems.Count; i++)
        {
            SelectedIngredients.Add(selectedItems[i].Id);
        }

        // Copied as given, separately from the list above. A true value can therefore be saved
        // alongside an empty SelectedIngredients.
        SelectedInitialized = recipeData.SelectedInitialized;
    }

    public static void Serialize_v5_0(BinaryWriter writer, SaveGameRow row)
    {
        RecipeDataSaveGameRow recipeDataSaveGameRow = (RecipeDataSaveGameRow)row;

        // Each list is written as an Int32 count and then that many item records. For example, two
        // ingredients give a count of 2 followed by two v14_0 item records.
        writer.Write(recipeDataSaveGameRow.Ingredients.Count);
        foreach (ItemInfoSaveGameRow item in recipeDataSaveGameRow.Ingredients)
        {
            item.Serialize(writer, FormatterVersion.v14_0);
        }

        writer.Write(recipeDataSaveGameRow.Output.Count);
        foreach (ItemInfoSaveGameRow item in recipeDataSaveGameRow.Output)
        {
            item.Serialize(writer, FormatterVersion.v14_0);
        }

        writer.Write(recipeDataSaveGameRow.PreparationTime);
        writer.Write(recipeDataSaveGameRow.ProductionTime);
        writer.Write(recipeDataSaveGameRow.ItemDescription);

        // A presence flag lets a null description round-trip as null, distinct from an empty
        // string.
        bool hasDescription = recipeDataSaveGameRow.Description != null;
        writer.Write(hasDescription);
        if (hasDescription)
        {
            writer.Write(recipeDataSaveGameRow.Description);
        }

        // The selected ids are written as raw Int32 values after their count, with no per-item
        // formatter.
        writer.Write(recipeDataSaveGameRow.SelectedIngredients.Count);
        foreach (int item in recipeDataSaveGameRow.SelectedIngredients)
        {
            writer.Write(item);
        }

        writer.Write(recipeDataSaveGameRow.SelectedInitialized);
    }

    public static void Deserialize_v5_0(BinaryReader reader, SaveGameRow row)
    {
        RecipeDataSaveGameRow recipeDataSaveGameRow = (RecipeDataSaveGameRow)row;

        // Reading always creates new lists, so a zero count yields an empty list rather than null.
        recipeDataSaveGameRow.Ingredients = new List<ItemInfoSaveGameRow>();
        int count = reader.ReadInt32();
        for (int i = 0; i < count; i++)
        {
            recipeDataSaveGameRow.Ingredients.Add(new ItemInfoSaveGameRow(reader));
        }

        recipeDataSaveGameRow.Output = new List<ItemInfoSaveGameRow>();
        count = reader.ReadInt32();
        for (int i = 0; i < count; i++)
        {
            recipeDataSaveGameRow.Output.Add(new ItemInfoSaveGameRow(reader));
        }

        recipeDataSaveGameRow.PreparationTime = reader.ReadSingle();
        recipeDataSaveGameRow.ProductionTime = reader.ReadSingle();
        recipeDataSaveGameRow.ItemDescription = reader.ReadBoolean();

        // When the flag is false, Description is left unassigned, so it stays null on a new row.
        bool hasDescription = reader.ReadBoolean();
        if (hasDescription)
        {
            recipeDataSaveGameRow.Description = reader.ReadString();
        }

        recipeDataSaveGameRow.SelectedIngredients = new List<int>();
        count = reader.ReadInt32();
        for (int i = 0; i < count; i++)
        {
            recipeDataSaveGameRow.SelectedIngredients.Add(reader.ReadInt32());
        }

        // The final boolean closes the record. Any read count that differs from what was written
        // shifts this value and all later ones.
        recipeDataSaveGameRow.SelectedInitialized = reader.ReadBoolean();
    }

    static RecipeDataSaveGameRow()
    {
        var dict = new Dictionary<FormatterVersion, Pair<System.Action<BinaryReader, SaveGameRow>, System.Action<BinaryWriter, SaveGameRow>>>();

        dict.Add(FormatterVersion.v5_0, new Pair<System.Action<BinaryReader, SaveGameRow>, System.Action<BinaryWriter, SaveGameRow>>(Deserialize_v5_0, Serialize_v5_0));

        _binaryFormatters = dict;
    }

}
