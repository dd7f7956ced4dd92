/*
 * Shared cell state for the second example: a pressed-cell callback and the selected index.
 */
using System;

namespace UnityEngine.UI.Extensions.Examples
{
    public class Example02ScrollViewContext
    {
        public Action<Example02ScrollViewCell> OnPressedCell;
        public int SelectedIndex;
    }
}
