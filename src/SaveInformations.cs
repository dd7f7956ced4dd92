/*
 * Holds twenty independent boolean flags, one per named data area. The copy constructor assigns
 * each of the twenty by hand. The bool constructor instead finds every public instance bool field
 * by reflection and sets it to the given value, so new bool fields are covered there automatically
 * but must also be added to the copy constructor.
 */
using System;
using System.Linq;
using System.Reflection;

public class SaveInformations
{
    public bool Main;
    public bool CharactersDB;
    public bool NPCs;
    public bool StartItems;
    public bool Environment;
    public bool Piles;
    public bool Interactives;
    public bool ItemsDB;
    public bool TextEvents;
    public bool AnimalData;
    public bool Enemies;
    public bool Buildings;

    public bool Lootpacks;
    public bool TextEventTriggers;
    public bool TaskList;
    public bool Traders;
    public bool Constants;
    public bool Bastion;
    public bool GeneralSettings;
    public bool ChangeLog;

    public SaveInformations()
    {
    }

    public SaveInformations(SaveInformations source)
    {
        Main = source.Main;
        CharactersDB = source.CharactersDB;
        NPCs = source.NPCs;
        StartItems = source.StartItems;
        Environment = source.Environment;
        Piles = source.Piles;
        Interactives = source.Interactives;
        ItemsDB = source.ItemsDB;
        TextEvents = source.TextEvents;
        AnimalData =source.AnimalData;
        Enemies = source.Enemies;
        Buildings = source.Buildings;

        Lootpacks = source.Lootpacks;
        TextEventTriggers = source.TextEventTriggers;
        TaskList = source.TaskList;
        Traders = source.Traders;
        Constants = source.Constants;
        Bastion = source.Bastion;
        GeneralSettings = source.GeneralSettings;
        ChangeLog = source.ChangeLog;
    }

    public SaveInformations(bool setAllFlagsAs)
    {
        // GetType() returns the runtime type, so public bool fields declared in a subclass are set
        // too.
        var fiels = GetType().GetFields(BindingFlags.Instance | BindingFlags.Public).Where(x => x.FieldType == typeof(bool));

        foreach (var item in fiels)
        {
            item.SetValue(this, setAllFlagsAs);
        }
    }
}
