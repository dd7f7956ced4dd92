/*
 * Replaces a building with its next level: when the next-level building is assigned and the item
 * check passes, Upgrade spawns that building's template object at this object's position and
 * rotation, then destroys the upgrade button and this object.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class BuildUp : MonoBehaviour
{
	public Building NextLevelOfWorkshop;

    public int UpgradingTime = 20;
    public GameObject BuildUpButtonPrefab;
    [HideInInspector]
    public Button BuildUpButton;

    public List<ItemInfo> ItemsForUpgrade;

    void DestroyActiveButton()
    {
        Destroy(BuildUpButton.gameObject);
    }

    public void Upgrade()
    {
        if (NextLevelOfWorkshop != null)
        {
            if (HaveEnoughItems(StaticTagFinder.UnitsManager.SelectedCharacter.Equipment.Backpack))
            {
                Instantiate<TemplateObject>(NextLevelOfWorkshop.AttachedTemplateObject, this.transform.position, this.transform.rotation);
                // BuildUpButton must be set before Upgrade runs, because DestroyActiveButton reads
                // its gameObject without a null check.
                DestroyActiveButton();
                Destroy(this.gameObject);
            }

        }
        else
        {
            Debug.LogError("Nie można rozbudować tego budynku - NextLevelOfWorkshop nie jest wpięty!", this);
        }
    }

    private bool HaveEnoughItems(Inventory inventory)
    {
        return true;
    }
}
