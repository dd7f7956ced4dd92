using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class DataTests
{
    [Fact]
    public void BaseGameDataLoadsEveryPartAndResolvesTheIntroEvent()
    {
        EngineHost.Reset();
        var errors = new List<string>();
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
        LayerSettingsData layer0 = data.ModGeneralSettings.LayerSettings.Find(x => x.Layer == 0);
        Assert.NotNull(layer0);
        TextEventBaseData intro = data.TextEventsData.Find(x => x.Id == layer0.InitialTextEventId);
        Assert.NotNull(intro);
        Assert.Contains(intro.Nodes, x => x.Id == intro.FirstNodeIds[0]);
    }
}
