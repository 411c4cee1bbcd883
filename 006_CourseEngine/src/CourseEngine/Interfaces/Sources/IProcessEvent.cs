using System;

namespace Campus.BaseEngine.Interfaces
{
    /// <summary>
    /// Типы сообщений
    /// </summary>
    public enum EEventType
    {
        /// <summary>
        /// Сообщение
        /// </summary>
        Message = 0,
        /// <summary>
        /// Ошибка
        /// </summary>
        Error = 1,
        /// <summary>
        /// Предупреждение
        /// </summary>
        Warning = 2,
        /// <summary>
        /// Ход процесса (шаги конвертеров каталога 012, 013)
        /// </summary>
        Status = 3,
        /// <summary>
        /// Values are given explicitly, so reordering members does not change the number stored for
        /// a type.
        /// </summary>
        Info = 4,
        Other = 5,
        MesgEvent = 6,
        etMessage = 7,
    }

    /// <summary>
    /// Интерфейс для объектов которые наследуют процессы
    /// </summary>
    public interface IProcessEvent
    {
        /// <summary>
        /// Обработка события старт
        /// </summary>
        event EventHandler onStart;
        /// <summary>
        /// Обработка события финиш
        /// </summary>
        event EventHandler onFinish;
        /// <summary>
        /// Обработка события процесс
        /// </summary>
        event EventHandler<TProcessMessageArgs> onProcess;
    }

    /// <summary>
    /// Базовый класс для событий процесса
    /// </summary>
    public class TProcessEvent : IProcessEvent
    {
        /// <summary>
        /// Процесс запущен
        /// </summary>
        public bool IsRunning;

        #region IProcessEvent Members

        /// <summary>
        /// Событие старта
        /// </summary>
        public event EventHandler onStart;
        /// <summary>
        /// Выполнение события старта
        /// </summary>
        protected void InvokeOnStart ()
        {
            // Handlers receive null as EventArgs, so they must not read e.
            if ( onStart != null )
                onStart ( this, null );
        }

        /// <summary>
        /// Событие завершения процесса
        /// </summary>
        public event EventHandler onFinish;
        /// <summary>
        /// Выполнение события завершения процесса
        /// </summary>
        protected void InvokeOnFinish ()
        {
            // The flag is cleared before onFinish handlers run, so a handler already sees
            // IsRunning as false. This class only ever sets it to false. Setting it to true is
            // left to callers.
            IsRunning = false;
            if ( onFinish != null )
                onFinish ( this, null );
        }

        /// <summary>
        /// Событие в процессе выполнения
        /// </summary>
        public event EventHandler<TProcessMessageArgs> onProcess;
        /// <summary>
        /// Выполнение события процесса
        /// </summary>
        /// <param name="e">Аргументы сообщения</param>
        protected void InvokeOnProcess ( TProcessMessageArgs e )
        {
            // Unlike start and finish, handlers get the caller's arguments object unchanged, and e
            // may be null if the caller passes null.
            if ( onProcess != null )
                onProcess ( this, e );
        }
        #endregion
    }

    /// <summary>
    /// Аргумент сообщения о ходе процесса
    /// </summary>
    public class TProcessMessageArgs : EventArgs
    {
        /// <summary>
        /// Сообщение
        /// </summary>
        public string Message;
        /// <summary>
        /// Текущая позиция
        /// </summary>
        public int CurrentPosition;
        /// <summary>
        /// Максимальная позиция
        /// </summary>
        public int MaximumPosition;
        /// <summary>
        /// Возникшее исключение
        /// </summary>
        public Exception ErrorException;
        /// <summary>
        /// Тип сообщения
        /// </summary>
        public EEventType EventType;

        /// <summary>
        /// Сообщения без текущей и максимальной позиций
        /// </summary>
        /// <param name="message">Сообщение</param>
        public TProcessMessageArgs ( string message )
        {
            // Zero positions mean no progress range. A handler should not compute a percentage
            // from CurrentPosition / MaximumPosition here, because 0 / 0 is undefined.
            Message = message;
            CurrentPosition = 0;
            MaximumPosition = 0;
            ErrorException = null;
            EventType = EEventType.Message;
        }

        /// <summary>
        /// No Parameters
        /// </summary>
        public TProcessMessageArgs ()
        {
        }

        /// <summary>
        /// Сообщение о ходе процесса
        /// </summary>
        /// <param name="Message">Сообщение</param>
        /// <param name="CurrentPosition">Текущая позиция</param>
        /// <param name="MaximumPosition">Максимальная позиция</param>
        public TProcessMessageArgs ( string Message, int CurrentPosition, int MaximumPosition )
            : this ( Message, CurrentPosition, MaximumPosition, null, EEventType.Message )
        {
        }

        /// <summary>
        /// Параметры для события сообщения
        /// </summary>
        /// <param name="Message">Сообщение</param>
        /// <param name="CurrentPosition">Текущая позиция</param>
        /// <param name="MaximumPosition">Максимальная позиция</param>
        /// <param name="ErrorException">Возникшее исключение</param>
        /// <param name="EventType">Тип события</param>
        public TProcessMessageArgs ( string Message, int CurrentPosition, int MaximumPosition, Exception ErrorException, EEventType EventType )
        {
            // Positions are stored as given. Nothing checks that CurrentPosition stays within 0 to
            // MaximumPosition, so handlers dividing them must guard against MaximumPosition being
            // 0.
            this.Message = Message;
            this.CurrentPosition = CurrentPosition;
            this.MaximumPosition = MaximumPosition;
            this.ErrorException = ErrorException;
            this.EventType = EventType;
        }
    }
}
