/*
 * Abstract base for SQL script runners. The constructor counts the stream's lines and rewinds it,
 * so _Lines is ready before any execution; derived types can override Execute and Close, update
 * _Progress and call OnProgress to raise Progress.
 */
using System.IO;

namespace RepClient.Utilitaires
{
    public abstract class SqlScripter
    {
        protected int _Progress = 0;
        protected readonly int _Lines;
        public object Tag;
        public bool IgnoreErrors;

        public delegate void SqlScripterProgressionEventHandler(SqlScripter Scripter, int Progression);
        public event SqlScripterProgressionEventHandler Progress;

        public virtual void Close()
        {
        }

        public virtual void Execute()
        {
        }

        /// <summary>
        /// The stream must support seeking; the count is raised to at least 1, so an empty stream
        /// still reports 1 line.
        /// </summary>
        public SqlScripter(Stream Stream)
        {
            _Lines = 0;
            StreamReader stream = new StreamReader(Stream);
            while (!stream.EndOfStream)
            {
                stream.ReadLine();
                ++_Lines;
            }
            Stream.Seek(0, SeekOrigin.Begin);
            if (_Lines == 0)
                _Lines++;
        }

        /// <summary>
        /// Raises Progress with the current _Progress value, and does nothing when no handler is
        /// attached.
        /// </summary>
        protected void OnProgress()
        {
            if (Progress != null)
                Progress(this, _Progress);
        }
    }
}
