/*
 * Reads accessory data from an XML file under the application base path and uses it to fill an
 * evaluation creator's action list, but only when the creator has no list yet. Each
 * evaluation-action row becomes one action, or several when its kind ID field holds a
 * comma-separated list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.IO;
using Campus.Learning.Evaluation;
using Campus.Learning.Common.Data;

namespace Campus.Learning.Common.Configurators
{
    public class TCreatorConfigurator
    {
        public void Configure(IEvaluationCreator creator
            , TController controller)
        {
            NorlavexAccessories dsAccessories = new NorlavexAccessories();
            // The file is read on every call, before the null check, so it has to exist even when
            // the creator already has its actions.
            dsAccessories.ReadXml(System.IO.Path.Combine(controller.ApplicationBasePath, "Accessories", "dsAccessories.xml")
                , XmlReadMode.InferSchema);

            if (creator.Actions == null)
                lock (creator)
                {
                    List<IEvaluationAction> eactions = new List<IEvaluationAction>();
                    Array.ForEach<DataRow>(dsAccessories.EvaluationAction.Select(),
                        arow =>
                        {
                            NorlavexAccessories.EvaluationActionRow row = (NorlavexAccessories.EvaluationActionRow)arow;
                            // A row with TPKindID "1,3" yields two actions with TPKindID "1" and
                            // "3" and otherwise the same fields; a row with a null ID yields a
                            // single action with a null ID.
                            if (row.TPKindID == null)
                                eactions.Add(new EvaluationAction() { ActionName = row.ActionName, AssemblyName = row.AssemblyName, ClassName = row.ClassName, NodeTypeName = row.NodeTypeName, TPKindID = row.TPKindID });
                            else
                                eactions.AddRange(Array.ConvertAll<string, EvaluationAction>(row.TPKindID.Split(new char[] { ',' }), s => new EvaluationAction() { ActionName = row.ActionName, AssemblyName = row.AssemblyName, ClassName = row.ClassName, NodeTypeName = row.NodeTypeName, TPKindID = s }));
                        });

                    // The list is assigned only after every row has been converted, so the creator
                    // never sees a partly built list from this method.
                    creator.Actions = eactions;
                }
        }
    }
}
