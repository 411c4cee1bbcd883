/*
 * Keeps working-time intervals in a sorted list and lays them end to end on one minute axis,
 * storing each interval's offset on that axis in Point. Add inserts one interval by binary search
 * and then recomputes the offsets from that position onward. AddRange sorts a whole batch, rejects
 * adjacent equal entries and recomputes every offset through Refresh. IndexOf maps a minute on the
 * axis back to an interval index, and CreateDefaultPool fills a pool with weekday intervals from
 * 9:00 to 18:00.
 */
using System;
using System.Collections.Generic;
using Campus.BaseEngine.Utils;

namespace Campus.Learning.Scheduler.Common.Services
{
	public class TWorkTimePool : IEnumerable<TWorkTime>
	{
		public void Add(TWorkTime wt)
		{
			// A non-negative result means an entry comparing equal under TWorkTime's default
			// ordering already exists, and that is reported as an overlap.
			int index = this.lsWorkTime.BinarySearch(wt);
			if (index >= 0)
			{
				string message = "При добавлении интервала [{0},{1}] он перекрывается с интервалом [{2},{3}] с порядковым номером {4}";
				throw new TracedException(String.Format(message, wt.Begin.ToString(), wt.End.ToString(), this.lsWorkTime[index].Begin, this.lsWorkTime[index].End, index));
			}
			// The complement of a negative BinarySearch result is the insertion index that keeps
			// the list sorted.
			index = ~index;
			this.lsWorkTime.Insert(index, wt);
			// Point is the running sum of earlier durations, so for intervals of 540 and 540
			// minutes the offsets are 0 and 540.
			this.lsWorkTime[index].Point = index != 0 ? this.lsWorkTime[index].Point = this.lsWorkTime[index - 1].Point + this.lsWorkTime[index - 1].Duration : 0;
			// Every interval after the inserted one shifts by its duration, so their Points are
			// rebuilt.
			for (int i = index + 1; i < this.lsWorkTime.Count; i++)
				this.lsWorkTime[i].Point = this.lsWorkTime[i - 1].Point + this.lsWorkTime[i - 1].Duration;
		}

		public void AddRange(IEnumerable<TWorkTime> times)
		{
			List<TWorkTime> temp = new List<TWorkTime>();
			temp.AddRange(times);
			temp.Sort();
			// Sorting makes equal entries neighbours, so comparing each pair of adjacent entries
			// finds them all.
			for(int i=0;i<temp.Count-1;i++)
				if (temp[i].CompareTo(temp[i+1]) == 0)
				{
					string message = "Перекрываются интервалы [{0},{1}] и [{2},{3}]";
					throw new TracedException(String.Format(message, temp[i].Begin, temp[i].End, temp[i + 1].Begin, temp[i + 1].End));
				}

			this.lsWorkTime = temp;
			this.Refresh();
		}

		public void Remove(TWorkTime wt)
		{
			int index = this.lsWorkTime.IndexOf(wt);
			if (index != -1)
				this.lsWorkTime.RemoveAt(index);
		}

		public void Refresh()
		{
			// Needs at least one interval, because index 0 of an empty list throws.
			this.lsWorkTime[0].Point = 0;
			for(int i=1;i<this.lsWorkTime.Count;i++)
				this.lsWorkTime[i].Point = this.lsWorkTime[i - 1].Point + this.lsWorkTime[i - 1].Duration;
		}

		public int TotalTime() 
		{
			int sum = 0;
			foreach (TWorkTime wt in this.lsWorkTime)
			{
				// Each interval counts whole minutes, with any fraction truncated.
				sum += ((int)(wt.End - wt.Begin).TotalMinutes);
			}
	
			return sum;
		}

		public TWorkTime this[int i]
		{
			get { return this.lsWorkTime[i]; }
		}

		#region IEnumerable<TWorkTime> Members

		public IEnumerator<TWorkTime> GetEnumerator()
		{
 	        return this.lsWorkTime.GetEnumerator();
		}
		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			return this.lsWorkTime.GetEnumerator();
		}

		#endregion

		public int IndexOf(int point)
		{
			TWorkTime wttemp = new TWorkTime() { Point = point };
			int index = this.lsWorkTime.BinarySearch(wttemp, new TWorkTimePointComparer());
			if(index >= 0)
				return index;

			// When there is no exact match, this gives the entry just before the insertion
			// position for the probe, or -1 if the probe sorts before every entry.
			return ~index - 1;
		}

		public int Count
		{
			get { return this.lsWorkTime.Count; }
		}

		private struct TWorkTimeInterval
		{
			public TWorkTime WorkTime;
			public int Point;
		}

		private List<TWorkTime> lsWorkTime = new List<TWorkTime>();

		public static TWorkTimePool CreateDefaultPool(DateTime first, DateTime last)
		{
			List<TWorkTime> lsWorkTime = new List<TWorkTime>();
			// The day count is inclusive, so both the first and the last date are visited.
			for (int i = 0; i <= (int)(last - first).TotalDays; i++)
			{
				DateTime day = first.Date.AddDays(i);
				if ((day.DayOfWeek != DayOfWeek.Saturday) &&
				    (day.DayOfWeek != DayOfWeek.Sunday))
					lsWorkTime.Add(new TWorkTime()
					               	{
					               		WorkTimeID = Guid.NewGuid(),
					               		Begin = day.AddHours(9),
					               		End = day.AddHours(18)
					               	});
			}
			// A range with no weekdays gets a single interval from 9:00 on the first date to 18:00
			// on the last.
			if (lsWorkTime.Count == 0)
				lsWorkTime.Add(new TWorkTime() {Begin = first.AddHours(9), End = last.AddHours(18)});
			TWorkTimePool pool = new TWorkTimePool();
			pool.AddRange(lsWorkTime);
			return pool;
		}
	}
}
