/*
 * Turns a source node into a ProductNode, reading from a settable DataSource.
 */
using System;

namespace Campus.Learning.Evaluation {
    public interface INodeConverter {

        object DataSource {
            get;
            set;
        }

        ProductNode Convert(object node);
    }
}
