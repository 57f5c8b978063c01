/*
 * Writes timestamped trace lines to a per-day text file on external storage and echoes the file to
 * the console. One shared instance is created on first use of Instance; it reads the AppTracing
 * property and, if that is set, starts tracking. StartTracking creates the day's file with a
 * header of app, device and shop details. AddLog then appends lines, but only while
 * IsStartTracingEvents is true. Both file methods derive the same name from the build version and
 * today's date, so calls on one day share one file.
 */
using System;
using System.IO;
using Android.OS;
using Java.IO;
using Environment = System.Environment;
using File = Java.IO.File;
using FileNotFoundException = Java.IO.FileNotFoundException;
using FileOutputStream = Java.IO.FileOutputStream;
using FileWriter = Java.IO.FileWriter;

namespace BELLERA.BRIRITRO.TaskFlow.Core
{
    /// <summary>
    /// Class: Event Log Manager
    /// Purpose of this class is to handle log messsage/event to Taskflow log file.
    /// </summary>
    public sealed class EventLogManager
    {
        /// <summary>
        /// Static initializers run in textual order, so this path is set before the Instance
        /// initializer below runs the constructor, which may call StartTracking and use the path.
        /// </summary>
        private static string _eventLogFilePath = "/TaskFlow/EventLogs";
        public static string EVENT_LOG_FILE_PATH { get => _eventLogFilePath; set => _eventLogFilePath = value; }

        private EventLogManager()
        {
            // When this class start first time, will load file setting and check if developer allow to generator log file for this session

            if (Xamarin.Forms.Application.Current != null)
            {
                // The property is read only when a Xamarin.Forms Application exists; without one,
                // tracing stays off.
                IsStartTracingEvents = Convert.ToBoolean(Properties.GetApplicationProperty("AppTracing"));
            }
            else
            {
                IsStartTracingEvents = false;
            }

            if (IsStartTracingEvents)
            {
                StartTracking();
            }
           
        }

        /// <summary>
        /// The instance
        /// </summary>
        public static EventLogManager Instance { get; } = new EventLogManager();
        /// <summary>
        /// Event log can be turn on/off by developer so they can manage log files.
        /// </summary>
        private bool _isStartTracingEvents;
        public bool IsStartTracingEvents { get => _isStartTracingEvents; set => _isStartTracingEvents = value; }

        /// <summary>
        /// Start Tracking message or server event
        /// </summary>
        public void StartTracking()
        {            
            // CreateEventLogFile catches its own write errors, so the flag is set even when the
            // header could not be written.
            CreateEventLogFile();
            IsStartTracingEvents = true;
        }
        public void StopTracking()
        {
            // Only the flag is cleared. The file and the TracingFilePath property stay, and a
            // later StartTracking on the same day appends to the same file.
            IsStartTracingEvents = false;            
        }
        /// <summary>
        /// Ghi log message
        /// </summary>
        /// <param name="evenName">Log event code, Server Request, Server Respond, ViewModel Request, View Group Tapped, Show Activities Group, etc ...</param>
        /// <param name="message">details event info, server endpoint, view action detials, etc ...</param>
        public void AddLog(TracingEvent evenName, string message)
        {
            // Calls made while tracing is off are dropped, not buffered.
            if (!IsStartTracingEvents) return;
            // An example line is "14:05:09.123 | <text> | message", where <text> is what
            // ExtensionMethod.GetDescription returns for the event.
            string _logMessage = $"{DateTime.Now.ToString("HH:mm:ss.fff")} | {ExtensionMethod.GetDescription(evenName)} | {message}";
            WriteDataToFile(_logMessage);
        }

        /// <summary>
        /// Reads a file relative to the Personal folder. Any failure, such as a missing file,
        /// returns Constant.FILE_ERROR instead of throwing, so callers must compare the result
        /// against it.
        /// </summary>
        public string LoadText(string filename)
        {
            try
            {
                var _derectoryFilepath = Environment.GetFolderPath(Environment.SpecialFolder.Personal);

                var combinedPath = Path.Combine(_derectoryFilepath, filename);
                return System.IO.File.ReadAllText(combinedPath);
            }
            catch (Exception ex)
            {
                System.Console.WriteLine(ex.ToString());
                return Constant.FILE_ERROR;
            }

        }

        private void CreateEventLogFile()
        {
            string _file_path = null;
            // java.io.File resolves the leading '/' under dir, giving
            // .../TaskFlow/EventLogs/Taskflow_<version>_<dd-MM-yyyy>.txt.
            string fileName = $"/Taskflow_{Constant.BUILD_VERSION}_{DateTime.Now.ToString("dd-MM-yyyy")}.txt";

            File dir = new File(Android.OS.Environment.ExternalStorageDirectory.AbsolutePath + EVENT_LOG_FILE_PATH);
            dir.Mkdirs();
            _file_path = new File(dir, fileName).ToString();
            // Stores the path so that other code can find the current log file.
            Properties.SetApplicationProperty("TracingFilePath", _file_path);

            if (System.IO.File.Exists(_file_path))
            {
                // Do not clear old data, continue to write to existing log file, since all date log will be on the same file.
            }
            else
            {
                // Create new file if it does not exist, Write Adnvice information

                string _logMessage = string.Empty;
                _logMessage += "****************************************";
                _logMessage += $"\nApp Version : {Constant.BUILD_VERSION} {Constant.BUILD_NUMBER}";
                _logMessage += $"\nDevice : {Xamarin.Essentials.DeviceInfo.Platform.ToString()} {Xamarin.Essentials.DeviceInfo.Model}\nOS: {Xamarin.Essentials.DeviceInfo.VersionString}";
                _logMessage += "\n****************************************";

                // The header also records the configured webshop URL and shop id.
                _logMessage += $"\nUrl : {System.Convert.ToString(Properties.GetApplicationProperty("WEBSHOPURL", true))}";
                _logMessage += $"\nShop Id : {System.Convert.ToString(Properties.GetApplicationProperty("WEBSHOPID", true))}";
                _logMessage += "\n";
                _logMessage += $"\n >>>>> Start Tracking : {DateTime.Now.ToString("dd-MM-yyyy")} <<<<< \n";


                try
                {
                    // This branch runs only for a new file, so OpenOrCreate creates it and the
                    // header becomes its first content.
                    var streamWriter = new FileStream(_file_path, FileMode.OpenOrCreate);
                    var sw = new StreamWriter(streamWriter);
                    sw.WriteLine(_logMessage);
                    sw.Flush();
                    sw.Close();
                }
                catch (Exception ex)
                {
                    System.Console.WriteLine(ex.ToString());
                    System.Console.ReadLine();
                }
            }

        }
        /// <summary>
        /// The path is recomputed from today's date instead of being read from TracingFilePath.
        /// After midnight, lines therefore go to a new file that has no header, because only
        /// CreateEventLogFile writes one.
        /// </summary>
        private void WriteDataToFile(string text)
        {
            string _file_path = null;
            string fileName = $"/Taskflow_{Constant.BUILD_VERSION}_{DateTime.Now.ToString("dd-MM-yyyy")}.txt";

            File dir = new File(Android.OS.Environment.ExternalStorageDirectory.AbsolutePath + EVENT_LOG_FILE_PATH);

            dir.Mkdirs();
            _file_path = new File(dir, fileName).ToString();

            try
            {
                // OpenOrCreate combined with the seek to the end appends; without the seek, the
                // write would overwrite the start of the file.
                FileStream fileStream = new FileStream(_file_path, FileMode.OpenOrCreate, FileAccess.Write);

                StreamWriter streamWriter = new StreamWriter(fileStream);
                streamWriter.BaseStream.Seek(0, SeekOrigin.End);
                Log(text, streamWriter);
                streamWriter.Close();

                // The file is then reopened for reading, and the whole log, not only the new line,
                // is echoed to the console on every AddLog.
                fileStream = new FileStream(_file_path, FileMode.OpenOrCreate, FileAccess.Read);
                StreamReader r = new StreamReader(fileStream);
                r.BaseStream.Seek(0, SeekOrigin.Begin);

                DumpLog(r);
            }
            catch (Exception ex)
            {
                System.Console.WriteLine(ex.ToString());
                System.Console.ReadLine();
            }
        }

        private void Log(string logMessage, StreamWriter w)
        {
            // The newline is written before the entry rather than after it, so each entry starts
            // on a fresh line.
            w.Write("\n");
            w.Write(logMessage);
            w.Flush();

        }
        private void DumpLog(StreamReader r)
        {
            // Peek returns -1 at the end of the stream, which ends the loop; Close also closes the
            // underlying FileStream.
            while (r.Peek() > -1)
            {
                System.Console.WriteLine(r.ReadLine());
            }
            r.Close();
        }
       
    }
   
}
