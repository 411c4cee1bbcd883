using System;

namespace Campus.BaseEngine.Utils
{
    /// <summary>
    /// Обобщен EventArgs, съдържащ една стойност
    /// </summary>
    public class EventArgs<T> : EventArgs
    {
        public EventArgs() { }

        public EventArgs(T val)
        {
            Value = val;
        }

        public T Value { get; set; }
    }
}
