/*
 * Runs a product through an ordered chain of pipeline commands, feeding each command's GetData
 * result in as the next command's input and returning the last result. While a command that raises
 * progress events runs, the pipeline subscribes to them and re-raises them from its own onStart,
 * onProcess and onFinish with the command as sender, then unsubscribes. After each command,
 * validators attached through IPipeLineCommand2 are given the data before and after that command.
 */
using System;
using System.Collections.Generic;
using Campus.Catalog.Converter.Common.PipeLineCommands;
using Campus.BaseEngine.Utils;
using Campus.BaseEngine.Interfaces;
using System.Xml.Serialization;

namespace Campus.Catalog.Converter.Common.PipeLine
{
    /// <summary>
    /// Реализация интрефейса - Трубопровод
    /// </summary>
    public class TPipeLine : IPipeLine, IProcessEvent
    {
        public string Version
        {
            get;
            set;
        }

        /// <summary>
        /// Commands in execution order; duplicates are allowed, and a command added twice runs
        /// twice.
        /// </summary>
        private List<IPipeLineCommand> commands = new List<IPipeLineCommand>();

        private int _TPKindID;
        /// <summary>
        /// Only stored and exposed through TPKindID; validator matching in GetProduct uses the
        /// product's own TPKindID, not this value.
        /// </summary>
        public TPipeLine(int TPKindID)
        {
            _TPKindID = TPKindID;
        }

        #region IPipeLine Members

        public int TPKindID
        {
            get
            {
                return _TPKindID;
            }
        }

        /// <summary>
        /// Получить данные
        /// </summary>
        /// <param name="TrainingProduct"></param>
        /// <param name="InData"></param>
        /// <returns></returns>
        public object GetProduct(Campus.Catalog.Converter.Common.Data.ITrainingProduct TrainingProduct, object InData, Dictionary<string, object> PipeLineArguments)
        {
            ParamMissedException.CheckParam(TrainingProduct, "GetProduct", "TrainingProduct");

            // With no commands the loop is skipped and InData is returned unchanged.
            object outPutDate = InData;

            foreach (IPipeLineCommand c in commands)
            {
                try
                {
                    // The subscription lasts only for this command's run, so the pipeline forwards
                    // events only from the command currently executing.
                    if (c is IProcessEvent)
                    {
                        SubscribePipeLineEvent((IProcessEvent)c);
                    }

                    // Kept so validators can compare what the command received with what it
                    // produced.
                    object lastData = outPutDate;
                    outPutDate = c.GetData(TrainingProduct, outPutDate, PipeLineArguments);

                    if (c is IPipeLineCommand2&&((IPipeLineCommand2)c).Validators!=null)
                    {
                        foreach (IPipeLineCommandValidator validator in ((IPipeLineCommand2)c).Validators)
                        {
                            // A validator with a kind list runs only for products whose TPKindID
                            // is in it, and one with no list runs for every product; for example,
                            // the list {3, 5} validates a product of kind 5 and skips kind 4.
                            if (validator.TPKindID != null)
                            {
                                foreach (int id in validator.TPKindID)
                                {
                                    if (id == TrainingProduct.TPKindID)
                                    {
                                        validator.Validate(lastData, outPutDate);
                                        // Stopping at the first match keeps duplicate ids in the
                                        // list from validating twice.
                                        break;
                                    }
                                }
                            }
                            else
                            {
                                validator.Validate(lastData, outPutDate);
                            }

                        }
                    }
                }
                finally
                {
                    // Unsubscribing in finally removes the handlers even when GetData or a
                    // validator throws; the exception still propagates, and the remaining commands
                    // are not run.
                    if (c is IProcessEvent)
                    {
                        UnSubscribePipeLineEvent((IProcessEvent)c);
                    }
                }

            }

            return outPutDate;
        }

        public void AddCommand(IPipeLineCommand command)
        {
            ParamMissedException.CheckParam(command, "AddCommand", "command");
            commands.Add(command);
        }
        
        /// <summary>
        /// Direct list access, so an index outside 0..Count-1 throws ArgumentOutOfRangeException.
        /// </summary>
        public IPipeLineCommand this[int i]
        {
            get 
            {
                return commands[i];
            }
        }

        public int Count
        {
            get 
            {
                return commands.Count;
            }
        }

        public void RemoveCommand(IPipeLineCommand command)
        {
            ParamMissedException.CheckParam(command, "RemoveCommand", "command");
            // Removes only the first occurrence of the command; removing one that is not in the
            // list does nothing.
            commands.Remove(command);
        }
        
        #endregion

        #region Реализация IProcessEvent

        /// <summary>
        /// отписка от событий каждой команды
        /// </summary>
        /// <param name="obj"></param>
        private void UnSubscribePipeLineEvent(IProcessEvent obj)
        {
            obj.onStart -= new EventHandler(obj_onStart);
            obj.onProcess -= new EventHandler<TProcessMessageArgs>(obj_onProcess);
            obj.onFinish -= new EventHandler(obj_onFinish);
        }

        /// <summary>
        /// Подписка на события каждой команды
        /// </summary>
        /// <param name="obj"></param>
        private void SubscribePipeLineEvent(IProcessEvent obj)
        {
            // Each line creates a new delegate on the same handler method, and the matching -=
            // calls still remove it because delegate equality compares target and method.
            obj.onStart += new EventHandler(obj_onStart);
            obj.onProcess += new EventHandler<TProcessMessageArgs>(obj_onProcess);
            obj.onFinish += new EventHandler(obj_onFinish);
        }

        /// <summary>
        /// The forwarders pass on the command's own sender and arguments; with no outside
        /// subscriber, the event is dropped.
        /// </summary>
        void obj_onFinish(object sender, EventArgs e)
        {
            if (onFinish != null) onFinish(sender, e);
        }

        void obj_onProcess(object sender, TProcessMessageArgs e)
        {
            if (onProcess != null) onProcess(sender, e);
        }
        void obj_onStart(object sender, EventArgs e)
        {
            if (onStart != null) onStart(sender, e);
        }


        public event EventHandler onStart;

        public event EventHandler onFinish;

        public event EventHandler<TProcessMessageArgs> onProcess;

        #endregion
    }
}
