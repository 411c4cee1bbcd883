/*
 * Base for the plugin factory. It filters EvaluationActions by action name, ranks the matches
 * against the requested product and node types, then loads the top entry's class by reflection.
 * The constructed object gets the stored Controller if it accepts one. EvaluationActions must be
 * assigned before a lookup, or Array.FindAll throws.
 */
using System;

using Campus.BaseEngine.Interfaces;

using System.Reflection;

namespace Campus.Learning.Evaluation {
    public class InternalCreator {

        protected IController Controller;
        
        private IEvaluationAction SearchForTypes(string name, string product, string node) {
            // A name with no entries raises ApplicationException instead of falling back to any
            // other action.
            IEvaluationAction[] actions = Array.FindAll(EvaluationActions, (action) => action.ActionName == name);

            if(actions.Length == 0) {
                throw new ApplicationException(string.Format("Невозможно определить класс для {0}", name));
            }

            // Scores each entry and sorts in descending order. An exact key match, with null
            // treated as empty, adds 10; exactly one side being empty adds 1. For product "P" and
            // node null: ("P", null) scores 20, (null, null) scores 11, ("Q", null) scores 10, and
            // (null, "X") scores 2. A wildcard entry therefore outranks a mismatched one.
            // Array.Sort does not fix the order among equal scores.
            Array.Sort(
                actions,
                (a, b) => {
                    int left  = 0;
                    if(string.Compare(a.TPKindID   ?? string.Empty, product ?? string.Empty) == 0) left += 10;
                    if((string.IsNullOrEmpty(product)       ? 1 : 0) + (string.IsNullOrEmpty(a.TPKindID)    ? 1 : 0) == 1) left += 1;
                    if(string.Compare(a.NodeTypeName ?? string.Empty, node    ?? string.Empty) == 0) left += 10;
                    if((string.IsNullOrEmpty(node)          ? 1 : 0) + (string.IsNullOrEmpty(a.NodeTypeName) ? 1 : 0) == 1) left += 1;

                    int right = 0;
                    if(string.Compare(b.TPKindID   ?? string.Empty, product ?? string.Empty) == 0) right += 10;
                    if((string.IsNullOrEmpty(product)       ? 1 : 0) + (string.IsNullOrEmpty(b.TPKindID)    ? 1 : 0) == 1) right += 1;
                    if(string.Compare(b.NodeTypeName ?? string.Empty, node    ?? string.Empty) == 0) right += 10;
                    if((string.IsNullOrEmpty(node)          ? 1 : 0) + (string.IsNullOrEmpty(b.NodeTypeName) ? 1 : 0) == 1) right += 1;

                    return right.CompareTo(left);
                }
            );

            return actions[0];
        }

        protected T CreateEvaluationAction<T>(string actionName, string product, string node) {
            var action    = SearchForTypes(actionName, product, node);

            var assembly  = AppDomain.CurrentDomain.Load(action.AssemblyName);
            var type      = assembly.GetType(action.ClassName, true);

            // GetType with throwOnError true fails on an unknown class. A class that takes
            // IController receives Controller; otherwise a public parameterless constructor is
            // used.
            var construct = type.GetConstructor(new Type[] { typeof(IController) });

            if(construct != null) {
                return (T)construct.Invoke(new object[] { Controller });
            }
            else {
                construct = type.GetConstructor(new Type[] { });

                return (T)construct.Invoke(new object[] { });
            }
        }

        protected IEvaluationAction[] EvaluationActions;

        protected InternalCreator(IController controller) {
            Controller = controller;
        }
    }
}
