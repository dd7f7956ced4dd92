/*
 * Carries the inputs for creating a scenario; each constructor fills only its own group of
 * properties (a root path, a workshop item, or a template with folder and author), and the rest
 * stay null or default.
 */
using UnityEngine;

public class ScenarioCreationData
{
    public ScenarioCreationData(string fullPathToRoot)
	{
        PathToRootFolder = fullPathToRoot;
	}

    public ScenarioCreationData(SteamWorkshopModData steamWorkshopModData)
    {
        SteamWorkshopModData = steamWorkshopModData;
    }

    public ScenarioCreationData(ModTemplateType type, string folderName, string author)
    {
        TemplateType = type;
        FolderName = folderName;
        Author = author;
    }

    public string PathToRootFolder { get; private set; }
    public SteamWorkshopModData SteamWorkshopModData { get; private set; }
    public ModTemplateType TemplateType { get; private set; }
    public string FolderName { get; private set; }
    public string Author { get; private set; }
}
