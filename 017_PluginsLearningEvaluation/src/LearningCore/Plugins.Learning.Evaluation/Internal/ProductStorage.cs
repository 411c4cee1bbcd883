/*
 * Stores one product per directory as a BinaryFormatter stream in a file named product.bin, and
 * reads it back. The product's object graph, including its questions and their Answer values, must
 * be serializable.
 */
using System.IO;
using System.Xml.XPath;

using System.Runtime.Serialization.Formatters.Binary;

namespace Campus.Learning.Evaluation {
    public class ProductStorage {
        public void Add(IProduct product, string path) {
            var formatter = new BinaryFormatter();

            string file = Path.Combine(path, "product.bin");

            using(FileStream fs = File.OpenWrite(file)) {
                formatter.Serialize(fs, product);
            }
        }

        public IProduct Get(string path) {
            var formatter = new BinaryFormatter();

            string file = Path.Combine(path, "product.bin");

            using(FileStream fs = File.OpenRead(file)) {
                // The stream is cast to IProduct, so any other root type throws
                // InvalidCastException.
                return (IProduct)formatter.Deserialize(fs);
            }
        }
    }
}
