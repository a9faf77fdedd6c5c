using System.Collections.Generic;
using System.IO;
using System.Linq;
using PRIRORA.UtilsLib.FileRotate;
using Xunit;

namespace NetworkIO.Tests.UtilsLib
{
    /// <summary>
    /// The rotated files behind the SolraLor snapshot sync: only the newest files are kept, and a
    /// read falls back to an older file when the newest cannot be read.
    /// </summary>
    public class FileRotatorTests
    {
        private sealed class Composer : IComposesSequencedFilePaths
        {
            private readonly string m_directory;

            public Composer(string directory) { m_directory = directory; }

            public IEnumerable<ulong> InitialSequenceNumbers =>
                Directory.GetFiles(m_directory, "snap_*.txt").Select(path => ulong.Parse(Path.GetFileNameWithoutExtension(path).Substring(5)));

            public string ComposeFilePath(ulong sequenceNumber) => Path.Combine(m_directory, "snap_" + sequenceNumber + ".txt");
        }

        private static bool Write(string text, string path)
        {
            File.WriteAllText(path, text);
            return true;
        }

        private static string Read(string path)
        {
            var text = File.ReadAllText(path);
            return text == "corrupt" ? null : text;
        }

        [Fact]
        public void KeepsTheNewestFilesAndReadsTheNewestReadableOne()
        {
            var directory = Path.Combine(Path.GetTempPath(), "FileRotatorTests_" + Path.GetRandomFileName());
            Directory.CreateDirectory(directory);
            try
            {
                var composer = new Composer(directory);
                var rotator = new FileRotator(composer, 2, null);
                for (ulong sequenceNumber = 1; sequenceNumber <= 3; sequenceNumber++)
                    Assert.True(rotator.WriteToRotatedFile(new RotatedFileWriteOperation<string>("state " + sequenceNumber, sequenceNumber, Write)));

                Assert.Equal(new ulong[] { 2, 3 }, composer.InitialSequenceNumbers.OrderBy(n => n));

                File.WriteAllText(composer.ComposeFilePath(3), "corrupt");
                var restarted = new FileRotator(composer, 2, null);
                restarted.InitialiseFromExistingSequenceNumbers();

                var read = restarted.ReadFromRotatedFile(new RotatedFileReadOperation<string>(Read), out var readNumber, out var readPath);

                Assert.Equal("state 2", read);
                Assert.Equal(2UL, readNumber);
                Assert.True(restarted.AllFilesStatuses.Single(status => status.SequenceNumber == 3).EventsLog.HasEvent(FileEvent.FailedRead));
            }
            finally
            {
                Directory.Delete(directory, true);
            }
        }
    }
}
