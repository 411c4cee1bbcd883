using System;

namespace Campus.Learning.Common
{
    /// <summary>
    /// FinishSession parameters
    /// </summary>
    public class FinishSessionArgs : EventArgs
    {
        /// <summary>
        /// Do not perform redirect to next lesson
        /// </summary>
        public bool SkipRedirect;
    }

}
