using System.Collections.Generic;
using UnityEngine;

namespace UnityEngine.UI.Extensions.Examples
{
    /// <summary>
    /// Horizontal list whose cells share a context: pressing a cell selects it and scrolls to it.
    /// </summary>
    public class Example03ScrollView : FancyScrollView<Example03CellDto, Example03ScrollViewContext>
    {
        [SerializeField]
        ScrollPositionController scrollPositionController;

        /// <summary>
        /// new hides the base Awake, so base.Awake is called after the context is set up.
        /// </summary>
        new void Awake()
        {
            scrollPositionController.OnUpdatePosition.AddListener(UpdatePosition);
            SetContext(new Example03ScrollViewContext { OnPressedCell = OnPressedCell });
            base.Awake();
        }

        public void UpdateData(List<Example03CellDto> data)
        {
            cellData = data;
            scrollPositionController.SetDataCount(cellData.Count);
            UpdateContents();
        }

        void OnPressedCell(Example03ScrollViewCell cell)
        {
            // The selection is stored before scrolling, so the redraw shows the new selection.
            context.SelectedIndex = cell.DataIndex;
            scrollPositionController.ScrollTo(cell.DataIndex);
            UpdateContents();
        }
    }
}
