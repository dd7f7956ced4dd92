/*
 * Holds a workshop's recipe list and work point reference; it has no methods.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class Workshoop : MonoBehaviour
{
    public List<ItemRecipe> Recipes = new List<ItemRecipe>();
    public IInteractiveObject WorkPoint;
    private Button _workshopButton;
}
