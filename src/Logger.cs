using System;
using System.IO;

namespace ZeroClientApp
{
    /// <summary>
    /// Provides centralized logging functionality with enhanced status reporting.
    /// </summary>
    public static class Logger
    {
        private static string logFile;
        private static string logDirectory = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
            "Melviren", "ClientApp", "logs");

        /// <summary>
        /// Gets the last logged status message.
        /// </summary>
        public static string LastStatus { get; private set; } = "Loading...";

        /// <summary>
        /// Static constructor initializes the log directory and cleans up old logs.
        /// </summary>
        static Logger()
        {
            try
            {
                if (!Directory.Exists(logDirectory))
                {
                    Directory.CreateDirectory(logDirectory);
                    System.Diagnostics.Debug.WriteLine($"[DEBUG] Created log directory: {logDirectory}");
                }

                CleanOldLogs();
                UpdateLogFile();
            }
            catch (Exception ex)
            {
                System.Diagnostics.Debug.WriteLine($"[ERROR] Failed to initialize logger: {ex.Message}\n{ex.StackTrace}");
            }
        }

        /// <summary>
        /// Updates the daily log file name to ensure logs are separated by date.
        /// </summary>
        private static void UpdateLogFile()
        {
            try
            {
                string today = DateTime.Now.ToString("yyyy-MM-dd");
                logFile = Path.Combine(logDirectory, $"BrokerAgent_{today}.log");
                System.Diagnostics.Debug.WriteLine($"[DEBUG] Log file path set to: {logFile}");
            }
            catch (Exception ex)
            {
                System.Diagnostics.Debug.WriteLine($"[ERROR] Failed to set log file path: {ex.Message}\n{ex.StackTrace}");
            }
        }

        /// <summary>
        /// Logs a message to the current log file and updates the LastStatus property.
        /// </summary>
        /// <param name="message">The message to log.</param>
        public static void Log(string message)
        {
            try
            {
                if (!logFile.Contains(DateTime.Now.ToString("yyyy-MM-dd")))
                {
                    UpdateLogFile();
                }

                string logMessage = $"{DateTime.Now:yyyy-MM-dd HH:mm:ss} - {message}";
                LastStatus = message;

                File.AppendAllText(logFile, logMessage + Environment.NewLine);
                System.Diagnostics.Debug.WriteLine($"[DEBUG] Log written: {logMessage}");
            }
            catch (Exception ex)
            {
                System.Diagnostics.Debug.WriteLine($"[ERROR] Failed to write log: {ex.Message}\n{ex.StackTrace}");
            }
        }

        /// <summary>
        /// Gets the path to the latest log file.
        /// </summary>
        /// <returns>The full path to the latest log file.</returns>
        public static string GetLatestLogFilePath()
        {
            try
            {
                string today = DateTime.Now.ToString("yyyy-MM-dd");
                string latestLogFile = Path.Combine(logDirectory, $"BrokerAgent_{today}.log");
                return latestLogFile;
            }
            catch (Exception ex)
            {
                System.Diagnostics.Debug.WriteLine($"[ERROR] Failed to get latest log file path: {ex.Message}\n{ex.StackTrace}");
                return null;
            }
        }

        /// <summary>
        /// Cleans up log files older than 30 days.
        /// </summary>
        private static void CleanOldLogs()
        {
            try
            {
                var logFiles = Directory.GetFiles(logDirectory, "*.log");
                DateTime cutoffDate = DateTime.Now.AddDays(-30);

                foreach (var file in logFiles)
                {
                    var fileInfo = new FileInfo(file);
                    if (fileInfo.CreationTime < cutoffDate)
                    {
                        fileInfo.Delete();
                        System.Diagnostics.Debug.WriteLine($"[DEBUG] Deleted old log file: {file}");
                    }
                }
            }
            catch (Exception ex)
            {
                System.Diagnostics.Debug.WriteLine($"[ERROR] Failed to clean old log files: {ex.Message}\n{ex.StackTrace}");
            }
        }
    }
}
