using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System;
using NAudio.Wave;

namespace Campus.Learning.VoiceRecognition.Component
{
    /// <summary>
    /// COM clients bind to this Guid and to the member order of the dual interface, so changing
    /// either breaks already built callers.
    /// </summary>
    [Guid("C74B36CE-1306-4AEC-8E8B-31F1051E1C04")]
    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface ISplitSound
    {
        /// <summary>
        /// Начать запись речи
        /// </summary>
        void StartRecord();
        /// <summary>
        /// Остановить запись речи
        /// </summary>
        void StopRecord();
        /// <summary>
        /// Анализировать ли на ошибки
        /// </summary>
        bool GetContainsErrors();

        /// <summary>
        /// Значение максимального числа секунд в одной фразе
        /// </summary>
        int MaxSeconds { get; set; }
        /// <summary>
        /// Минимальное число секунд в одной фразе
        /// </summary>
        int MinSeconds { get; set; }
        /// <summary>
        /// Имя файла в который сохраняется звук
        /// </summary>
        String FileName { get; set; }
        /// <summary>
        /// Выполнить проверку запроса тренажера
        /// </summary>
        /// <returns>Подходит ли запрос</returns>
        Boolean DoMatchReq();
        /// <summary>
        /// Получить результат проверки 
        /// </summary>
        /// <returns>Текст распознанной речи</returns>
        String GetResultText();
        /// <summary>
        /// Сравнить два текста с помощью сервиса семантического сравнения
        /// </summary>
        /// <param name="url">Ссылка на сервис сравнения текстов</param>
        /// <param name="etalon">Текст эталона</param>
        /// <param name="target">Текст для сравнения</param>
        /// <returns>0.0 - совсем не составлены одинаково, 1.0 - составлено одинаково</returns>
        double CheckSemanticNet(string url, string etalon, string target);

        string Version { get; }
        /// <summary>
        /// The IDs and URL arrive as strings because COM clients pass them that way.
        /// </summary>
        void Initialize(string StudySessionID, string NodeID, string ServiceURL);
    }
}
