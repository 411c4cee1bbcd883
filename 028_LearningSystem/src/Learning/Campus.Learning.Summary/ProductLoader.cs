/*
 * Runs the product loader registered for a product's kind after trimming its command pipeline to
 * the commands whose type name or full name appears in classNames, then appends a LoadFinalCommand
 * and starts the load with args. The args dictionary must carry the summary temp-path key, or an
 * ArgumentException is raised before anything is loaded.
 */
using System;
using System.Linq;
using Campus.Learning.Common;
using Campus.Learning.Common.Data;
using Campus.Catalog.Converter.Common.Data;
using Campus.BaseEngine.Interfaces;
using System.Collections.Generic;
using Campus.Catalog.Converter.Common.PipeLineCommands;
using Campus.Catalog.Converter.Common.PipeLine;

namespace Campus.Learning.Summary
{
    public class ProductLoader
    {
        private BaseEngine.Interfaces.IController Controller;

        public ProductLoader(IController controller)
        {
            Controller = controller;
        }
        public void LoadProduct(IPersonalLesson personalLesson, ITrainingProduct product, string[] classNames, Dictionary<string, object> args)
        {
            object pathObj;
            if (!args.TryGetValue(SummaryLoader.SUMMARY_TEMPPATH_KEY, out pathObj))
                throw new ArgumentException(string.Format("параметер args не содержит ключа {0}", SummaryLoader.SUMMARY_TEMPPATH_KEY), "args");
            var summaryTempPath = (string)pathObj;
            var loader = Controller.Services.GetService<IAbstractFactory>().GetProductLoader(product.TPKindID);
            // Recursive helper that yields 0 to n-1 in order, so numbers(3) gives 0, 1, 2. It is
            // declared null first and assigned afterwards so that the lambda can call itself.
            Func<int, IEnumerable<int>> numbers = null;
            numbers = n =>
            {
                if (n > 0)
                    return new List<int>(numbers(n - 1)).Concat(new[] { n - 1 });
                return new int[0];
            };
            var cmds = from i in numbers(loader.Count)
                       let ldr = loader[i]
                       where !classNames.Contains(ldr.GetType().Name) && !classNames.Contains(ldr.GetType().FullName)
                       select ldr;
            // The query is materialized with ToArray before removal, because it indexes into the
            // loader and would otherwise be evaluated while commands are being removed.
            Array.ForEach(cmds.ToArray(), c =>
                {
                    loader.RemoveCommand(c);
                });
            loader.AddCommand(new LoadFinalCommand { Controller = Controller });
            loader.GetProduct(product, null, args);
        }
    }
}
