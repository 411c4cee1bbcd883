/*
 * Abstract base for pipeline commands: subclasses implement GetData and Initialize, while the
 * controller and a single validator sit in settable properties, with Controller virtual so
 * subclasses can override it.
 */
using System;
using System.Collections.Generic;
using Campus.BaseEngine.Interfaces;

namespace Campus.Catalog.Converter.Common.PipeLineCommands
{
    /// <summary>
    /// Базовый класс обработчика команд в конвеере
    /// </summary>
    public abstract class TBasePipeLineCommand : IPipeLineCommand
    {
        #region IPipeLineCommand Members

        public abstract object GetData(Campus.Catalog.Converter.Common.Data.ITrainingProduct TrainingProduct, object InData, Dictionary<string, object> PipeLineArguments);

        public abstract void Initialize(string InitializeString);

        public virtual IController Controller { get; set; }
        #endregion

        public IPipeLineCommandValidator Validator
        {
            get;
            set;
        }
    }
}
