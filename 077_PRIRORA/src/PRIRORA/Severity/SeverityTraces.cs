using System.Diagnostics;

namespace PRIRORA.Severity
{
    /// <summary>
    /// Статический класс для работы с источниками трассировок.
    /// </summary>
    public static class SeverityTraces
    {
        /// <summary>
        /// All three sources are created together here, so the public properties are never null
        /// once the class has been touched.
        /// </summary>
        static SeverityTraces()
        {
            UserActionTrace = new SeverityTraceSource("UserAction", SourceLevels.Information, true, true);
            SystemEventTrace = new SeverityTraceSource("SystemEvent", SourceLevels.Information, true, true);
            // The important-events source differs from the other two only in the last constructor
            // argument.
            SystemEventAlwaysTrace = new SeverityTraceSource("SystemEventAlways", SourceLevels.Information, true, false);
        }

        private static SeverityTraceSource activePath;
        /// <summary>
        /// Источник трассировки для действий пользователя
        /// </summary>
        public static SeverityTraceSource UserActionTrace
        {
            get { return activePath; }
            private set { activePath = value; }
        }
        private static SeverityTraceSource optionsPosition;
        /// <summary>
        /// Источник трассировки для событий системы
        /// </summary>
        public static SeverityTraceSource SystemEventTrace
        {
            get { return optionsPosition; }
            private set { optionsPosition = value; }
        }
        private static SeverityTraceSource messageSet;
        /// <summary>
        /// Источник трассировки для важных событий системы
        /// </summary>
        public static SeverityTraceSource SystemEventAlwaysTrace
        {
            get { return messageSet; }
            private set { messageSet = value; }
        }

        /// <summary>
        /// Инициализация источников трассировок
        /// </summary>
        public static void Init()
        {
        }
    }
}
