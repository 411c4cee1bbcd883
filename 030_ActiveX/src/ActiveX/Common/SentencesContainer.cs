using System;
using System.ComponentModel;
using System.Linq;

namespace Campus.Learning.VoiceRecognition.ActiveX.Common
{
    /// <summary>
    /// Фрагменты устного ответа по порядку (источник данных списка в ucSplitSound).
    /// Добавленный фрагмент получает следующий номер; изменения списка и состояний фрагментов
    /// сообщаются событием onListChangedSync в том потоке, где они произошли.
    /// </summary>
    [Serializable]
    public class SentencesContainer : BindingList<Sentence>
    {
        /// <summary>
        /// Возникает при изменении списка или состояния фрагмента.
        /// </summary>
        [field: NonSerialized]
        public event ListChangedEventHandler onListChangedSync;

        /// <summary>
        /// Общая длительность фрагментов.
        /// </summary>
        public TimeSpan GetSumTime()
        {
            return new TimeSpan(this.Sum(s => s.Duration.Ticks));
        }

        protected override void InsertItem(int index, Sentence item)
        {
            if (item.OrderNumber == 0)
                item.OrderNumber = this.Select(s => s.OrderNumber).DefaultIfEmpty(0).Max() + 1;
            base.InsertItem(index, item);
        }

        protected override void OnListChanged(ListChangedEventArgs e)
        {
            base.OnListChanged(e);
            if (onListChangedSync != null)
                onListChangedSync(this, e);
        }
    }
}
