/*
 * Shows one character's name and avatar and reports its toggle changes to the manager, along with
 * itself so the manager can read Id.
 */
using UnityEngine;
using UnityEngine.UI;

public class UiCharacterSelectionPreview : MonoBehaviour
{
    public Text NameText;
    public Image AvatarImage;
    public Toggle Toggle;
    public uint Id { get; private set; }

    public void Initialize(CharacterData characterData, UiCharacterSelectionManager manager)
    {
        Id = characterData.Id;
        NameText.text = characterData.Name;
        AvatarImage.sprite = characterData.Avatar;

        // Clears the old listeners so that calling Initialize again does not report each change
        // twice.
        Toggle.onValueChanged.RemoveAllListeners();
        Toggle.onValueChanged.AddListener((x) =>
        {
            manager.OnToggleStateChanged(x, this);
        });
    }
}
