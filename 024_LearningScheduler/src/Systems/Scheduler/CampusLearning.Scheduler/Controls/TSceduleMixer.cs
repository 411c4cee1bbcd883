using System;
using System.Collections.Generic;
using System.Linq;
using Campus.BaseEngine.Utils;

namespace Campus.Learning.Scheduler.Common.Services
{
	/// <summary>
	/// Класс, реализующий алгоритмы сортировки.
	/// </summary>
	public static class TSceduleMixer
	{
		/// <summary>
		/// Производит перемешивание записей в Графике расписания. 
		/// Запись считаем одинаковой, если имеет одинаковый тип ScheduleType и одинаковую продолжительность Duration.
		/// </summary>
		/// <param name="schedules">Коллекция перемешиваемых записей. Перемешивание относительно записей с одинаковым критерием сравнения одинаково.
		/// При скармливании одной и той же коллекции, сортировка будет происходить одинаково</param>
		/// <returns></returns>
		public static IEnumerable<TSchedule> Schuffle(IEnumerable<TSchedule> schedules)
		{
			List<TSchedule> tasks = new List<TSchedule>(schedules);
			// Sorting must keep tasks of one ScheduleType next to each other, because each type is
			// later read from one contiguous block.
			tasks.Sort(new Campus.Learning.Scheduler.Common.Services.TScheduleComparer());// здесь мы отсортировали это дело
			Dictionary<int, int> occurence = new Dictionary<int, int>();
			for (int i = 0; i < tasks.Count; i++)
			{
				int type = tasks[i].ScheduleType;
				if (occurence.ContainsKey(type))
					occurence[type]++;
				else
					occurence.Add(type, 1);
			}
			TMixer<int> ownmixer = new TMixer<int>(occurence);
			ownmixer.Shuffle(64);
			
			int start = 0;
			// Turns counts into start offsets. Keys are copied so values can be rewritten inside
			// the loop. Example: counts {2: 3, 7: 1} become {2: 0, 7: 3}.
			foreach (int key in new List<int>(occurence.Keys))
			{
				int val = occurence[key];
				occurence[key] = start;
				start += val;
			}

			List<TSchedule> shuffled = new List<TSchedule>();
			foreach (int k in ownmixer)
			{
				// Each yield takes the next unused task of that type and advances its offset.
				shuffled.Add(tasks[occurence[k]]);
				occurence[k]++;
			}

			return shuffled;
		}

		public static IEnumerable<TSchedule> Execute(IEnumerable<TSchedule> schedules, Campus.Learning.Scheduler.Common.Services.TWorkTimePool pool)
		{
			Dictionary<TSchedule, Campus.Learning.Scheduler.Common.Services.TWorkTime> dictWt = new Dictionary<TSchedule, Campus.Learning.Scheduler.Common.Services.TWorkTime>();
			List<TSchedule> tasks = new List<TSchedule>();//результат- расписание
			tasks.AddRange(schedules);
			// рассчитываем общую длительность всех требуемых работ
			int sumLongevityTasksTime = 0;
			foreach (TSchedule ts in tasks)
			{
				sumLongevityTasksTime += ts.Duration;
			}
			pool.TotalTime();
			// Scale from task minutes to pool minutes. For example, 2700 available and 900 needed
			// give 3.
			double times = (double)pool.TotalTime() / sumLongevityTasksTime;// в сколько раз длительность работ меньше времени, доступного для работы
			// подготавливаем к заполнению некоторые переменные
			int studyind = 0;
			int first = 0;// 1. Устанавливаем первую минуту [Point] в интервале каждой работе
			int last = 0;
			double studystart = 0; //  первая минута работы(конкретной взятой работы) в промежутке[0..SumDuration]
			double studyend = 0;// последняя минута работы(конкретной взятой работы) в промежутке[0..SumDuration]
			while (studyind < tasks.Count)
			{
				// Each task covers a stretch of the scaled timeline in proportion to its Duration.
				// The stretches follow one another.
				studyend = studystart + times * tasks[studyind].Duration;
				first = pool.IndexOf((int)studyend);
				if (first == last)
				{
					tasks[studyind].Num = first;
					dictWt.Add(tasks[studyind], pool[first]);
				}
				else
				{
					// When the stretch crosses into a new interval, the task goes to whichever
					// side holds more of it.
					double endLeft = (pool[last].Point + pool[last].Duration - studystart);//левый хвост
					double startRight = studyend - pool[first].Point;// правый хвост
					if (startRight > endLeft)
					{
						tasks[studyind].Num = first;
						dictWt.Add(tasks[studyind], pool[first]); //таск попадает между интервалами работы. отдаем его замыкающему
					}
					else
					{
						tasks[studyind].Num = last;
						dictWt.Add(tasks[studyind], pool[last]); // таск попадает в интервалы работы, отдаем ему его
					}
					// last moves only on a crossing, so it always holds the interval where the
					// previous crossing landed.
					last = first;
				}
				studystart = studyend;
				studyind++;
			}
			return tasks;
		}

	}
}
