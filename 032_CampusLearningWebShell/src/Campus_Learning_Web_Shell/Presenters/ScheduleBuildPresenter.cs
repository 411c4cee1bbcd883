using System;
using System.Collections.Generic;
using System.ComponentModel;
using Campus.Learning.Scheduler.Common.Services;
using Campus.Learning.Common;


namespace Campus.Learning.Web {

    public class ScheduleBuildPresenter : Presenter<IScheduleBuildPage> {

        public ScheduleBuildPresenter() {
        }

        public override void Load() {
        }


        /// <summary>
        /// Запись определенного интервала для построения графика
        /// </summary>
        public void SetGlobalInterval(DateTime begin, DateTime end) {
            // This assumes the default pool holds at least one interval, because pool[0] is read
            // without a check.
            TWorkTimePool pool = TWorkTimePool.CreateDefaultPool(begin, end);
            if (pool[0].Begin.Date == DateTime.Today) {
                //Если уже прошло сегодешнее распианиe, то исключить сегодешние расписание из выборки.
                if (DateTime.Now > pool[0].End)
                    pool.Remove(pool[0]);
                else if (DateTime.Now > pool[0].Begin)
                    pool[0].Begin = DateTime.Now;
            }


            // Only the dates go on. The start moved to now above does not reach SetDateSelection.
            List<DateTime> arr = new List<DateTime>();
            foreach (TWorkTime workTime in pool)
                arr.Add(workTime.Begin.Date);

            SetDateSelection(arr);
        }


        /// <summary>
        /// Замещает определенные дни для построения графика
        /// </summary>
        public void SetDateSelection(IEnumerable<DateTime> days) {
            // Merges the selected days with the session pool. Both lists must be sorted by date
            // ascending, because this is a single-pass merge.
            List<DateTime> extraday = new List<DateTime>(days);
            System.Web.UI.Page page = (System.Web.UI.Page)Page;
            // The session must already hold "WorkTimePool", otherwise pool.Count fails below.
            TWorkTimePool pool = (TWorkTimePool)page.Session["WorkTimePool"];
            TWorkTimePool fullDays = new TWorkTimePool();
            //Нулевой день текущего года
            DateTime zeroDay = DateTime.Today.AddDays(-DateTime.Today.DayOfYear);

            int fp = 0, pp = 0;//индексы.
            //До тех пор пока выбраны даты для заполнения, или не добрались в конец пула
            while ((pp < extraday.Count) || (fp < pool.Count)) {
                int woDay, exDay;//индексы.

                //Если есть еще в пуле, то списать интервал в  количество дней от нулевого дня года.
                if ((pool.Count > 0) && (fp < pool.Count))
                    woDay = (int)(pool[fp].Begin - zeroDay).TotalDays;
                else
                    woDay = Int32.MaxValue;

                //Если есть еще в выбранных днях (точнее когда будут их не хватать), то списать интервал в  количество дней от нулевого дня года.
                if ((extraday.Count > 0) && (pp < extraday.Count))
                    exDay = (int)(extraday[pp] - zeroDay).TotalDays;
                else
                    exDay = Int32.MaxValue;

                //Выбрали пул
                if (woDay < exDay) {
                    // A pool day that was not selected is dropped from the result.
                    fp++;
                }
                else if (woDay > exDay) {//Выбрали день.
                    //Создаем стандартный временной интервал
                    TWorkTime wt = new TWorkTime();
                    wt.WorkTimeID = Guid.NewGuid();
                    // A selected day missing from the pool gets a default 09:00–18:00 interval.
                    wt.Begin = extraday[pp].Date.AddHours(9);
                    wt.End = extraday[pp].Date.AddHours(18);

                    //добавить в выделяемые дни
                    fullDays.Add(wt);
                    pp++;
                }
                else {//Пересечение, и первое, и второе заязано.

                    //Добавить день из пула.
                    fullDays.Add(pool[fp]);
                    //Пропустить день из дней
                    fp++;
                    pp++;
                }
            }
            // The merged pool replaces the session pool entirely.
            page.Session["WorkTimePool"] = fullDays;
        }


        public void Build() {
            System.Web.UI.Page page = (System.Web.UI.Page)Page;
            TWorkTimePool pool = (TWorkTimePool)page.Session["WorkTimePool"];

            TController schCtrl = (TController)page.Application["ScheduleController"];
            TScheduleManager service = schCtrl.Services.GetService<TScheduleManager>();

            BindingList<TSchedule> Schedules = new BindingList<TSchedule>();
            // Schedules are generated from the session pool and stored for the contract before
            // being exposed to the page.
            IEnumerable<TSchedule> lSchedules = service.GetSchedules(Page.SessionData.CurrentStudyContract.StudyContractID, pool);
            service.StoreSchedules(Page.SessionData.CurrentStudyContract.StudyContractID, lSchedules);

            foreach (TSchedule schedule in lSchedules)
                Schedules.Add(schedule);

            page.Session["ScheduleSource"] = Schedules;
        }
        public void LoadSchedule() {
            System.Web.UI.Page page = (System.Web.UI.Page)Page;

            TController schCtrl = (TController)page.Application["ScheduleController"];
            TScheduleManager service = schCtrl.Services.GetService<TScheduleManager>();
            IEnumerable<TSchedule> lSchedules = service.GetSchedules(Page.SessionData.CurrentStudyContract.StudyContractID);
            BindingList<TSchedule> Schedules = new BindingList<TSchedule>();
            foreach (TSchedule schedule in lSchedules)
                Schedules.Add(schedule);

            page.Session["ScheduleSource"] = Schedules;
            // The handler is attached after the list is put in the session. From then on, edits to
            // this list are written back one item at a time.
            Schedules.ListChanged += new ListChangedEventHandler(lsSchedulesListChanged);
        }





        void lsSchedulesListChanged(object sender, ListChangedEventArgs e) {

            //данное событие определяет измение в расписании, следовательно надо быстро синхронизировать с базой, для того, чтобы не заново не проходить занятие
            TController schCtrl = (TController)((System.Web.UI.Page)Page).Application["ScheduleController"];
            TScheduleManager service = schCtrl.Services.GetService<TScheduleManager>();


            BindingList<TSchedule> Schedules = (BindingList<TSchedule>)((System.Web.UI.Page)Page).Session["ScheduleSource"];
            // The list is read back from the session, so "ScheduleSource" must still hold the list
            // that raised the event.
            service.UpdateSchedule(Schedules[e.NewIndex]);
        }
    }
}
