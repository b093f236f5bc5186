// Stand-in for the maker's shared library Calroren.Common (not published): the one container the
// program registers its services in and resolves them from.
using SimpleInjector;

namespace Calroren.Common
{
    public static class SampleInjectorContainerManager
    {
        public static Container Container { get; } = new Container();
    }
}
