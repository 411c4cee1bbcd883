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

        /// <summary>
        /// То же значение под именем, которым его читают плееры (029, 021, 022)
        /// </summary>
        public T Data
        {
            get { return Value; }
            set { Value = value; }
        }
    }
}
