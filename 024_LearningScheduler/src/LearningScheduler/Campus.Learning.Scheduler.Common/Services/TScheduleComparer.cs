/*
 * Orders schedules by ScheduleType and then by LessonNumber, so lessons of one discipline group
 * together in lesson-number order.
 */
using System;
using System.Collections.Generic;

namespace Campus.Learning.Scheduler.Common.Services
{
    public class TScheduleComparer : IComparer<TSchedule>
    {
        #region IComparer<TSchedule> Members

        public int Compare(TSchedule x, TSchedule y)
        {
            int result;
            if ((result = x.ScheduleType.CompareTo(y.ScheduleType)) != 0)
                return result;

            return x.LessonNumber.CompareTo(y.LessonNumber);
        }

        #endregion
    }
}
