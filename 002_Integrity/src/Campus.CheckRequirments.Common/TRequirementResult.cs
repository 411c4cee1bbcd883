/*
 * Holds the outcome of one requirement check: an error flag, a result text, optional description
 * lines and optional pairs of an XML node with a message. After construction only the node pairs
 * can be replaced.
 */
using System;
using System.Xml;

namespace Campus.CheckRequirements.Common
{
    public struct TRequirementResult
    {
        private bool error;
        private string result;
        private string[] description;
        private Tuple<XmlNode, string>[] invalidNodes;

        /// <summary>
        /// Конструктор
        /// </summary>
        public TRequirementResult(bool error, string result, string[] description = null, Tuple<XmlNode, string>[] nodes = null)
        {
            this.error = error;
            this.result = result;
            this.description = description;
            this.invalidNodes = nodes;
        }

        public bool Error
        {
            get { return error; }
        }
        public string Result
        {
            get { return result; }
        }
        public string[] Description
        {
            get { return description; }
        }
        /// <summary>
        /// Because this is a struct, setting this on a copy, such as an array element read into a
        /// local, leaves the original unchanged.
        /// </summary>
        public Tuple<XmlNode, string>[] InvalidNodes
        {
            get { return invalidNodes; }
            set { invalidNodes = value; }
        }
    }
}
