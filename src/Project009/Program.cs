/*
 * Starts the Windows Forms message loop with a GeoForm as the main window.
 */
using System;
using System.Windows.Forms;
using App.View;

namespace App
{
    static class Program
    {
        [STAThread]
        static void Main()
        {
            Application.Run(new GeoForm());
        }
    }
}
