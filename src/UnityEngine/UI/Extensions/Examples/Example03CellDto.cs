/*
 * Holds the message text for one cell of the third example scroll view.
 */
namespace UnityEngine.UI.Extensions.Examples
{
    public class Example03CellDto
    {
        public string Message;
    }
}
