/*
 * Interval contract with begin and end bounds, comparable to other intervals.
 */
using System;

namespace Campus.Catalog.Converter.Scorm.NodeLoaders
{
  internal interface IInterval<T> : IComparable<IInterval<T>> where T : IComparable<T>
  {
    T Begin { get;set; }
    T End { get; set; }
  }
}
