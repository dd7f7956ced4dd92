/*
 * An enemies tab that adds no members to UiCharactersEditorTab.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UiEnemiesEditorTab : UiCharactersEditorTab
{

}
