/*
 * Wraps a FileStream so a file on a non-system drive can be closed across a suspend and reopened
 * afterwards. Create decides whether a path needs the wrapper, and each wrapper registers itself
 * in a static list that EmbeddedConfig walks through Suspend and Resume. Suspending records the
 * position, length and capabilities, then closes the stream. While the stream is closed,
 * properties answer from the recorded values, Position can still be set, writes are queued, and
 * Read, Seek and SetLength throw. Resuming reopens the file at the recorded position and replays
 * the queued writes in order.
 */
using System;
using System.IO;
using System.Collections.Generic;
using PRIRORA.UtilsLib.Platform;

namespace PRIRORA.EmbeddedUtils {
	public class PersistentFile : Stream {
	
		/// <summary>
		/// Guards fileStream and the recorded state of this one file; every member takes it.
		/// </summary>
		private object fileLock = new object();

		// data to perform resume
		private FileStream fileStream = null;
		private long position = 0;
		private long length = 0;
		private string path;
		private FileMode mode;
		private FileAccess access;
		private FileShare share;
		private bool canRead;
		private bool canSeek;
		private bool canWrite;
		/// <summary>
		/// Copies of writes made while suspended, in call order; they are replayed and cleared on
		/// resume.
		/// </summary>
		private List<byte[]> seekWriteList = new List<byte[]>();

		// The one and only list of persistent files
		private static readonly List<PersistentFile> persistentFiles = new List<PersistentFile>();

		/// <summary>
		/// On Windows Embedded, the path D:\data\log.bin resolves to root D:\ and gets a wrapper. A
		/// path on C, or a UNC root without a drive colon, gets a plain FileStream. Relative paths
		/// are resolved against the current directory first.
		/// </summary>
		public static Stream Create(string path, FileMode mode, FileAccess access, FileShare share) {
			if (ProcessUtil.IsRunningOnWindowsEmbedded) {
				string sFilePath = Path.GetFullPath (path);
				string sVolume = Path.GetPathRoot (sFilePath).ToUpper ();

				if (sVolume.Length < 3 || sVolume [1] != ':')
					return new FileStream (path, mode, access, share);

				char cDrvLetter = sVolume [0];
				if (cDrvLetter == 'C')
					return new FileStream (path, mode, access, share);

				return new PersistentFile (path, mode, access, share);
			}
			else
				return new FileStream(path, mode, access, share);
		}
		
		/// <summary>
		/// The file is opened here, so an open failure throws before the object is registered.
		/// </summary>
		protected PersistentFile(string path, FileMode mode, FileAccess access, FileShare share) : base() {
			lock (fileLock) {
				this.path = path;
				this.mode = mode;
				this.access = access;
				this.share = share;

				fileStream = new FileStream(path, mode, access, share);

				// Add file to list of all persistent files
				lock(persistentFiles)
					persistentFiles.Add (this);
			}
		}

		/// <summary>
		/// Counts every registered file, including one already closed by an earlier suspend.
		/// </summary>
		internal static int Suspend() {
			int res = 0;
			lock (persistentFiles) {
				foreach (PersistentFile file in persistentFiles) {
					file.SuspendFile ();
					++res;
				}
			}
			return res;
		}

		/// <summary>
		/// Counts only files that reopened; a failure is logged and left out of the count.
		/// </summary>
		internal static int Resume() {
			int res = 0;
			lock (persistentFiles) {
				foreach (PersistentFile file in persistentFiles) {
					if (file.ResumeFile ())
						++res;
				}
			}
			return res;
		}

		private void SuspendFile() {
			lock (fileLock) {
				if (fileStream != null) {
					position = fileStream.Position;
					length = fileStream.Length;
					canRead = fileStream.CanRead;
					canSeek = fileStream.CanSeek;
					canWrite = fileStream.CanWrite;

					fileStream.Dispose ();
					fileStream = null;
				}
			}
		}

		private bool ResumeFile() {
			lock (fileLock) {
				try {
					// Create and Truncate would wipe the file and CreateNew would fail because it
					// exists, so reopening uses Open. Other modes are reused as given.
					FileMode resumeMode = (mode == FileMode.Create || mode == FileMode.CreateNew || mode == FileMode.Truncate) ? FileMode.Open : mode;
					fileStream = new FileStream (path, resumeMode, access, share);
					// Queued writes are replayed back to back from the saved or last-set position.
					fileStream.Position = position;

					foreach (byte[] buf in seekWriteList)
						fileStream.Write (buf, 0, buf.Length);
					seekWriteList.Clear ();
				}
				catch (Exception ex) {
					Console.WriteLine ("PersistentFile.Resume: {0}.", ex);
					return false;
				}
				return true;
			}
		}

		/// <summary>
		/// While suspended, answers with the value captured at suspend; the same applies to CanSeek
		/// and CanWrite.
		/// </summary>
		public override bool CanRead {
			get {
				lock (fileLock) {
					return fileStream != null ? fileStream.CanRead : canRead;
				}
			}
		}

		public override bool CanSeek {
			get {
				lock (fileLock) {
					return fileStream != null ? fileStream.CanSeek : canSeek;
				}
			}
		}

		public override bool CanWrite {
			get {
				lock (fileLock) {
					return fileStream != null ? fileStream.CanWrite : canWrite;
				}
			}
		}

		public override void Flush() {
			lock (fileLock) {
				if (fileStream != null)
					fileStream.Flush ();
			}
		}

		/// <summary>
		/// While suspended, returns the length captured at suspend, without any queued writes.
		/// </summary>
		public override long Length {
			get {
				lock (fileLock) {
					return fileStream != null ? fileStream.Length : length;
				}
			}
		}

		public override long Position {
			get {
				lock (fileLock) {
					return fileStream != null ? fileStream.Position : position;
				}
			}
			// While suspended, the value is stored and becomes the reopen position on resume.
			set {
				lock (fileLock) {
					if (fileStream != null)
						fileStream.Position = value;
					else
						position = value;
				}
			}
		}

		public override int Read(byte[] buffer, int offset, int count) {
			lock (fileLock) {
				if (fileStream == null)
					throw new IOException ("The file is suspended.");

				return fileStream.Read (buffer, offset, count);
			}
		}

		public override long Seek(long offset, SeekOrigin origin) {
			lock (fileLock) {
				if (fileStream == null)
					throw new IOException ("The file is suspended.");

				return fileStream.Seek (offset, origin);
			}
		}

		public override void SetLength(long value) {
			lock (fileLock) {
				if (fileStream == null)
					throw new IOException ("The file is suspended.");

				fileStream.SetLength (value);
			}
		}

		public override void Write(byte[] buffer, int offset, int count) {
			lock (fileLock) {
				// With an open stream, argument checks are left to FileStream.
				if (fileStream != null) {
					fileStream.Write (buffer, offset, count);
					return;
				}

				// These checks follow the Stream.Write argument rules for the queued copy; a count
				// of zero queues nothing.
				if (buffer == null) throw new ArgumentNullException("buffer");

				if (offset < 0) throw new ArgumentOutOfRangeException("offset");

				if (count < 0) throw new ArgumentOutOfRangeException("count");

				if (count > 0) {
					if (offset + count > buffer.Length) throw new ArgumentException();
					// Copying the slice keeps later changes to the caller's buffer out of the
					// queue. With offset 2 and count 3 on a 10-byte buffer, bytes 2 to 4 are
					// queued.
					byte[] target = new byte[count];
					Array.Copy (buffer, offset, target, 0, count);
					seekWriteList.Add (target);
				}
			}
		}

		public override void Close() {
			base.Close ();
		}

		/// <summary>
		/// Unregisters the file so later Suspend and Resume passes skip it, then closes the
		/// underlying stream.
		/// </summary>
		protected override void Dispose(bool disposing) {
			base.Dispose (disposing);
			if (disposing) {
				lock (fileLock) {
					if (fileStream != null) {
						lock(persistentFiles)
							persistentFiles.Remove (this);
						fileStream.Dispose ();
					}
				}
			}
		}
	}
}
