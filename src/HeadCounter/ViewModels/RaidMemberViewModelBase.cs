/*
 * The name shared by raid member view models; only subclasses may set it.
 */
namespace ZentaRen.HeadCounter.ViewModels
{
    public abstract class RaidMemberViewModelBase : ViewModelBase
    {
        public string Name { get; protected set; }
    }
}
