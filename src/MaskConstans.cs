/*
 * Turns hand-written layer bit masks into int layer-mask values. The private Layer enum spells
 * each mask as OR-ed bits, where bit n stands for Unity layer n. Each public static readonly field
 * converts one member with Convert.ToInt32 when the class is first used. UnityLayer names the
 * layer at each bit and is the key for reading those masks.
 */
using UnityEngine;
using System;

public static class MaskConstans
{
    /// <summary>
    /// Static readonly rather than const because Convert.ToInt32 runs at run time. The result is
    /// the enum's underlying int, e.g. IgnoreRaycast gives 4.
    /// </summary>
    public static readonly int IgnoreRaycast = Convert.ToInt32(Layer.IgnoreRaycast);
    public static readonly int CharactersClickOn = Convert.ToInt32(Layer.CharactersClickOn);
    public static readonly int NoEnemies = Convert.ToInt32(Layer.NoEnemies);
    public static readonly int OnlyEnemies = Convert.ToInt32(Layer.OnlyEnemies);
    public static readonly int OnlyBuildings = Convert.ToInt32(Layer.OnlyBuildings);
    public static readonly int BuildingColliders = Convert.ToInt32(Layer.BuildingColliders);
    public static readonly int BuildingController = Convert.ToInt32(Layer.BuildingController);
    public static readonly int EditorMove = Convert.ToInt32(Layer.EditorMove);
    public static readonly int NoCharacters = Convert.ToInt32(Layer.NoCharacters);
    public static readonly int Animals = Convert.ToInt32(Layer.Animals);
    public static readonly int TerrainAllModelsAndPeople = Convert.ToInt32(Layer.TerrainAllModelsAndPeople);
    public static readonly int TerrainAndModels = Convert.ToInt32(Layer.TerrainAndModels);
    public static readonly int Terrain = Convert.ToInt32(Layer.Terrain);
    public static readonly int EnemySearchpoints = Convert.ToInt32(Layer.EnemySearchpoints);
    public static readonly int EnemyAndAnimals = Convert.ToInt32(Layer.EnemyAndAnimals);
    public static readonly int TrebuchetTargets = Convert.ToInt32(Layer.TrebuchetTargets);
    public static readonly int BastionBuildingArrowTargets = Convert.ToInt32(Layer.BastionBuildingArrowTargets);
    public static readonly int BastionArrowsTargets = Convert.ToInt32(Layer.BastionArrowsTargets);
    public static readonly int EnviroArrowsTargets = Convert.ToInt32(Layer.EnviroArrowsTargets);
    public static readonly int ArrowsAllTargets = Convert.ToInt32(Layer.ArrowsAllTargets);

    [Flags]
    private enum UnityLayer
    {
        Default = 1 << 0,
        TransparentFX = 1 << 1,
        IgnoreRaycast = 1 << 2,
        Water = 1 << 4,
        UI = 1 << 5,
        navcube = 1 << 8,
        Playground = 1 << 9,
        unclickable = 1 << 10,
        NonCollideWithBuilding = 1 << 11,
        EnemyAnimals = 1 << 12,
        Gate = 1 << 13,
        Terrain = 1 << 14,
        IndestructableModels = 1 << 15,
        People = 1 << 16,
        CastleEntrance = 1 << 17,
        NoiseCircle = 1 << 18,
        Animals = 1 << 19,
        EditorObject = 1 << 20,
        NavcubeVisibleEditor = 1 << 21,
        DestroyableBuildings = 1 << 22,
        EnemysDestroyableFinder = 1 << 23,
        EnemySearchPoints = 1 << 24,
        ClickOnPeople = 1 << 25,
        TemplateBuilding = 1 << 26,
    }

	[Flags]
	private enum Layer
	{
		IgnoreRaycast = 1 << 2, // 4 
		CharactersClickOn = 1 << 25, //1 << 25 == 33554432
		/// <summary>
		/// Leaves out bit 12 (EnemyAnimals), along with IgnoreRaycast, navcube, Playground,
		/// unclickable, NonCollideWithBuilding, CastleEntrance, NoiseCircle and
		/// DestroyableBuildings.
		/// </summary>
		NoEnemies = 1 | 1 << 1 | 1 << 4 | 1 << 5 | 1 << 13 | 1 << 14 | 1 << 15 | 1 << 16 | 1 << 19 | 1 << 20 | 1 << 21 | 1 << 23 | 1 << 24 | 1 << 25 | 1 << 26, //SHould be no enemies, because they dont need it to drop item, for random rescue they should be used
		/// <summary>
		/// Bit 12 is EnemyAnimals in UnityLayer.
		/// </summary>
		OnlyEnemies = 1 << 12,
		/// <summary>
		/// IndestructableModels (15) and EnemysDestroyableFinder (23).
		/// </summary>
		OnlyBuildings = 1 << 15 | 1 << 23,
		BuildingColliders = 1 | 1 << 1 | 1 << 4 | 1 << 8 | 1 << 12 | 1 << 13 | 1 << 15 | 1 << 16 | 1 << 19 | 1 << 26, //used for collecting cobble from building to repair wall
		/// <summary>
		/// Water, UI, Terrain, NavcubeVisibleEditor, EnemysDestroyableFinder, ClickOnPeople and
		/// TemplateBuilding.
		/// </summary>
		BuildingController = 1 << 4 | 1 << 5 | 1 << 14 | 1 << 21 | 1 << 23 | 1 << 25 | 1 << 26,
		/// <summary>
		/// Equals BuildingController without UI (5) and ClickOnPeople (25).
		/// </summary>
		EditorMove = 1 << 4 | 1 << 14 | 1 << 21 | 1 << 23 | 1 << 26, //To ray
		NoCharacters = 1 << 1 | 1 << 4 | 1 << 5 | 1 << 12 | 1 << 13 | 1 << 14 | 1 << 15 | 1 << 23 | 1 << 24 | 1 << 26, //rat spawner
		Animals = 1 << 19,
		/// <summary>
		/// Gate, Terrain, IndestructableModels and People.
		/// </summary>
		TerrainAllModelsAndPeople = 1 << 13 | 1 << 14 | 1 << 15 | 1 << 16, //enemy stairs climber
		TerrainAndModels = 1 << 14 | 1 << 15, //searching enemies
		Terrain = 1 << 14, //trebuchets and DroppingDown
		EnemySearchpoints = 1 << 24,





		/// <summary>
		/// EnemyAnimals, Animals, EditorObject and NavcubeVisibleEditor.
		/// </summary>
		EnemyAndAnimals = 1 << 12 | 1 << 19 | 1 << 20 | 1 << 21,
		/// <summary>
		/// The complement drops TransparentFX, IgnoreRaycast, UI, unclickable, CastleEntrance,
		/// NoiseCircle and ClickOnPeople and sets every other bit. That includes the unnamed layers
		/// and bit 31, so the int is negative.
		/// </summary>
		TrebuchetTargets = ~(1 << 1 | 1 << 2 | 1 << 5 | 1 << 10 | 1 << 17 | 1 << 18 | 1 << 25),

		/// <summary>
		/// Water, Terrain, People and ClickOnPeople.
		/// </summary>
		BastionArrowsTargets = 1 << 4 | 1 << 14 | 1 << 16 | 1 << 25,

		EnviroArrowsTargets = 1 << 15 | 1 << 19, //Should not be in bastion arrow targets
		/// <summary>
		/// Exactly BastionArrowsTargets OR EnviroArrowsTargets: bits 4, 14, 16 and 25, plus 15 and
		/// 19.
		/// </summary>
		ArrowsAllTargets = 1 << 4 | 1 << 14 | 1 << 15 | 1 << 16 | 1 << 19 | 1 << 25, //No gate
		/// <summary>
		/// Bit 22 is DestroyableBuildings.
		/// </summary>
		BastionBuildingArrowTargets = 1 << 22 //Only infastructure
	}
}
