using System;
using System.Windows.Forms;
using DigitalClockColors;

namespace AnalogClock
{
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [MTAThread]
        static void Main()
        {
            // Run blocks and pumps window messages until Form1 closes, then Main returns.
            Application.Run(new Form1());
        }
    }
}
