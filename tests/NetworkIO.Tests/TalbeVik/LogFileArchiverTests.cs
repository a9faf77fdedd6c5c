using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using ICSharpCode.SharpZipLib.Zip;
using PRIRORA.Severity;
using PRIRORA.TalbeVik;
using PRIRORA.UtilsLib;
using Xunit;

namespace NetworkIO.Tests.TalbeVik
{
    /// <summary>
    /// The programs' log start-up: a log file the severity setter rolls over is zipped where it lies.
    /// </summary>
    [Collection("Console")]
    public class LogFileArchiverTests
    {
        [Fact]
        public void RolledOverLogFileIsZipped()
        {
            if (!SystemFilePaths.ProductFileStructureKnown)
            {
                SystemFilePaths.SetProductFileStructure("NetworkIOUpdater");
            }
            var setter = Singleton<SeveritySetter>.Instance;
            setter.EarlyInit(SystemFilePaths.BaseLogFileDir, SystemFilePaths.CurrentLogFileDir, null);
            LogFileArchiver.Init();

            string finished = setter.LogFilePath;
            long limit = setter.MaxLogFileSizeBytes;
            try
            {
                // Any line now takes the file past the limit.
                setter.MaxLogFileSizeBytes = 1;
                new SeverityTraceSource("LogFileArchiverTest", SourceLevels.All).TraceEvent(TraceEventType.Information, 0, "last line");
            }
            finally
            {
                setter.MaxLogFileSizeBytes = limit;
            }

            Assert.EndsWith("_Cont.log", setter.LogFilePath);
            string zipPath = Path.ChangeExtension(finished, "zip");
            for (int i = 0; i < 100 && File.Exists(finished); i++)
            {
                Thread.Sleep(100);
            }
            Assert.False(File.Exists(finished));
            using (var zip = new ZipFile(zipPath))
            {
                Assert.Equal(Path.GetFileName(finished), zip.Cast<ZipEntry>().Single().Name);
            }
        }
    }
}
