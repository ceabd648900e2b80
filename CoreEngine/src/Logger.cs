using System;
using System.IO;
using Microsoft.Xna.Framework;
using System.Diagnostics;

namespace Core.Engine
{
    public class Logger : IDisposable
    {
        public Logger(string file)
        {
            // File.Create overwrites any log left by an earlier run at this path.
            logFile = File.Create(file);
            textListener = new TextWriterTraceListener(logFile);
            // From here until Dispose, every Trace write in the process also goes to this file.
            Trace.Listeners.Add(textListener);
        }

        private Stream logFile;
        private TextWriterTraceListener textListener;
        private TimeSpan sinceFlush;

        /// <summary>
        /// Flushes the log about once a second.
        /// </summary>
        public void Update(GameTime gameTime)
        {
            sinceFlush += gameTime.ElapsedRealTime;
            if (sinceFlush >= TimeSpan.FromSeconds(1))
            {
                // Reset to zero, so time past the second is dropped rather than carried over.
                sinceFlush = TimeSpan.Zero;
                Flush();
            }
        }

        public void Flush()
        {
            textListener.Flush();
        }

        /// <summary>
        /// Flushes the log, stops listening to Trace and closes the file.
        /// </summary>
        public void Dispose()
        {
            Flush();
            // Removed before the stream closes so later Trace writes never reach a closed file.
            Trace.Listeners.Remove(textListener);
            logFile.Close();
        }
    }
}
