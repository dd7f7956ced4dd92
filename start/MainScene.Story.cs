// The scene SiegeMainScene: what the story (text events, trade, tasks, tutorials, HUD feedback) needs beyond
// the wiring's guesses: the task list on the canvas, the trade window's inventories and drop areas, the game menu's
// tutorial buttons, the buttons of the finished-tutorials list and its close button, the tutorial's page and the economy
// summary's tabs inside their windows, with the recipes' replaceable ingredients that show their replacements.
using TMPro;
using UnityEngine;

namespace Start
{
    public static partial class MainScene
    {
        /// <summary>Builds the story's scene content after the wiring.</summary>
        static void StoryContents()
        {
            Transform canvas = UiManager.Instance.Canvas.transform;

            // The task list is a HUD panel of the main canvas.
            TodoManager todo = Object.FindObjectOfType<TodoManager>();
            GameObject guessed = todo.UiWindow.gameObject;
            todo.UiWindow = Wire(Make.Child<UiTodoWindowController>(canvas, "UiTodoWindow"));
            Object.DestroyImmediate(guessed);

            // The trade window: the two offers are the trade's own containers, and each area takes the items dropped on it.
            UiWindowTrade trade = Object.FindObjectOfType<UiWindowTrade>();
            trade.PlayerOfferUnlimitedInventory.Inventory.ItemPlace = ItemContainer.TradePlayerOffer;
            trade.PlayerOfferUnlimitedInventory.Inventory.Slots = 12;
            trade.TraderOfferUnlimitedInventory.Inventory.ItemPlace = ItemContainer.TraderOffer;
            trade.TraderOfferUnlimitedInventory.Inventory.Slots = 12;
            DropPlace(trade.PlayerBackpackSlotsHolder, ItemContainer.Backpack);
            DropPlace(trade.PlayerOfferSlotsHolder, ItemContainer.TradePlayerOffer);
            DropPlace(trade.TraderOfferSlotsHolder, ItemContainer.TraderOffer);
            DropPlace(trade.TraderStackSlotsHolder, ItemContainer.TraderStack);
            trade.gameObject.AddComponent<NamedAfterItem>();
            // The offers' and the stock's slots carry the tag by which the input controller knows the pointer is over a slot.
            trade.UnlimitedSlotPrefab.gameObject.tag = "UiInventorySlot";

            // The game menu lists the finished tutorials and resets them; each listed tutorial opens again on a click, and the
            // list closes with its button.
            UiWindowGameMenu menu = Object.FindObjectOfType<UiWindowGameMenu>();
            Make.Button(menu.transform, "DoneTutorials", menu.DoneTutorialsClick);
            Make.Button(menu.transform, "ResetTutorials", menu.ResetTutorialClicked);
            UiWindowDoneTutorials done = Object.FindObjectOfType<UiWindowDoneTutorials>();
            done.SingleButtonRef = DoneTutorialButton();
            Make.Button(done.transform, "HideWindowButton", done.HideWindowClick);

            // The tutorial's page (its texts, picture and the buttons that turn it) lies in its panel, hidden with it when no
            // tutorial runs.
            UiTutorial tutorial = Object.FindObjectOfType<UiTutorial>();
            foreach (Component part in new Component[] { tutorial.Header, tutorial.Content, tutorial.Image, tutorial.ContinueButton, tutorial.BackButton })
                part.transform.SetParent(tutorial.Panel.transform, false);

            // The economy summary's tabs and panels lie in its window, hidden with it; the HUD button that opens it stays out.
            UiWindowEconomySummary economy = Object.FindObjectOfType<UiWindowEconomySummary>();
            foreach (Component part in new Component[] { economy.WarehousesPanel, economy.ItemsPanel, economy.RecipesPanel, economy.WarehousesTab, economy.ItemsTab, economy.RecipesTab })
                part.transform.SetParent(economy.Window.transform, false);
            // An ingredient of the recipes tab that can be replaced (one of a lootpack's items) shows the others in its
            // recipe's row and hides them again.
            UiEconomySummaryCraftingSingleItem ingredient = economy.RecipesPanel.UiEconomySummarySingleCraftingCategoryRef
                .UiEconomySummaryCraftingSingleRecipeRef.UiEconomySummaryCraftingSingleItemRef;
            EngineHost.MakePrefab(() =>
            {
                foreach (GameObject part in new[] { ingredient.ShowReplacementsButton, ingredient.HideReplacementsButton })
                {
                    UnityEngine.UI.Button button = part.AddComponent<UnityEngine.UI.Button>();
                    Dress(button);
                    PersistentCall.Add(button, "onClick", ingredient, "ChangeReplacementsState");
                    part.SetActive(false);
                }
                return ingredient.gameObject;
            });
        }

        static void DropPlace(Transform area, ItemContainer place)
        {
            area.gameObject.AddComponent<TradeDropPlace>().ItemPlace = place;
        }

        /// <summary>A row of the finished-tutorials list: its title and the button that shows the tutorial again.</summary>
        static UiDoneTutorialsSingleTutorialButton DoneTutorialButton()
        {
            GameObject p = Make.UiPrefab("TutorialButton", go =>
            {
                var row = go.AddComponent<UiDoneTutorialsSingleTutorialButton>();
                row.Label = Make.Child<TextMeshProUGUI>(go.transform, "Label");
                EditorPrefabs.CallButton(go.transform, "Button", row, "ShowTutorial");
                FillSerializedDefaults(go, true);
            });
            return p.GetComponent<UiDoneTutorialsSingleTutorialButton>();
        }
    }
}
