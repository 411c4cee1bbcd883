/*
 * Serializable wrapper that copies the TWorkTime items of a TWorkTimePool into a BindingList and
 * asks the pool to refresh whenever an item in that list reports a change. UpdateWorkTime replaces
 * the item that has the same WorkTimeID. GetWorkTimes returns the live list itself, not a copy.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Campus.Learning.Scheduler.Common.Services;

/// <summary>
/// Контэйнер входных данных для 
/// </summary>
[Serializable]
public class TWorkTimeContainer
{
	private BindingList<TWorkTime> lsWorkTime;
    private TWorkTimePool pool;
    public TWorkTimeContainer(TWorkTimePool times)
	{
        pool = times;
		lsWorkTime = new BindingList<TWorkTime>();
		foreach(var me in times)
		{
			lsWorkTime.Add(me);
		}
        // Only ItemChanged triggers pool.Refresh. Replacing an item by index on a BindingList
        // raises that change type, so each successful UpdateWorkTime refreshes the pool.
        lsWorkTime.ListChanged += new ListChangedEventHandler((object sender, ListChangedEventArgs ev) =>{
                                                                  if ( ev.ListChangedType == ListChangedType.ItemChanged)
                                                                    pool.Refresh();
                                                              });
	}
	/// <summary>
	/// Linear search by WorkTimeID that returns -1 when the id is absent; if ids repeat, the first
	/// match wins.
	/// </summary>
	private int GetWorkTimeIndex(Guid Id)
	{
		for (int i = 0; i < lsWorkTime.Count; i++)
		{
			if (lsWorkTime[i].WorkTimeID == Id )
			{
				return i;
			}
		}
		return -1;
	}
	public void UpdateWorkTime( TWorkTime time )
	{
		int index = GetWorkTimeIndex(time.WorkTimeID);
		// Unknown ids are ignored.
		if (index != -1 )
			lsWorkTime[index] = time;
	}
	public IEnumerable<TWorkTime> GetWorkTimes()
	{
		return lsWorkTime;
	}
}
