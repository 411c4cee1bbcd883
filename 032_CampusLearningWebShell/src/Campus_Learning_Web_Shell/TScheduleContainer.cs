/*
 * Wraps a schedule BindingList so that entries can be looked up and replaced by ScheduleID.
 */
using Campus.Learning.Scheduler.Common;
using Campus.Learning.Scheduler.Common.Services;
using System;
using System.Collections.Generic;
using System.ComponentModel;

public class TScheduleContainer
{
    // Fields
    private BindingList<TSchedule> lsSchedule = new BindingList<TSchedule>();

    // Methods
    public TScheduleContainer(BindingList<TSchedule> schedules)
    {
        // The passed list replaces the default one and is shared, not copied, so GetSchedules
        // returns that same list.
        this.lsSchedule = schedules;
    }

    private int GetScheduleIndex(Guid Id)
    {
        for (int i = 0; i < this.lsSchedule.Count; i++)
        {
            if (this.lsSchedule[i].ScheduleID == Id)
            {
                return i;
            }
        }
        return -1;
    }

    public IEnumerable<TSchedule> GetSchedules()
    {
        return this.lsSchedule;
    }

    public void UpdateSchedule(TSchedule schedule)
    {
        int index = this.GetScheduleIndex(schedule.ScheduleID);
        if (index != -1)
        {
            // Only the first entry with the matching ID is replaced, and an unknown ID is ignored;
            // setting through the indexer raises ListChanged with ItemChanged for that index.
            this.lsSchedule[index] = schedule;
        }
    }
}
