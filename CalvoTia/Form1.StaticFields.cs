using Interfaces;
using System;
using System.Net; // Сетевые утилиты
using System.Runtime.Remoting;
using System.Windows.Forms;
using RALSABEXCommon;
using System.Diagnostics;  // Для работы с запуском исполняемых файлов/проверки запущен ли процесс, получения списка запущенных процессов
using Microsoft.CSharp.RuntimeBinder;
using Binder = Microsoft.CSharp.RuntimeBinder.Binder;

namespace CalvoTia
{
    public partial class Form1 : Form
    {
        /// <summary>
        /// Static, so shared by every Form1 instance: true sends errors to ERROR.LOG, false sends
        /// them to EXITCODE.LOG.
        /// </summary>
        private static bool bErrorToLogFile = true; // если true - то ошибки будут сохранятиься в ERROR.LOG, если false - то в EXITCODE.LOG
        private static bool bLanuchBySystemAccount = false; // Если true - то запускается мониторинг платформы через planificator по УЗ systems, которая должна существовать на всех серверах                                             

        /// <summary>
        /// Starts empty rather than null, so string comparisons and concatenation work before any
        /// switching subscription is set.
        /// </summary>
        public static String strCurrSubscriptionID = ""; // ID текущей коммутации для обработки внеочередных событий видеопоследовательностей
        /// <summary>
        /// Static and starts empty, so output from a started process can be appended without a null
        /// check.
        /// </summary>
        public static String strProcessAsyncOutput = ""; // Для отслеживания вывода asyn процесса.
    }
}
