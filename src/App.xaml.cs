/*
 * Prepares the application on startup: it keeps the command-line arguments when there is exactly
 * one, creates a per-user log folder under the roaming application data path, hooks a handler for
 * unhandled exceptions, and opens MainWindow.xaml. When an exception goes unhandled, the handler
 * shows the error in a message box. It then writes a log file in that folder with the message and
 * the method names from the exception's stack, and tries to close the main window. The handler
 * builds its file path from logLocation, so it relies on ApplicationStart having run first.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Windows;

namespace NS_3D_Projection
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    [System.Security.Permissions.SecurityPermission(System.Security.Permissions.SecurityAction.Demand, Flags = System.Security.Permissions.SecurityPermissionFlag.ControlAppDomain)]
    public partial class App : System.Windows.Application
    {
        public static string[] cmdLineArgs;
        public static String logLocation;
        public String g_strSerialNumber = "< unknown >";
        private void ApplicationStart(object sender, System.Windows.StartupEventArgs e)
        {
            if (e != null)
            {
                // With zero or several arguments cmdLineArgs is left null, so any reader of it has
                // to check for null.
                if (e.Args.Length == 1)
                {
                    App.cmdLineArgs = e.Args;
                }
            }

            // Every start logs into this folder. Create makes only the AppData root folder, so
            // the subfolders added below are made here.
            App.logLocation = System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData, System.Environment.SpecialFolderOption.Create);
            App.logLocation += "\\Agilent\\3DImageViewer\\";
            Directory.CreateDirectory(App.logLocation);

            AppDomain currentDomain = AppDomain.CurrentDomain;
            // The handler is attached only after logLocation is set, so exceptions thrown earlier
            // in this method do not reach MyHandler.
            currentDomain.UnhandledException += new UnhandledExceptionEventHandler(MyHandler);

            this.StartupUri = new System.Uri("MainWindow.xaml", System.UriKind.Relative);
            // With this mode, closing the main window ends the application, which is what the
            // handler's final Close call relies on.
            System.Windows.Application.Current.ShutdownMode = System.Windows.ShutdownMode.OnMainWindowClose;
        }

        private static void MyHandler(object sender, UnhandledExceptionEventArgs args)
        {
            // ExceptionObject is typed as object, so it is cast back to Exception to reach its
            // message and stack.
            Exception e = (Exception)args.ExceptionObject;
            
            // Open a log file for both sections of error data.
            string LogFileName= App.logLocation + "UnhandledException.log";

            string strLocalDisplay = "An unhandled exception occurred somewhere in the application.\r\n";
            // Only one level of inner exception is reported; any deeper inner exceptions are not
            // included in the text.
            if (e.InnerException != null)
            {
                strLocalDisplay += "Exception Details: \r\n" + e.Message + "\r\n\r\n";
                strLocalDisplay += "Inner Exception Details: \r\n" + e.InnerException.Message;
            }
            else
            {
                strLocalDisplay += "Exception Details: \r\n" + e.Message;
            }


            string strFileLocations = "\r\n\r\nUpon clicking 'OK', the following files will be updated for troubleshooting purposes.\r\n\r\n   ";
            strFileLocations += LogFileName;
            strFileLocations += "\r\n\r\nPlease save these files and contact your NorveNo representative.";

            // The message box is shown before the log file is written.
            NS_3D_Projection.Utils.DisplayMessage(strLocalDisplay + strFileLocations, "Unhandled Application Exception");


            // File.Create truncates an existing file, so each unhandled exception replaces the
            // previous log rather than adding to it.
            using (FileStream LogFileStream = System.IO.File.Create(LogFileName))
            {
                // Write exception message
                try
                {
                    byte[] encodedString;
                    // Encoding.Unicode produces UTF-16 little-endian bytes, and GetBytes writes no
                    // byte-order mark, so the log must be read as UTF-16.
                    encodedString = System.Text.Encoding.Unicode.GetBytes(strLocalDisplay);
                    LogFileStream.Write(encodedString, 0, encodedString.Length);
                }
                catch(Exception ex)
                {

                }
                // Write Stackframe
                try
                {

                    strLocalDisplay = "\r\n\r\nCall Stack:\r\n";
                    byte[] encodedString;
                    encodedString = System.Text.Encoding.Unicode.GetBytes(strLocalDisplay);
                    LogFileStream.Write(encodedString, 0, encodedString.Length);
                }
                catch(Exception ex)
                {
                }

                // Get the call stack
                var stackTrace = new System.Diagnostics.StackTrace(e);
                // This is the exception's stack, from where it was thrown, not this handler's.
                var stackFrames = stackTrace.GetFrames();

                // Output the frames
                foreach (var stackFrame in stackFrames)
                {
                    try
                    {
                        // Only the bare method name is logged, without its type or line; a frame
                        // in a method named Load writes just "Load".
                        strLocalDisplay = stackFrame.GetMethod().Name + "\r\n";
                        byte[] encodedString;
                        encodedString = System.Text.Encoding.Unicode.GetBytes(strLocalDisplay);
                        LogFileStream.Write(encodedString, 0, encodedString.Length);
                    }
                    catch(Exception ex)
                    {
                    }
                }
                // Close and exit
                try
                {
                    LogFileStream.Close();
                }
                catch(Exception ex)
                {
                }
            }
            try
            {
                // Closing the main window ends the application under the OnMainWindowClose mode
                // set at startup; any failure here is ignored.
                Application.Current.MainWindow.Close();
            }
            catch(Exception ex)
            {
            }
        }
    }
}
