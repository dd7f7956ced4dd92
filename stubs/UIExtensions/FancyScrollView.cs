// Replacement for the Unity UI Extensions package's FancyScrollView: a scroll view that shows a
// list of data items through a few reused cells. A position (in items) picks which items are in
// view; each visible cell gets its item (UpdateContent) and its place in the view as 0..1
// (UpdatePosition). Cells are copies of cellBase made under cellContainer as they are needed.
using System.Collections.Generic;

namespace UnityEngine.UI.Extensions
{
    /// <summary>No shared state between the cells.</summary>
    public sealed class FancyScrollViewNullContext
    {
    }

    public abstract class FancyScrollView<TData, TContext> : MonoBehaviour where TContext : class
    {
        /// <summary>Distance between two neighbouring cells, in the view's 0..1 range.</summary>
        [SerializeField, Range(float.Epsilon, 1f)] protected float cellInterval = 0.2f;

        /// <summary>Where in the 0..1 range the cell of the current position stands.</summary>
        [SerializeField, Range(0f, 1f)] protected float cellOffset = 0.5f;

        /// <summary>The cell to copy; it holds a FancyScrollViewCell.</summary>
        [SerializeField] protected GameObject cellBase;

        [SerializeField] protected Transform cellContainer;

        protected List<TData> cellData = new List<TData>();

        protected TContext context;

        [System.NonSerialized] readonly List<FancyScrollViewCell<TData, TContext>> cells = new List<FancyScrollViewCell<TData, TContext>>();
        [System.NonSerialized] float currentPosition;

        protected virtual void Awake()
        {
            if (cellBase != null) cellBase.SetActive(false);
        }

        /// <summary>Gives the cells a shared state (selection, callbacks).</summary>
        protected void SetContext(TContext context)
        {
            this.context = context;
            foreach (var cell in cells) cell.SetContext(context);
        }

        /// <summary>Shows the data again at the current position.</summary>
        protected void UpdateContents()
        {
            UpdatePosition(currentPosition);
        }

        /// <summary>Scrolls the view so that item <paramref name="position"/> stands at cellOffset.</summary>
        protected void UpdatePosition(float position)
        {
            currentPosition = position;
            int first = Mathf.CeilToInt(position - cellOffset / cellInterval);
            int last = (int)System.Math.Floor(position + (1f - cellOffset) / cellInterval);
            first = Mathf.Max(first, 0);
            last = Mathf.Min(last, cellData.Count - 1);
            int visible = Mathf.Max(0, last - first + 1);

            while (cells.Count < visible)
            {
                var cell = CreateCell();
                if (cell == null) break;
                cells.Add(cell);
            }

            for (int i = 0; i < cells.Count; i++)
            {
                var cell = cells[i];
                int index = first + i;
                if (i >= visible)
                {
                    cell.SetVisible(false);
                    continue;
                }
                cell.SetVisible(true);
                cell.DataIndex = index;
                cell.UpdateContent(cellData[index]);
                cell.UpdatePosition((index - position) * cellInterval + cellOffset);
            }
        }

        FancyScrollViewCell<TData, TContext> CreateCell()
        {
            if (cellBase == null) return null;
            GameObject go = Instantiate(cellBase, cellContainer != null ? cellContainer : transform);
            go.SetActive(true);
            var cell = go.GetComponent<FancyScrollViewCell<TData, TContext>>();
            if (cell != null) cell.SetContext(context);
            return cell;
        }
    }

    public abstract class FancyScrollView<TData> : FancyScrollView<TData, FancyScrollViewNullContext>
    {
    }
}
