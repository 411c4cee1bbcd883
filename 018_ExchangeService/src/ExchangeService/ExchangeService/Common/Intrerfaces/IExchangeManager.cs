/*
 * Declares export to a file, import from a path under a contract number, the database, archiver
 * and compressor paths with a connection string, and events for entries, errors and completion.
 */
namespace Campus.Learning.Exchange.Common.Intrerfaces
{
    using System;
    using System.Collections.Generic;
    using Campus.BaseEngine.Utils;

    public interface IExchangeManager
    {
        void Export(string filename);
        void Import(string path, string contractNumber);

        string DBPath { get; set; }
        string BasicConnectionString { get; set; }
        string ArchiverPath { get; set; }
        string CompressorPath { get; set; }

        event EventHandler<EventArgs<KeyValuePair<string, string>>> Entry;
        event EventHandler<EventArgs<Exception>> Error;
        event EventHandler Complete;
    }
}
