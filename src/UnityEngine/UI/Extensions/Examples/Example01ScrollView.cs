/*
 * Connects a FancyScrollView of Example01CellDto to a ScrollPositionController. Position updates
 * are forwarded to UpdatePosition, and UpdateData sets the data count before redrawing the cells.
 */
using UnityEngine;

namespace UnityEngine.UI.Extensions.Examples
{
    public class Example01ScrollView : FancyScrollView<Example01CellDto>
    {
        [SerializeField]
        ScrollPositionController scrollPositionController;

        /// <summary>
        /// Declared with new, so it hides the base Awake and has to call it directly.
        /// </summary>
        new void Awake()
        {
            base.Awake();
            scrollPositionController.OnUpdatePosition.AddListener(UpdatePosition);
        }

        public void UpdateData(System.Collections.Generic.List<Example01CellDto> data)
        {
            cellData = data;
            scrollPositionController.SetDataCount(cellData.Count);
            UpdateContents();
        }
    }
}
