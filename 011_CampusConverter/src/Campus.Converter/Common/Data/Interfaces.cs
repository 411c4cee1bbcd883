/*
 * Declares the training product passed through every converter step: its TP identifiers and names,
 * producer code, kind, a free Content slot, a checked flag, a null-name test and a load date.
 */
using System;
using Campus.BaseEngine.Interfaces;
using Campus.Catalog.Converter.Common.PipeLineCommands;

namespace Campus.Catalog.Converter.Common.Data
{
    public interface ITrainingProduct
    {
        string TPCode { get; set; }
        int TPID { get; set; }
        int TPKindID { get; set; }
        string TPName { get; set; }
        string TPNameNII { get; set; }
        string TPProducerCode { get; set; }

        object Content { get; set; }
        ITPKind TPKind { get; set; }
        bool IsChecked { get; set; }


        bool IsTPNameNull();
        DateTime GetLoadDate();
    }

}
