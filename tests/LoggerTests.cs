/*
 * Logger.Log is expected to append the message to a dated file under CommonApplicationData and to
 * keep it as LastStatus.
 */
using System;
using System.IO;
using Xunit;

namespace ZeroClientApp.Tests
{
    public class LoggerTests
    {
        [Fact]
        public void Log_AppendsToTodaysFile_AndKeepsTheLastStatus()
        {
            // The GUID makes the message unique, so a line left by an earlier run cannot satisfy
            // Contains.
            string message = "test message " + Guid.NewGuid();
            Logger.Log(message);
            string today = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
                "Melviren", "ClientApp", "logs", $"BrokerAgent_{DateTime.Now:yyyy-MM-dd}.log");
            Assert.Contains(message, File.ReadAllText(today));
            Assert.Equal(message, Logger.LastStatus);
        }
    }
}
