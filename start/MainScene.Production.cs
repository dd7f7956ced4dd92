// The scene SiegeMainScene: what the production windows hold beyond what the wiring guesses (crafting, the
// dryer and the tar kiln; the well, the rat trap, the pantry and the pigsty): the buttons whose clicks the
// editor's persistent listeners route to methods with other names or with arguments, and the inspector's
// "open the common inventory beside it" switches.
using System.Linq;
using System.Reflection;
using Elvivia.Windows;
using UnityEngine;
using UnityEngine.UI;

namespace Start
{
    public static partial class MainScene
    {
        /// <summary>
        /// Names the rows that the game fills at run time after what each one shows (a recipe after its output, an
        /// ingredient after the chosen item, an alternative after its item, an animal's row after the animal's name),
        /// so that a typed line can point at one; the game never reads these names. (Item slots: NamedAfterItem.)
        /// </summary>
        public sealed class NamedAfterContent : MonoBehaviour
        {
            void LateUpdate()
            {
                foreach (Transform child in transform)
                {
                    string name = NameFor(child);
                    if (name != null && child.name != name) child.name = name;
                }
            }

            static string NameFor(Transform t)
            {
                var animal = t.GetComponent<UiAnimalInfo>();
                if (animal != null) return ((TMPro.TextMeshProUGUI)Private(animal, "_animalNameText")).text;
                int id = ItemId(t);
                return id == int.MinValue ? null : ItemName(id);
            }

            static string ItemName(int id)
            {
                Item item = id < 0 ? null : StaticTagFinder.ItemDatabase.GetItemRefByItemID(id);
                return item == null ? "Empty" : LanguageManager.Translate(item.Name);
            }

            static int ItemId(Transform t)
            {
                var recipe = t.GetComponent<UiWorkshopRecipe>();
                if (recipe != null)
                {
                    var data = (RecipeData)Private(recipe, "_recipeData");
                    return data == null || data.Output.Count == 0 ? int.MinValue : data.Output[0].Id;
                }
                var ingredient = t.GetComponent<UiCraftingIngredient>();
                if (ingredient != null) return ingredient.SelectedIngredientId;
                var alternative = t.GetComponent<UiIngredientSelectButton>();
                if (alternative != null)
                {
                    var item = (Item)Private(alternative, "_item");
                    return item == null ? int.MinValue : item.Id;
                }
                return int.MinValue;
            }
        }

        static object Private(object o, string field)
        {
            for (System.Type t = o.GetType(); t != null; t = t.BaseType)
            {
                FieldInfo f = t.GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
                if (f != null) return f.GetValue(o);
            }
            throw new System.MissingFieldException(o.GetType().Name, field);
        }

        static void Production()
        {
            CraftingWindow();
            PassiveCraftingWindow();
            WaterWindow();
            RatTrapWindow();
            PenWindow();
        }

        /// <summary>A window or panel on the canvas, shown or hidden.</summary>
        static T InCanvas<T>() where T : Component { return UiManager.Instance.GetComponentInChildren<T>(true); }

        /// <summary>The dryer's stop window: its stop button ends the drying and hands out what is inside.</summary>
        static void PassiveCraftingWindow()
        {
            UiWindowBreakPassiveCrafting window = InCanvas<UiWindowBreakPassiveCrafting>();
            window.StopButton.onClick.AddListener(window.StopCraftingClick);
        }

        /// <summary>The well's window opens beside the common inventory; its take-all button takes the water.</summary>
        static void WaterWindow()
        {
            UiWindowWaterSource window = InCanvas<UiWindowWaterSource>();
            window.OpenCommonInventory = true;
            window.TakeAllButton.onClick.AddListener(window.TakeAll);
            window.gameObject.AddComponent<NamedAfterItem>();
        }

        /// <summary>The rat trap's window opens beside the common inventory, from which the bait is put in.</summary>
        static void RatTrapWindow()
        {
            UiWindowRatTrap window = InCanvas<UiWindowRatTrap>();
            window.OpenCommonInventory = true;
            window.gameObject.AddComponent<NamedAfterItem>();
        }

        /// <summary>
        /// The pen's window (MainScene.Inventory.cs), opened beside the common inventory, its panel holding the rest: its
        /// feed button feeds what was put in, its close button asks before leaving food unfed; each animal's row has a
        /// button to slaughter it; the arrows (shown when the pen holds more animals than its three rows) turn the rows by one.
        /// </summary>
        static void PenWindow()
        {
            UiAnimalBuilding pen = InCanvas<UiAnimalBuilding>();
            pen.OpenCommonInventory = true;
            ((Button)Private(pen, "_feedButton")).onClick.AddListener(pen.AddFood);
            Make.Button(pen.transform, "CloseButton", pen.TryHidePanel);
            pen.gameObject.AddComponent<NamedAfterItem>();
            ((Transform)Private(pen, "_animalInfosHolder")).gameObject.AddComponent<NamedAfterContent>();
            UiAnimalInfo info = (UiAnimalInfo)Private(pen, "_animalInfoPrefab");
            PersistentCall.Add(Make.Button(info.transform, "KillButton", null), "onClick", info, "KillButtonClick");
            ArrowButton((GameObject)Private(pen, "_arrowUp")).onClick.AddListener(() => pen.ChangeAnimalPanel(false));
            ArrowButton((GameObject)Private(pen, "_arrowDown")).onClick.AddListener(() => pen.ChangeAnimalPanel(true));
            Transform panel = ((GameObject)Private(pen, "_panel")).transform;
            foreach (Transform child in pen.transform.Cast<Transform>().Where(c => c != panel).ToArray()) child.SetParent(panel, false);
        }

        /// <summary>An arrow's image made a button.</summary>
        static Button ArrowButton(GameObject arrow)
        {
            Button button = arrow.AddComponent<Button>();
            Dress(button);
            return button;
        }

        /// <summary>
        /// The crafting window: the craft button applies the chosen recipe, the output's plus and minus change the
        /// amount by one; an ingredient's arrow opens and closes its alternatives, an alternative in stock is picked by
        /// its button (one short of stock shows a disabled button instead).
        /// </summary>
        static void CraftingWindow()
        {
            UiWindowCraftingObject window = InCanvas<UiWindowCraftingObject>();
            window.CraftButton.onClick.AddListener(window.ApplyClicked);
            window.UiWorkshopOutput.AddButton.onClick.AddListener(() => window.AddQuantity(1));
            window.UiWorkshopOutput.DecrementButton.onClick.AddListener(() => window.AddQuantity(-1));
            window.RecipesHolder.gameObject.AddComponent<NamedAfterContent>();
            window.IngredientSlotsHolder.gameObject.AddComponent<NamedAfterContent>();

            UiCraftingIngredient ingredient = window.UiIngredientPrefab;
            PersistentCall.Add(ingredient.ExpandButton, "onClick", ingredient, "ChangeIngredinentClick");
            PersistentCall.Add(ingredient.CollapseButton, "onClick", ingredient, "ChangeIngredinentClick");
            UiCraftingIngredientSelector selector = ingredient.UiIngredientSelector;
            selector.IngredientsHolder.gameObject.AddComponent<NamedAfterContent>();
            UiIngredientSelectButton alternative = selector.UiIngredientSelectButtonPrefab;
            PersistentCall.Add(alternative.EnabledButton, "onClick", alternative, "SelectIngredientClick");
        }
    }
}
