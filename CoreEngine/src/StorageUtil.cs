namespace Core.Engine
{
    using System;
    using System.Collections.Generic;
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
            // StreamReader throws if the file doesn't exist, so callers handle a missing file.
            using (StreamReader sr = new StreamReader(path))
            {
                while (!sr.EndOfStream)
                {
                    string line = sr.ReadLine();
                    if (string.IsNullOrEmpty(line))
                    {
                        // Stops at the first blank line; any lines after it are ignored.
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
            // Overwrites any existing file at this path.
            using (StreamWriter sw = new StreamWriter(path))
            {
                // All settings go on one line, which ReadPersistentSettings passes to Decode.
                sw.WriteLine(settings.Encode());
            }
        }

        /// <summary>
        /// Reads a high score file, one score a line; lines that don't decode are skipped
        /// </summary>
        /// <param name="path">File path</param>
        /// <param name="isLocal">Whether the scores read are local</param>
        /// <param name="userHighscores">Scores by gamer, which the read scores are added to</param>
        public static void ReadHighscoreFileFromStorageContainer(string path, bool isLocal, Dictionary<string, List<T>> userHighscores)
        {
            using (StreamReader sr = new StreamReader(path))
            {
                while (!sr.EndOfStream)
                {
                    T score = new T();
                    if (!score.Decode(sr.ReadLine()))
                    {
                        continue;
                    }

                    score.IsLocal = isLocal;
                    List<T> scores;
                    // Scores are appended, so reading the same file twice adds duplicates.
                    if (!userHighscores.TryGetValue(score.Gamer, out scores))
                    {
                        scores = new List<T>();
                        userHighscores.Add(score.Gamer, scores);
                    }
                    scores.Add(score);
                }
            }
        }

        /// <summary>
        /// This method will save the scores, one a line
        /// </summary>
        /// <param name="path">File Path</param>
        /// <param name="scores">Scores to save</param>
        public static void SaveHighscoreRemoteToFile(string path, List<T> scores)
        {
            // Writes every score given, whether local or remote.
            using (StreamWriter sw = new StreamWriter(path))
            {
                foreach (T score in scores)
                {
                    sw.WriteLine(score.Encode());
                }
            }
        }

        /// <summary>
        /// This method will save the local scores of every gamer, one a line
        /// </summary>
        /// <param name="path">File Path</param>
        /// <param name="userHighscores">Scores by gamer</param>
        public static void SaveLocalHighscoreToFile(string path, Dictionary<string, List<T>> userHighscores)
        {
            using (StreamWriter sw = new StreamWriter(path))
            {
                foreach (List<T> scores in userHighscores.Values)
                {
                    foreach (T score in scores)
                    {
                        // Only local scores are kept, so scores received over the network aren't
                        // saved as this console's own.
                        if (score.IsLocal)
                        {
                            sw.WriteLine(score.Encode());
                        }
                    }
                }
            }
        }

        /// <summary>
        /// This method gets the Storage Device
        /// </summary>
        /// <param name="storageContext">All the context necessary for loading and saving</param>
        public static void SetStorageDevice(StorageContext storageContext)
        {
            // Meant to be called repeatedly: a null AsyncResult means no selection is pending, so
            // a new one can start.
            if (storageContext.AsyncResult == null)
            {
                // While the Guide is showing, nothing starts; a later call tries again.
                if (Guide.IsVisible == false)
                {
                    try
                    {
                        // The log prefix comes from NetworkSessionContext<Highscore>, whatever T
                        // is.
                        Trace.WriteLine(string.Format("{0}: Beginning device selection.", NetworkSessionContext<Highscore>.HostType));
                        storageContext.AsyncResult = Guide.BeginShowStorageDeviceSelector(null, null);

                        // The selector can finish at once; that case is handled now rather than on
                        // the next call.
                        if (storageContext.AsyncResult.CompletedSynchronously)
                        {
                            if (storageContext.AsyncResult.IsCompleted)
                            {
                                try
                                {
                                    // If this throws, StorageDevice keeps whatever value it had
                                    // before.
                                    storageContext.StorageDevice = Guide.EndShowStorageDeviceSelector(storageContext.AsyncResult);
                                }
                                catch (Exception ex)
                                {
                                    Trace.WriteLine(string.Format("{0}: {1}", NetworkSessionContext<Highscore>.HostType, ex.Message));
                                }

                                // Cleared so the next call can start a new selection.
                                storageContext.AsyncResult = null;
                                if (storageContext.StorageDevice == null)
                                {
                                    // No device came back, so FirstUserLoad is cleared.
                                    storageContext.FirstUserLoad = false;
                                }
                            }
                        }
                    }
                    catch (GuideAlreadyVisibleException gExc)
                    {
                        // AsyncResult stays null, so the next call tries again.
                        Trace.WriteLine(string.Format("{0}: {1}", NetworkSessionContext<Highscore>.HostType, gExc.Message));
                    }
                }
            }
            else
            {
                // Not finished yet; checked again on the next call.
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
