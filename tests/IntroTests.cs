using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class IntroTests
{
    [Fact]
    public void IntroConsequencesChangeTheNewGameDataNotALiveGame()
    {
        EngineHost.Reset();
        new GameObject("SceneLoader").AddComponent<SceneLoader>();
        new GameObject("IntroController").AddComponent<IntroController>();
        IntroController intro = StaticTagFinder.IntroController;
        var hunter = new CharacterBaseData { Id = 2, Fatigue = 50 };
        intro.GameData = new ModData { CharactersData = new List<CharacterBaseData> { hunter } };
        intro.GameData.ItemsData = new List<ItemsModData> { new ItemsModData { ContainerTag = ItemContainerTag.CommonInventory } };
        var consequences = new List<NodeConsequence>
        {
            new NodeConsequence(NodeConsequenceType.AddItems) { Items = { new ItemInfo { Id = 402, Amount = 3 } } },
            new NodeConsequence(NodeConsequenceType.RemoveItems) { Items = { new ItemInfo { Id = 101, Amount = 1 } } },
            new NodeConsequence(NodeConsequenceType.ModifyStatistics)
            {
                StatisticsChange =
                {
                    new CharacterStatisticChange { CharacterId = 2, ActiveCharacter = false, StatisticsToChange = { new Statistic { Name = BaseStats.Fatigue, Quantity = -10 } } },
                    new CharacterStatisticChange { CharacterId = 9, ActiveCharacter = false, StatisticsToChange = { new Statistic { Name = BaseStats.Fatigue, Quantity = -10 } } }
                }
            }
        };

        IntroController.IsIntro = true;
        try
        {
            TextEventConsequencesResolver.ResolveConsequences(null, new RootNode(), consequences);
        }
        finally
        {
            IntroController.IsIntro = false;
        }

        RandomValue added = intro.GameData.GetItemsContainerWithTag(ItemContainerTag.CommonInventory).Items.Find(x => x.Id == 402);
        Assert.Equal(3, added.Min);
        Assert.Equal(3, added.Max);
        Assert.Contains(intro.ItemsToRemoveOnStart, x => x.Id == 101 && x.Amount == 1);
        Assert.Equal(40, hunter.Fatigue);
    }
}
