/*
 * Loads the base game's data while collecting error and exception log entries, then checks that
 * every data collection is filled and that the story's references connect: layer 0's initial text
 * event exists, and its first node id names one of its own nodes. The log handler is removed in a
 * finally block, so a load that throws still detaches it.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class DataTests
{
    [Fact]
    public void BaseGameDataLoadsEveryPartAndResolvesTheIntroEvent()
    {
        EngineHost.Reset();
        var errors = new List<string>();
        // Only Error and Exception entries are kept, so warnings and plain messages during loading
        // do not fail the empty-errors check.
        Application.LogCallback onLog = (text, stack, type) => { if (type == LogType.Error || type == LogType.Exception) errors.Add(text); };
        Application.logMessageReceived += onLog;
        ModData data;
        try { data = SiegeModSaver.LoadBaseGameData(true); }
        finally { Application.logMessageReceived -= onLog; }

        Assert.Empty(errors);
        Assert.Equal("BaseGame", data.MainModule.ModName);
        Assert.NotEmpty(data.CharactersData);
        Assert.NotEmpty(data.ItemPropertiesData);
        Assert.NotEmpty(data.BuildingsData);
        Assert.NotEmpty(data.PilesData);
        Assert.NotEmpty(data.Lootpacks);
        Assert.NotEmpty(data.InteractivesModule.PlacedInteractivesData);
        Assert.NotEmpty(data.EnemiesModule.EnemiesData);
        Assert.NotEmpty(data.Traders);
        Assert.NotEmpty(data.TextEventTriggers);
        Assert.NotEmpty(data.TodoSystemData.ToDoElements);
        Assert.NotEmpty(data.BastionData.Attacks);
        Assert.NotEmpty(data.AnimalBaseData);
        Assert.NotNull(data.Constants.OutsideGate);
        Assert.NotEmpty(data.GetItemsDataWithTag(ItemContainerTag.CommonInventory));
        // Find returns null when no settings entry has layer 0, and the NotNull check stops the
        // test there before InitialTextEventId is read.
        LayerSettingsData layer0 = data.ModGeneralSettings.LayerSettings.Find(x => x.Layer == 0);
        Assert.NotNull(layer0);
        TextEventBaseData intro = data.TextEventsData.Find(x => x.Id == layer0.InitialTextEventId);
        Assert.NotNull(intro);
        // Reading FirstNodeIds[0] needs at least one first node, so an empty list ends the test
        // with an exception rather than an assertion failure.
        Assert.Contains(intro.Nodes, x => x.Id == intro.FirstNodeIds[0]);

        // The story has an end, a survivor to unlock, and starts with nobody chosen: its survivors join through triggers.
        Assert.Contains(data.TextEventsData, x => x.EndGame);
        Assert.Contains(data.TextEventsData.SelectMany(x => x.Nodes).SelectMany(x => x.NodeConsequences),
            x => x.NodeConsequenceType == NodeConsequenceType.UnlockNGPlusCharacter && x.RewardCharacters.Count > 0);
        Assert.DoesNotContain(data.CharactersData, x => x.IsPlayableAtStart);
        // The meal that key 0 looks for is food; every item's category has a name in the economy summary.
        Assert.Equal(ItemCategory.Food, data.ItemPropertiesData.Single(x => x.Id == SpecialItemsIds.Meal).ItemCategory);
        Assert.DoesNotContain(data.ItemPropertiesData, x => MapDistrictsController.GetTooltipTagForCategory(x.ItemCategory) == string.Empty);
        // The bastion's daily use per defender as the editor keeps it (-100..0).
        Assert.Equal(-1f, data.BastionData.DailyPointsConsumptionPerDefender);
    }
}
