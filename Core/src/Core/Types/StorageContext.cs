/*
 * Collects the storage file names as writable statics, along with per-instance flags, the storage
 * device and a pending async handle for saving and loading.
 */
namespace Core.Types
{
    public class StorageContext
    {
        public static string PersistentSettingsFileName = "settings.dat";
        public static string RemoteScoresFileName = "remote_100808_scores.dat";
        public static string LocalScoresFileName = "local__100808_scores.dat";
        public static string GameSettingsFileName = "user_preferences.dat";
        public static string DebugFileName = "debug_log.txt";
        public static string DeviceName = "Codex Game Data";
        public bool HasReadFile;
        /// <summary>
        /// Only this flag starts true; the other flags start false, and the device and async handle
        /// start null.
        /// </summary>
        public bool FirstUserLoad = true;
        public bool DataReadyForSave;
        public Microsoft.Xna.Framework.Storage.StorageDevice StorageDevice = null;
        public System.IAsyncResult AsyncResult = null;
        public bool ClearOne;
        public string TitleName;
    }
}
