/*
 * A serializable node of a product, linked to its parent by ParentNodeID.
 */
using System;
using System.Collections.Generic;

namespace Campus.Learning.Evaluation {
    [Serializable]
    public class ProductNode {

        public string NodeID;

        public string NodeType;

        public IQuestion Question;

       /// <summary>
       /// BinaryFormatter skips this field and runs no initializers, so Childs is null after
       /// deserialization.
       /// </summary>
       [NonSerialized]
        public List<ProductNode> Childs = new List<ProductNode>();

        public string ParentNodeID;

        public double? Weight;
    }
}
