/*
 * Holds the settings for an animal building: which animal id it spawns, how many animals (1 to 6),
 * a nutritional cap and the animal names. The spawned animal's data is looked up lazily and is not
 * serialized.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

/// <summary>
/// Class with parameters unique to animal building
/// </summary>
/// <seealso cref="BuildingComponentDataBase" />
public class AnimalBuildingData : BuildingComponentDataBase
{
    [SiegeEditorGroup("AnimnalData")]
    public int Id;

    [SiegeEditorGroup("AnimnalData")]
    [SiegeEditorRange(1,6)]
    public int AnimalsCount;

    [SiegeEditorGroup("AnimnalData")]
    [SiegeEditorRange(1,9999)]
    public int NutritionalValueCap = 200;

    private AnimalBaseData _animalToBeSpawned;

    [XmlIgnore]
    public AnimalBaseData AnimalToBeSpawned
    {
        get
        {
            // The first read copies the entry whose Id matches from the current mod data. Later
            // reads return that copy even if Id has changed.
            if (_animalToBeSpawned == null)
            {
                var data = StaticTagFinder.LoadingManager.CurrentModData.AnimalBaseData.Find(a => a.Id == Id);
                _animalToBeSpawned = new AnimalBaseData(data);
            }
            return _animalToBeSpawned;
        }
    }

    public List<string> AnimalNames = new List<string>();

    public AnimalBuildingData()
    {
    }

    public AnimalBuildingData(BuildingType type) : base(type)
    {
        // The type is always set to AnimalRoom, whatever value is passed in.
        BuildingType = BuildingType.AnimalRoom;
    }

    public void Init()
    {
        // Replaces a null list with an empty one so the names can be used without null checks.
        if (AnimalNames == null)
        {
            AnimalNames = new List<string>();
        }
    }
}
