/*
 * Exposes internals to BicDB.EditorTest; declares one call that drops listeners and bindings.
 */
[assembly: System.Runtime.CompilerServices.InternalsVisibleToAttribute("BicDB.EditorTest")]
namespace BicDB
{
    public interface IBindRmover
    {
        void ClearNotifyAndBinding();
    }
}
