namespace Core.Engine
{
    using System;
    using Microsoft.Xna.Framework.GamerServices;
    using Core.Types;
    using System.IO;
    using System.Diagnostics;

    /// <summary>
    /// This Type manages saving and loading persistent storage on all devices
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public class StorageUtil<T> where T : IStorableHighscore, new()
    {
        #region Public Methods
        /// <summary>
        /// Reads the Persistent State
        /// </summary>
        /// <param name="path">File path</param>
        /// <param name="settings">Settings Class</param>
        public static void ReadPersistentSettings(string path, PersistentSettings settings)
        {
            using (StreamReader sr = new StreamReader(path))
            {
                while (!sr.EndOfStream)
                {
                    string line = sr.ReadLine();
                    if (string.IsNullOrEmpty(line))
                    {
                        break;
                    }

                    settings.Decode(line);
                }
            }
        }

        /// <summary>
        /// This method will save the persistent state
        /// </summary>
        /// <param name="path">File Path</param>
        /// <param name="settings">Settings Class</param>
        public static void WritePersistentSettings(string path, PersistentSettings settings)
        {
            using (StreamWriter sw = new StreamWriter(path))
            {
                sw.WriteLine(settings.Encode());
            }
        }

        /// <summary>
        /// This method gets the Storage Device
        /// </summary>
        /// <param name="storageContext">All the context necessary for loading and saving</param>
        public static void SetStorageDevice(StorageContext storageContext)
        {
            if (storageContext.AsyncResult == null)
            {
                if (Guide.IsVisible == false)
                {
                    try
                    {
                        Trace.WriteLine(string.Format("{0}: Beginning device selection.", NetworkSessionContext<Highscore>.HostType));
                        storageContext.AsyncResult = Guide.BeginShowStorageDeviceSelector(null, null);

                        if (storageContext.AsyncResult.CompletedSynchronously)
                        {
                            if (storageContext.AsyncResult.IsCompleted)
                            {
                                try
                                {
                                    storageContext.StorageDevice = Guide.EndShowStorageDeviceSelector(storageContext.AsyncResult);
                                }
                                catch (Exception ex)
                                {
                                    Trace.WriteLine(string.Format("{0}: {1}", NetworkSessionContext<Highscore>.HostType, ex.Message));
                                }

                                storageContext.AsyncResult = null;
                                if (storageContext.StorageDevice == null)
                                {
                                    storageContext.FirstUserLoad = false;
                                }
                            }
                        }
                    }
                    catch (GuideAlreadyVisibleException gExc)
                    {
                        Trace.WriteLine(string.Format("{0}: {1}", NetworkSessionContext<Highscore>.HostType, gExc.Message));
                    }
                }
            }
            else
            {
                if (storageContext.AsyncResult.IsCompleted)
                {
                    try
                    {
                        storageContext.StorageDevice = Guide.EndShowStorageDeviceSelector(storageContext.AsyncResult);
                    }
                    catch(Exception ex)
                    {
                        Trace.WriteLine(string.Format("{0}: {1}", NetworkSessionContext<Highscore>.HostType, ex.Message));
                    }

                    storageContext.AsyncResult = null;
                    if (storageContext.StorageDevice == null)
                    {
                        storageContext.FirstUserLoad = false;
                    }
                }
            }
        }
        #endregion
    }
}
