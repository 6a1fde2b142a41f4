using System;
using System.Globalization;
using System.Windows.Forms;

namespace VELRATO
{
    static class Program
    {
        /// <summary>
        /// Chooses the language from the system's UI language, then runs the main window.
        /// </summary>
        [STAThread]
        static void Main()
        {
            if (CultureInfo.CurrentUICulture.TwoLetterISOLanguageName == "zh")
                Serial.Language = 1;
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new FromShow());
        }
    }
}
