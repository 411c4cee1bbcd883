/*
 * The serializable product: an identity fixed at construction, plus settable node, question and
 * count data.
 */
using System;

namespace Campus.Learning.Evaluation {
    [Serializable]
    public class Product : IProduct {
        /// <summary>
        /// Id and ProductType have private setters, so they can only be set here.
        /// </summary>
        public Product(string id, string productType) {
            Id = id;
            ProductType = productType;
        }

        public string Id {
            get;
            private set;
        }

        public string ProductType {
            get;
            private set;
        }

        public int RealQuestionCount {
            get;
            set;
        }

        public ProductNode[] Nodes {
            get;
            set;
        }

        public IQuestion[] Questions {
            get;
            set;
        }
    }
}
