// Stand-in for the XNA Framework 3.1 (Microsoft.Xna.Framework.Storage): the storage device is the folder SavedGames in the working directory.
using System;
using System.IO;
using System.Threading;

namespace Microsoft.Xna.Framework.Storage
{
    public sealed class StorageDevice
    {
        private readonly string folder;

        internal StorageDevice(string folder)
        {
            this.folder = folder;
        }

        /// <summary>
        /// This stub always reports a connected device, unlike XNA, where IsConnected turns false
        /// once the device is removed.
        /// </summary>
        public bool IsConnected { get { return true; } }

        public StorageContainer OpenContainer(string titleName)
        {
            string path = System.IO.Path.Combine(folder, titleName);
            Directory.CreateDirectory(path);
            return new StorageContainer(path);
        }
    }

    public sealed class StorageContainer : IDisposable
    {
        internal StorageContainer(string path)
        {
            Path = path;
        }

        public string Path { get; private set; }

        /// <summary>
        /// Disposing does nothing in this stub, while XNA commits the container's file changes to
        /// the device on Dispose.
        /// </summary>
        public void Dispose() { }
    }
}

namespace Microsoft.Xna.Framework
{
    /// <summary>
    /// An asynchronous operation of the stand-in, complete when it begins.
    /// </summary>
    internal sealed class CompletedResult : IAsyncResult
    {
        private CompletedResult(object value, object state)
        {
            Value = value;
            AsyncState = state;
        }

        internal object Value { get; private set; }
        public object AsyncState { get; private set; }
        public WaitHandle AsyncWaitHandle { get { return new ManualResetEvent(true); } }
        public bool CompletedSynchronously { get { return true; } }
        public bool IsCompleted { get { return true; } }

        internal static IAsyncResult Complete(object value, AsyncCallback callback, object state)
        {
            CompletedResult result = new CompletedResult(value, state);
            if (callback != null)
            {
                callback(result);
            }
            return result;
        }
    }
}
