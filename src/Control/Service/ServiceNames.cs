/*
 * Holds three service name strings in public static fields that any code can reassign at runtime.
 */
namespace MSLib.Control.Service
{
    public static class ServiceNames
    {
        public static string MasterServiceName = "RSMasterService";
        public static string StorageServiceName = "RSStorageService";
        public static string WatchDogServiceName = "RSWatchDogService";
    }
}
