// The scene SiegeMainScene: what building, upgrading, repairing and dismantling use beyond the wired windows.
using UnityEngine;
using UnityEngine.UI;

namespace Start
{
    public static partial class MainScene
    {
        /// <summary>
        /// Names the workstation's building slots after the building each one offers ("BuildingForge"), so that a typed
        /// line can point at one; the game never reads these names.
        /// </summary>
        public sealed class NamedAfterBuilding : MonoBehaviour
        {
            void LateUpdate()
            {
                foreach (UiBuildingSlot slot in GetComponentsInChildren<UiBuildingSlot>())
                {
                    if (slot.WorkshopBuildingData == null) continue;
                    BuildingBaseData data = StaticTagFinder.IODatabase.GetBuildingData(slot.WorkshopBuildingData.Id);
                    string name = data != null ? data.Name : slot.name;
                    if (slot.name != name) slot.name = name;
                }
            }
        }

        /// <summary>Layer 11 (NonCollideWithBuilding): what a building being placed may overlap.</summary>
        const int NonCollideWithBuildingLayer = 11;

        /// <summary>
        /// What building, repairing and clearing use in the scene: the castle's extent lies on the layer that a building
        /// being placed ignores; the workstation's slots are named after their buildings; a cleared obstacle leaves a pile
        /// (the model of the pile a destroyed building leaves); a damaged building's health bar fills as far as its health
        /// and its close button cancels the repair; the dismantle window's button (its field is named UpgradeButton) asks
        /// to dismantle.
        /// </summary>
        static void BuildingContent()
        {
            Object.FindObjectOfType<CastleCollider>().gameObject.layer = NonCollideWithBuildingLayer;
            Object.FindObjectOfType<UiWindowWorkstation>().gameObject.AddComponent<NamedAfterBuilding>();
            Object.FindObjectOfType<InteractiveObjectManager>().PileFromDemolishPrefab = Resources.Load<PileObject>("Gameplay/Piles/Pile7");
            UiRepair repair = UiManager.Instance.UiRepairPrefab;
            repair.UiHealthBar.Bar.type = repair.UiHealthBar.ProgressBar.type = Image.Type.Filled;
            PersistentCall.Add(repair.CloseButton, "onClick", repair, "BreakActionClick");
            UiWindowDismantle dismantle = Object.FindObjectOfType<UiWindowDismantle>();
            dismantle.UpgradeButton.onClick.AddListener(dismantle.DismantleClick);
        }
    }
}
