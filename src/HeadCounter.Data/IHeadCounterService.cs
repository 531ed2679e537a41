/*
 * Contract for saving all data stores together and tracking unsaved changes.
 */
namespace ZentaRen.HeadCounter.Data
{
    public interface IHeadCounterService
    {
        void Initialise();
        void Save();

        bool IsDirty { get; }
        bool IsClean { get; }

        void SetDirty();
        void SetClean();
    }
}
