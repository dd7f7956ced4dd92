// Replacement for the Unity UI Extensions package's IBoxSelectable, in the form this game's editor
// implements it: an object that SelectionBox can mark while the box is dragged over it and select
// when the box is released.
namespace UnityEngine.UI.Extensions
{
    public interface IBoxSelectable
    {
        /// <summary>Where the object is; its position on screen decides whether the box holds it.</summary>
        Transform transform { get; }

        /// <summary>Marked as inside the box being dragged.</summary>
        bool preSelected { get; set; }

        bool IsSelected { get; set; }
    }
}
