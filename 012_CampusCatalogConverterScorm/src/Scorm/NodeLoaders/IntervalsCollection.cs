using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Campus.Catalog.Converter.Scorm.NodeLoaders
{
    /// <summary>
    /// Интерфейс IInterval<T> определяет структуру интервала, его начало и конец.
    /// Объекты этого класса будут использованы в коллекции интервалов.
    /// </summary>
    /// <typeparam name="T"></typeparam>
    interface IInterval<T> : IComparable<IInterval<T>>
        where T : IComparable<T>
    {
        /// <summary>
        /// Начало интервала - левая граница
        /// </summary>
        T Begin { get; set; }
        /// <summary>
        /// Конец интервала - правая граница
        /// </summary>
        T End { get; set; }
    }
    
    /// <summary>
    /// Класс IntervalCollection<T> реализует коллекцию непересекающихся интервалов, отсортированных в порядке возрастания, путём переопределения
    /// методов Add, Remove и т.д. 
    /// </summary>
    /// <typeparam name="T"></typeparam>
    internal class IntervalCollection<T> : Collection<IInterval<T>>
        where T : IComparable<T>
    {
        /// <summary>
        /// Переопределённый метод Add, добавляющий в коллекцию неперекрывающиеся интервалы. При попытке добавить интервал, пересекающийся с уже
        /// добавленным, выбрасывается исключение.
        /// </summary>
        /// <param name="item"></param>
        protected override void InsertItem(int index, IInterval<T> item)
        {
            // The search relies on Items staying sorted, which holds because every insertion lands
            // at the sorted position. The index argument is ignored. A non-negative result means
            // an overlap; otherwise -result-1 is the insertion point.
            int searchResult = new List<IInterval<T>>(Items).BinarySearch(item);
            if (searchResult >= 0)
            {
                string errorFormat = "При добавлении интервала [{0},{1}] он перекрывается с интервалом [{2},{3}] с порядковым номером {4}";
                throw new ApplicationException(string.Format(errorFormat, item.Begin, item.End, this[searchResult].Begin, this[searchResult].End, searchResult));
            }
            base.InsertItem(-searchResult - 1, item);
        }


        /// <summary>
        /// Переопределённый метод SetItem проверяет элемент, который присваивается в коллекции. При попытке присвоить интервал, пересекающийся
        /// с уже добавленным, выбрасывается исключение.
        /// </summary>
        /// <param name="index"></param>
        /// <param name="item"></param>
        protected override void SetItem(int index, IInterval<T> item)
        {
            // The old item is removed first so the new interval is not checked against the one it
            // replaces. The item then goes to its sorted position, which may differ from index.
            RemoveAt(index);
            int searchResult = new List<IInterval<T>>(Items).BinarySearch(item);
            if (searchResult >= 0)
            {
                string errorFormat = "Интервал [{0},{1}] перекрывается с интервалом [{2},{3}]";
                throw new ApplicationException(string.Format(errorFormat, item.Begin, item.End, this[searchResult].Begin, this[searchResult].End));
            }
            base.InsertItem(-searchResult - 1, item);
        }

        /// <summary>
        /// Пользовательский метод Add, принимающий в качестве аргументов начало и конец интервала и добавляющий его в коллекцию, 
        /// создав в качестве обработчика класс, реализующий интерфейс IInterval<T>.
        /// </summary>
        /// <param name="begin"></param>
        /// <param name="end"></param>
        public void Add(T begin, T end)
        {
            // Goes through InsertItem, so the overlap check and sorted placement apply here too.
            base.Add(new Interval<T> { Begin = begin, End = end });
        }

        /// <summary>
        /// Пользовательский метод Search, который ищет наличие точки в интервалах, добавленных в коллекцию с помощью бинарного поиска.
        /// Метод принимает кагестве параметра целое число - то, что следует найти.
        /// </summary>
        /// <param name="point"></param>
        /// <returns></returns>
        public int Search(T point)
        {
            // The point is searched as a zero-length interval, and both bounds count as inside.
            // The result is the index of the interval holding the point, or a negative number when
            // no interval holds it.
            return new List<IInterval<T>>(Items).BinarySearch(new Interval<T> { Begin = point, End = point });
        }

    }
}
