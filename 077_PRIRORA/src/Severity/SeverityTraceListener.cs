using System.Diagnostics;
using PRIRORA.Severity;

namespace Severity
{
    /// <summary>
    /// Канал трассировки, выводящий сообщения в консоль
    /// </summary>
    class SeverityTraceListener : ConsoleTraceListener
    {
        /// <summary>
        /// Конструктор канала
        /// </summary>
        public SeverityTraceListener()
            : base()
        {
        }

        /// <summary>
        /// Отправляет сообщение в выходной канал.
        /// </summary>
        /// <param name="eventCache">Объект TraceEventCache, который содержит информацию для данного трассировочного события.</param>
        /// <param name="source">Имя трассирующего источника, которое вызвало этот метод.</param>
        /// <param name="eventType">Одно из значений перечисления TraceEventType, указывающее тип события,вызвавшего точку трассировки.</param>
        /// <param name="id">Числовой идентификатор события.</param>
        /// <param name="message">Трассируемое сообщение.</param>
        public override void TraceEvent(TraceEventCache eventCache, string source, TraceEventType eventType, int id, string message)
        {
            // An id of 0 drops the id column, so such events print as "time | type | source |
            // message" with four fields instead of five.
            if (id == 0)
            {
                // TraceEventCache.DateTime is in UTC, so it is converted to local time before
                // formatting; eventCache must not be null here.
                WriteLine(string.Format("{0} | {1} | {2} | {3}", SeverityTimeFormatter.FormatTime(eventCache.DateTime.ToLocalTime()), eventType, source, message));
            }
            else
            {
                WriteLine(string.Format("{0} | {1} | {2} | {3} | {4}", SeverityTimeFormatter.FormatTime(eventCache.DateTime.ToLocalTime()), eventType, source, id, message));
            }
            // Flushing after every event makes each line appear immediately, without waiting for
            // the buffer to fill or the listener to close.
            Flush();
        }
        
        /// <summary>
        /// Записывает в выходной поток сообщение для определенного источника.
        /// </summary>
        /// <param name="eventCache">Объект TraceEventCache, который содержит информацию для данного трассировочное события.</param>
        /// <param name="source">Имя трассирующего источника, которое вызвало этот метод.</param>
        /// <param name="eventType">Одно из значений перечисления TraceEventType, указывающее тип события,вызвавшего точку трассировки.</param>
        /// <param name="id">Числовой идентификатор события.</param>
        /// <param name="format">Формат, который содержит нулевые или более элементы формата в соответствии с объектом args.</param>
        /// <param name="args">Объект, содержащий объекты для форматирования.</param>
        public override void TraceEvent(TraceEventCache eventCache, string source, TraceEventType eventType, int id, string format, params object[] args)
        {
            // A null args array means there is nothing to substitute, so format is written as-is
            // and any braces in it stay literal.
            if (args != null)
            {
                // string.Format throws FormatException if format references an index beyond args
                // or has unbalanced braces.
                TraceEvent(eventCache, source, eventType, id, string.Format(format, args));
            }
            else
            {
                TraceEvent(eventCache, source, eventType, id, format);
            }
        }
    }
}
