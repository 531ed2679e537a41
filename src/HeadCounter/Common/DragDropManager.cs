/*
 * One static slot, shared across the app, for the data of the drag under way.
 */
namespace ZentaRen.HeadCounter.Common
{
    public static class DragDropManager
    {
        public static object DraggedData { get; set; }
    }
}
