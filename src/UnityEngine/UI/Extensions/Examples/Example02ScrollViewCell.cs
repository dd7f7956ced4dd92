/*
 * Draws one row of the vertical example list. UpdateContent writes the message and takes the tint
 * from the shared context's selection, UpdatePosition places the row by its scroll position, and a
 * button press goes back to the scroll view through the context.
 */
using UnityEngine;
using UnityEngine.UI;

namespace UnityEngine.UI.Extensions.Examples
{
    /// <summary>
    /// One row of Example02ScrollView: shows the message and tints the selected row.
    /// </summary>
    public class Example02ScrollViewCell : FancyScrollViewCell<Example02CellDto, Example02ScrollViewContext>
    {
        [SerializeField]
        Text message;
        [SerializeField]
        Image image;
        [SerializeField]
        Button button;

        /// <summary>
        /// The selected row is orange and every other row is white.
        /// </summary>
        static readonly Color SelectedColor = new Color(0.9f, 0.6f, 0.2f);
        static readonly Color NormalColor = Color.white;

        Example02ScrollViewContext context;

        void Start()
        {
            button.onClick.AddListener(OnPressedCell);
        }

        public override void SetContext(Example02ScrollViewContext context)
        {
            this.context = context;
        }

        public override void UpdateContent(Example02CellDto itemData)
        {
            message.text = itemData.Message;

            if (context != null)
            {
                // The tint is worked out again each time content is set, so a row that loses the
                // selection turns white again.
                image.color = context.SelectedIndex == DataIndex ? SelectedColor : NormalColor;
            }
        }

        /// <summary>
        /// 0 puts the row at the top of the container, 0.5 in the middle, 1 at the bottom.
        /// </summary>
        public override void UpdatePosition(float position)
        {
            var container = transform.parent as RectTransform;
            // Without a RectTransform parent the height is 0, and every row sits at y 0. With a
            // height of 400, position 0.25 gives y = (0.5 − 0.25) × 400 = 100.
            float height = container != null ? container.rect.height : 0f;
            ((RectTransform)transform).anchoredPosition = new Vector2(0f, (0.5f - position) * height);
        }

        void OnPressedCell()
        {
            // A press before SetContext has supplied a context does nothing.
            if (context != null)
            {
                context.OnPressedCell(this);
            }
        }
    }
}
