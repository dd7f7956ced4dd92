// Replacement for the Unity UI Extensions package's FancyScrollViewCell: one reused cell of a
// FancyScrollView; the view tells it which data item it shows and where in the view it stands.
namespace UnityEngine.UI.Extensions
{
    public abstract class FancyScrollViewCell<TData, TContext> : MonoBehaviour where TContext : class
    {
        /// <summary>Index of the data item the cell shows.</summary>
        public int DataIndex { get; set; }

        public virtual void SetContext(TContext context) { }

        /// <summary>Shows <paramref name="itemData"/>.</summary>
        public abstract void UpdateContent(TData itemData);

        /// <summary>Places the cell at <paramref name="position"/> in the view (0 one end, 1 the other).</summary>
        public abstract void UpdatePosition(float position);

        public virtual void SetVisible(bool visible)
        {
            gameObject.SetActive(visible);
        }
    }

    public abstract class FancyScrollViewCell<TData> : FancyScrollViewCell<TData, FancyScrollViewNullContext>
    {
    }
}
