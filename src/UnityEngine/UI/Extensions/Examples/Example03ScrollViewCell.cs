using UnityEngine;
using UnityEngine.UI;

namespace UnityEngine.UI.Extensions.Examples
{
    /// <summary>
    /// One card of Example03ScrollView: shows the message, tints the selected card and grows the
    /// card in the middle of the view.
    /// </summary>
    public class Example03ScrollViewCell : FancyScrollViewCell<Example03CellDto, Example03ScrollViewContext>
    {
        [SerializeField]
        Text message;
        [SerializeField]
        Image image;
        [SerializeField]
        Button button;

        static readonly Color SelectedColor = new Color(0.9f, 0.6f, 0.2f);
        static readonly Color NormalColor = Color.white;

        Example03ScrollViewContext context;

        void Start()
        {
            button.onClick.AddListener(OnPressedCell);
        }

        public override void SetContext(Example03ScrollViewContext context)
        {
            this.context = context;
        }

        public override void UpdateContent(Example03CellDto itemData)
        {
            message.text = itemData.Message;

            if (context != null)
            {
                image.color = context.SelectedIndex == DataIndex ? SelectedColor : NormalColor;
            }
        }

        /// <summary>
        /// 0 puts the card at the left edge of the container, 1 at the right. The card is full
        /// size at 0.5 and half size at either edge.
        /// </summary>
        public override void UpdatePosition(float position)
        {
            var container = transform.parent as RectTransform;
            float width = container != null ? container.rect.width : 0f;
            ((RectTransform)transform).anchoredPosition = new Vector2((position - 0.5f) * width, 0f);
            float scale = Mathf.Lerp(1f, 0.5f, Mathf.Abs(position - 0.5f) * 2f);
            transform.localScale = new Vector3(scale, scale, 1f);
        }

        void OnPressedCell()
        {
            if (context != null)
            {
                context.OnPressedCell(this);
            }
        }
    }
}
