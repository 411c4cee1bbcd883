/*
 * Describes a time interval available for study, with display properties alongside Begin and End.
 * An interval compares by overlap with another, and TWorkTimePointComparer orders intervals by
 * their Point value.
 */
using System;
using System.Collections.Generic;

namespace Campus.Learning.Scheduler.Common.Services
{
    /// <summary>
    /// Интервал времени, доступный для учебы
    /// </summary>
    [Serializable]
    public class TWorkTime : IComparable<TWorkTime>
    {
        public TimeSpan IntervalDuration { get { return End - Begin; } }

        #region ISchedule Members

        public object Id { get { return WorkTimeID; } set { WorkTimeID = (Guid)value; } }

        public string Subject { get; set; }
        public int StatusID { get; set; }
        public string Description { get; set; }
        public long Label { get; set; }
        public string Location { get; set; }
        public bool AllDay { get; set; }
        public string RecurrenceInfo { get; set; }
        public string ReminderInfo { get; set; }
        public object ResourceId { get; set; }
        public int EventType { get; set; }

        #endregion

        #region Пользовательские поля

        public Guid WorkTimeID { get; set; }
        public DateTime Begin { get; set; }
        public DateTime End { get; set; }

        public int Point { get; set; }

        #endregion

        /// <summary>
        /// Whole minutes between Begin and End, truncated; an End before Begin gives a negative
        /// value.
        /// </summary>
        public int Duration { get { return (int)(End - Begin).TotalMinutes; } }

        #region IComparable<TWorkTime> Members

        /// <summary>
        /// Сравнивает конец текущего интервала с началом другого. 
        /// </summary>
        /// <param name="other"></param>
        /// <returns>Если конец текущего больше - 1, начало текущего меньше - -1, пересечение интервалов - 0</returns>
        public int CompareTo(TWorkTime other)
        {
            // The comparisons are strict, so intervals that merely touch count as intersecting.
            // For example, 9:00–10:00 against 10:00–11:00 fails both tests and returns 0, while
            // 9:00–10:00 against 10:01–11:00 returns -1.
            if (Begin > other.End)
                return 1;

            if (End < other.Begin)
                return -1;

            return 0;
        }

        #endregion
    }

    public class TWorkTimePointComparer : IComparer<TWorkTime>
    {
        #region IComparer<TWorkTime> Members

        /// <summary>
        /// Ascending by Point: a smaller Point gives a negative result and sorts first, and equal
        /// Points give 0.
        /// </summary>
        public int Compare(TWorkTime x, TWorkTime y)
        {
 	        return x.Point - y.Point;
        }

        #endregion
    }
}
