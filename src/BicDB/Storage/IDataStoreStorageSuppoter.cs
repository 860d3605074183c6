/*
 * Adds to the storage operations a way to attach the IDataStoreStorage that performs them.
 */
namespace BicDB.Storage
{
    public interface IDataStoreStorageSuppoter : IStorageSuppoter
    {
        void SetStorage(IDataStoreStorage _storage);
    }
}
