/*
 * Dirty-flag and save contract that each data interface here extends.
 */
namespace ZentaRen.HeadCounter.Data
{
    public interface IPersistable
    {
        bool IsDirty { get; }
        bool IsClean { get; }

        void SetClean();
        void SetDirty();
        void Save();
    }
}
