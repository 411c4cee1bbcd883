/*
 * Declares a contract that exposes the application's startup path as a read-only string.
 */
using System;

namespace Campus.BaseEngine.MetaData.Common
{
    public interface IApplicationPaths
    {
        String StartupPath { get;  }
    }
}
