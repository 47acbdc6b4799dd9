// Stand-in for the shared SST libraries: the types the repository interfaces name.
namespace SST.ArchitectureBase.IRepositories
{
    public interface IDomainRepository<T>
    {
    }
}

namespace SST.ExtensionMethods.Paging
{
    public class PagingResult<T>
    {
    }
}
