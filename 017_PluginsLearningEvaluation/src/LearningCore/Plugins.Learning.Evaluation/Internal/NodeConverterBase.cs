/*
 * Base for node converters that need answer converters per question type. Each instance keeps its
 * own cache. On the first request for a type, the cache asks the IEvaluationCreator service in
 * Controller.Services for a converter and stores it, so later nodes of the same type reuse one
 * instance.
 */
using System;

using Campus.BaseEngine.Interfaces;

using System.Collections.Generic;

namespace Campus.Learning.Evaluation {
    public abstract class NodeConverterBase : INodeConverter {

        protected IController Controller {
            get;
            private set;
        }

        protected AnswerConverterCache Converters {
            get;
            private set;
        }

        public NodeConverterBase(IController controller) {
            Controller = controller;

            // Converters depends on Controller, so Controller is assigned first.
            Converters = new AnswerConverterCache(Controller);
        }

        public abstract object DataSource {
            get;
            set;
        }

        public abstract ProductNode Convert(object node);

        protected class AnswerConverterCache {

            private IController Controller;

            private Dictionary<string, IAnswerConverter> AnswerConverters = new Dictionary<string, IAnswerConverter>();

            public AnswerConverterCache(IController controller) {
                Controller = controller;
            }

            public IAnswerConverter this[string type] {
                get {
                    IAnswerConverter answer;

                    // The type must be non-null, because a Dictionary rejects null keys. The
                    // stored converter is returned on every later request for the same type.
                    if(!AnswerConverters.TryGetValue(type, out answer)) {
                        answer = Controller.Services.GetService<IEvaluationCreator>().CreateAnswerConverter(type);

                        AnswerConverters.Add(type, answer);
                    }

                    return answer;
                }
            }
        }   
    }
}
