using System;
using System.IO;
using Xunit;

namespace Obberen.Tests
{
    public class CrashLogTests
    {
        [Fact]
        public void WriteLogRecordsTimeTypeAndMessage()
        {
            Directory.CreateDirectory(Constants.ConfigLocation);
            string message = "profile is locked " + Guid.NewGuid();

            CrashLog.Init();
            CrashLog.WriteLog(new InvalidOperationException(message));

            // FileShare.ReadWrite lets the test read the log while CrashLog may still hold it open
            // for writing.
            using (var reader = new StreamReader(new FileStream(Constants.LogLocation, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
            {
                // The message becomes part of a regex pattern; it holds no regex special
                // characters, and lines end in \r\n.
                Assert.Matches("Time: .+\r\nException: InvalidOperationException\r\nMessage: " + message + "\r\n", reader.ReadToEnd());
            }
        }
    }
}
