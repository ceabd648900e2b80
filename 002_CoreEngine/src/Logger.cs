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
        }

        private Stream logFile;
        private TextWriterTraceListener textListener;

        public void Update(GameTime gameTime)
        {
        }

        public void Flush()
        {
        }

        public void Dispose()
        {
        }
    }
}
