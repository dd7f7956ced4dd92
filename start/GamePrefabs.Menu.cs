// The prefabs of the new game's other starting places (the map layers 1 and 2 that the menu's map offers): the
// environment of each layer, with the name of its parchment map.
namespace Start
{
    public static partial class GamePrefabs
    {
        static void RegisterLayers()
        {
            for (int layer = 1; layer <= 2; layer++)
            {
                string name = "Layer" + layer;
                Register("Gameplay/Enviro/" + name, () => MainScene.Prefab(name, go => go.AddComponent<RenderMapTest>().MapNameToSave = name));
            }
        }
    }
}
