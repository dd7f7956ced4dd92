using System.Collections.Generic;
using UnityEngine;

namespace UnityEngine.UI.Extensions.Examples
{
    /// <summary>
    /// Vertical list whose cells share a context: pressing a cell selects it and scrolls to it.
    /// </summary>
    public class Example02ScrollView : FancyScrollView<Example02CellDto, Example02ScrollViewContext>
    {
        [SerializeField]
        ScrollPositionController scrollPositionController;

        /// <summary>
        /// new hides the base Awake, so base.Awake is called after the context is set up.
        /// </summary>
        new void Awake()
        {
            scrollPositionController.OnUpdatePosition.AddListener(UpdatePosition);
            SetContext(new Example02ScrollViewContext { OnPressedCell = OnPressedCell });
            base.Awake();
        }

        public void UpdateData(List<Example02CellDto> data)
        {
            cellData = data;
            scrollPositionController.SetDataCount(cellData.Count);
            UpdateContents();
        }

        void OnPressedCell(Example02ScrollViewCell cell)
        {
            // The selection is stored before scrolling, so the redraw shows the new selection.
            context.SelectedIndex = cell.DataIndex;
            scrollPositionController.ScrollTo(cell.DataIndex);
            UpdateContents();
        }
    }
}
