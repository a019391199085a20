/*
 * Asynchronous process-wide logger: each call formats a pipe-separated line and queues it for a
 * single low-priority worker thread, which writes it to the console and to a daily log file, while
 * the most recent 1024 lines are also kept in memory. The worker holds the file from opening to
 * closing. It flushes when asked, when buffering is off, after more than 1024 unflushed lines or
 * after 20 seconds, and it opens a new file when the UTC date or the requested file prefix
 * changes. A file replaced because the date changed is gzip-compressed on its own thread, after
 * which log files older than three days are deleted. Flush and prefix-change requests travel as
 * control tags in the same queue, so the worker sees them in order with the lines. Once Shutdown
 * has completed the queue and the worker has exited, each later line is written synchronously by
 * opening and closing the file around it.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using LandeRo.Types;
using LandeRo.Utils;

namespace LandeRo {

	/// <summary>
	/// The constructor is private, so the only instance comes from the Lazy creator, and creating
	/// that instance starts the worker thread.
	/// </summary>
	public class MTLogger {

		/// <summary>
		/// Lazy gives thread-safe one-time construction; _instance only caches its value so later
		/// calls skip the Lazy lookup.
		/// </summary>
		private static readonly Lazy<MTLogger> _instanceCreator = new Lazy<MTLogger>(CreateLoggerInstance);
		/// <summary>
		/// Both separators are accepted so GetCsFileName can strip directories from caller paths in
		/// either Windows or Unix form.
		/// </summary>
		private static readonly char[] Slashes = new[] {'/', '\\'};
		/// <summary>
		/// Static and shared by all callers; while false, the worker flushes after every batch it
		/// drains.
		/// </summary>
		private static          bool   _isBuffering = true;
		private static          MTLogger _instance;

		/// <summary>
		/// Gates both WriteToConsole and ShowError, so with the default false nothing, not even the
		/// logger's own errors, reaches the console.
		/// </summary>
		public static bool CanWriteToConsole = false;

		public static MTLogger GetLogger() {
			// Every thread stores the same Lazy value into _instance, so the unsynchronized
			// assignment still yields one logger.
			return _instance ?? (_instance = _instanceCreator.Value);
		}

		private static MTLogger CreateLoggerInstance() {
			return new MTLogger();
		}

		// Log process - level
		public volatile MTLogLevel LogLevel = MTLogLevel.DEBUG;

		/// <summary>
		/// Fixed subfolder name under logs, used both for new file names and for the old-log
		/// cleanup search.
		/// </summary>
		private const string LogType       = "client";
		private const int    CompressBufferSize = 65536;
		private const int    CompressThrottlingSleepDelay = 200;
		/// <summary>
		/// Age limit in days passed to DeleteOldLogs after each compression attempt.
		/// </summary>
		readonly        long               _keepLogsDays           = 3;
		/// <summary>
		/// Used as the buffer size of both the FileStream (bytes) and the StreamWriter (chars).
		/// </summary>
		private const   int                LogBufferSize           = 2 * 1024;
		private const   int                LogFlushIntervalSeconds = 10;
		/// <summary>
		/// Capacity of the in-memory ring of recent lines that GetLastLogEntries returns and
		/// SwitchLogFile copies into each new file.
		/// </summary>
		private const   int                MaxLogBufferLength      = 1024;
		private const   bool               CompressRotated         = true;
		/// <summary>
		/// The worker flushes once more than this many lines, so 1025 or more, were written since
		/// the last flush.
		/// </summary>
		private const   long               MaxUnflushedLines       = 1024;
		/// <summary>
		/// Control strings placed in _logEntries beside real lines; formatted lines always start
		/// with a timestamp, so they never equal these tags.
		/// </summary>
		private const   string             ShouldFlushTag          = "\x1";
		private const   string             HasNewLogFilePrefixTag  = "\x2";

		private readonly string                         _logBaseDir;
		private          string                         _logFileName;
		private          string                         _logFilePrefix = "default";
		/// <summary>
		/// Stream and writer are set together when a file opens and cleared together by CloseFile;
		/// a non-null _logWriter is what the worker treats as an open file.
		/// </summary>
		private          FileStream                     _logStream;
		private          StreamWriter                   _logWriter;
		/// <summary>
		/// UTC date the open file was named for; the worker compares it with today's date to decide
		/// on rotation.
		/// </summary>
		private          DateTime                       _logFileDate;
		private readonly long                           _currentProcessId;
		/// <summary>
		/// Longest time the worker lets written lines sit unflushed; also sets how long it waits
		/// for new entries.
		/// </summary>
		private readonly TimeSpan                       MaxUnflushedTime = TimeSpan.FromSeconds(20);
		/// <summary>
		/// Set on any failure to create, open or write the file, and no code here sets it back to
		/// false, so from then on lines go only to the console.
		/// </summary>
		private          volatile bool                  _isConsoleOnly   = false;
		/// <summary>
		/// Signaled in the worker's finally block; LogMessageSync and ShutdownLogger block on it.
		/// </summary>
		private readonly ManualResetEvent               _workerFinishedEvent  = new ManualResetEvent(false);
		/// <summary>
		/// Reset by NeedFlush before it queues a flush tag, and set after a flush, by CloseFile, or
		/// when a flush is requested with no file open, so a waiting Flush() returns.
		/// </summary>
		private readonly ManualResetEvent               _dataFlushedEvent     = new ManualResetEvent(false);
		/// <summary>
		/// Bounded to 100000 pending entries; Log uses TryAdd without a timeout, so it does not
		/// block when the queue is full.
		/// </summary>
		private readonly BlockingCollection<string>     _logEntries           = new BlockingCollection<string>(100000);
		/// <summary>
		/// Ring of recent lines trimmed by Log, with its size tracked separately in
		/// _logBufferLength through Interlocked.
		/// </summary>
		private readonly ConcurrentQueue<string>        _logBuffer            = new ConcurrentQueue<string>();
		private volatile int                            _logBufferLength;
		/// <summary>
		/// Starts signaled and acts as a binary lock not tied to a thread: TryOpenFile takes it and
		/// keeps it while the file is open, and whoever closes the file releases it with
		/// LeaveOpenFileSection.
		/// </summary>
		private readonly AutoResetEvent                 _canOpenFileEvent     = new AutoResetEvent(true);
		/// <summary>
		/// Prefix requested through LogFilePrefix but not yet in use; it is cleared by
		/// compare-exchange only when the worker has switched to exactly this value, so a newer
		/// request made meanwhile is kept.
		/// </summary>
		private volatile string                         _newLogFilePrefix;
		/// <summary>
		/// Raised synchronously on the logging thread with the Unix-millisecond timestamp, level
		/// and message (exception text included) before the line is queued; handler exceptions are
		/// caught.
		/// </summary>
		public event     Action<long, MTLogLevel, string> OnLogAdd;

		/// <summary>
		/// Resolves the log base directory, falling back first to a folder under the user profile
		/// and then to console-only mode, and finally starts the worker.
		/// </summary>
		private MTLogger() {
			Process process = Process.GetCurrentProcess();

			try {
				// If reading the id throws, _currentProcessId stays 0, and that 0 then appears in
				// every line and in the process-id suffixed fallback file name.
				_currentProcessId = process.Id;
			}
			catch { }

			try {
				// GetDirectoryName returns null for a null module name, and concatenating null
				// yields just "/data/".
				string logBaseDir = Path.GetDirectoryName(process.MainModule?.FileName) + "/data/";
				// The || short-circuits, so on Linux and macOS the executable's folder is never
				// checked and the profile folder is used directly.
				if(RuntimeInformation.IsOSPlatform(OSPlatform.Linux) ||
				   RuntimeInformation.IsOSPlatform(OSPlatform.OSX)   ||
				   !CheckDirWritability(logBaseDir)) {
					logBaseDir = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile) + "/.config/moontrader-data/data/";
					if(!CheckDirWritability(logBaseDir)) {
						// _logBaseDir stays null in this case, and DeleteOldLogs returns early on
						// that.
						_isConsoleOnly = true;
						ShowError("UNABLE TO OPEN LOG FILE! WILL LOG ONLY TO CONSOLE!");
						logBaseDir = null;
					}
				}

				_logBaseDir = logBaseDir;
			}
			catch(Exception e) {
				_isConsoleOnly = true;
				ShowError("UNABLE TO CHECK LOG DIR WRITABILITY! WILL LOG ONLY TO CONSOLE!", e);
			}

			// IsBackground is not set, so this is a foreground thread; it runs until the queue is
			// completed, which Shutdown does.
			Thread t = new Thread(LogWorker) {Name = "MTLogger.LogWorker", Priority = ThreadPriority.Lowest};
			t.Start();
		}

		/// <summary>
		/// Creates the directory part of the path and then asks LandeRoUtils for a writability
		/// check; any failure is reported and yields false. For "/app/data/", GetDirectoryName
		/// gives "/app/data", so the data folder itself is created, not only its parent.
		/// </summary>
		private static bool CheckDirWritability(string dirPath) {
			WriteToConsole($"Checking writability for '{dirPath}'");

			string dirName = Path.GetDirectoryName(dirPath);
			try {
				LandeRoUtils.CreateDirectory(dirName);
			}
			catch(Exception e) {
				ShowError($"Directory '{dirPath}' creation FAILED with exception", e);
				return false;
			}

			if(!LandeRoUtils.CheckDirectoryWritability(dirPath, out Exception e2)) {
				ShowError($"Directory '{dirPath}' writability check FAILED", e2);
				return false;
			}

			WriteToConsole($"Directory '{dirPath}' writability check passed");
			return true;
		}

		// Returns a copy of the latest saved log entries
		public string[] GetLastLogEntries() {
			// ToArray takes a snapshot, so entries that other threads add or trim during the copy
			// do not change the returned array.
			return _logBuffer.ToArray();
		}

		public string LogFileName => _logFileName;
		public string LogBaseDir => _logBaseDir;
		public string LogFilePrefix {
			// A pending prefix is reported before the worker has opened a file with it.
			get => _newLogFilePrefix ?? _logFilePrefix;
			set {
				// Setting the value already in effect or already pending does nothing, so
				// duplicate sets queue no extra tags.
				if(value != (_newLogFilePrefix ?? _logFilePrefix)) {
					_newLogFilePrefix = value;

					try {
						// The tag only wakes the worker and makes it stop draining so the rotation
						// check runs; the prefix itself travels in _newLogFilePrefix. Once the
						// queue is completed the tag is not queued, and an Add that races with
						// completion throws into the empty catch.
						if(!_logEntries.IsAddingCompleted)
							_logEntries.Add(HasNewLogFilePrefixTag);
					}
					catch { }
				}
			}
		}
		public static bool IsConsoleOnly {
			get {
				try {
					// Creates the logger, and with it the worker thread, if that has not happened
					// yet; true is reported if creation throws.
					return GetLogger()._isConsoleOnly;
				}
				catch {
					return true;
				}
			}
		}
		/// <summary>
		/// The setter goes through SetBuffering, which requests an asynchronous flush when
		/// buffering is turned off.
		/// </summary>
		public static bool IsBuffering  { get => _isBuffering; set => SetBuffering(value); }
		/// <summary>
		/// The worker completes adding in its finally block, so this turns true on Shutdown or when
		/// the worker exits after an error.
		/// </summary>
		private bool       IsWorkerStopped { get { return _logEntries.IsAddingCompleted; } }

		/// <summary>
		/// The static helpers pass their own captured caller values explicitly, so the Caller
		/// attributes here only take effect on direct instance calls.
		/// </summary>
		public void Log(MTLogLevel logLevel, string message, [CallerMemberName] string memberName = "", [CallerFilePath] string sourceFilePath = "", [CallerLineNumber] int sourceLineNumber = 0, Exception exception = null) {
			void InvokeOnLogAdd(long eventTimestamp, MTLogLevel level1, string message1) {
				// The delegate is copied to a local so a handler removed by another thread between
				// the check and the call cannot lead to invoking null.
				Action<long, MTLogLevel, string> h = OnLogAdd;
				if(h != null)
					try {
						h(eventTimestamp, level1, message1);
					}
					catch(Exception e) {
						ShowError("MTLogger.Log failed with exception (2)", e);
					}
			}

			try {
				// A level whose enum value is greater than LogLevel is dropped here, before the
				// event is raised or the line is formatted.
				if(logLevel > LogLevel) return;

				DateTimeOffset time      = DateTimeOffset.UtcNow;
				long           timestamp = time.ToUnixTimeMilliseconds();

				sourceFilePath = GetCsFileName(sourceFilePath);

				if(exception != null) {
					// The exception's ToString, stack trace included, is appended after a pipe, so
					// it becomes part of the message field seen by OnLogAdd and written to the
					// file.
					message += "|" + exception;
				}

				// Handlers run before the line is queued and receive the bare message without the
				// formatted prefix.
				InvokeOnLogAdd(timestamp, logLevel, message);

				string logLine = FormatLogLineFrom(logLevel, message, memberName, sourceFilePath, sourceLineNumber, time, timestamp);

				// After shutdown no worker drains the queue, so the line is written directly.
				if(_logEntries.IsAddingCompleted) {
					// need sync logging - worker finished
					LogMessageSync(logLine);
				}
				else {
					try {
						// TryAdd returns false instead of blocking when the bounded queue is full;
						// the catch covers CompleteAdding racing with the check above.
						_logEntries.TryAdd(logLine);
					}
					catch(InvalidOperationException) {
						// logging ended, swallow exception -> write sync
						LogMessageSync(logLine);
					}
				}

				// Every line past the level filter also enters the recent-lines ring, whether it
				// was queued or written synchronously.
				_logBuffer.Enqueue(logLine);

				// With 1024 entries already held, the 1025th enqueue raises the count to 1025,
				// which exceeds MaxLogBufferLength, so the count drops back to 1024 and the oldest
				// entry is dequeued.
				if(Interlocked.Increment(ref _logBufferLength) > MaxLogBufferLength) {
					Interlocked.Decrement(ref _logBufferLength);
					_logBuffer.TryDequeue(out string removedLogEntry);
				}
			}
			catch(Exception e) {
				ShowError("MTLogger.Log failed with exception (1)", e);
			}
		}

		private string FormatLogLineFrom(MTLogLevel logLevel, string message, [CallerMemberName] string memberName = "", [CallerFilePath] string sourceFilePath = "", [CallerLineNumber] int sourceLineNumber = 0, DateTimeOffset time = default(DateTimeOffset), long timestamp = 0) {
			if(time == default(DateTimeOffset)) time = DateTimeOffset.UtcNow;
			if(timestamp == 0) timestamp = time.ToUnixTimeMilliseconds();

			return $"{time:yyyy-MM-dd HH:mm:ss.fff}" +          // timeStamp
			       $"|{timestamp}" +                            // message timestamp: long type, epoch start from Unix epoc time, passed Millisecond value.
			       $"|{logLevel}" +                             // levelName
			       $"|{_currentProcessId}" +                    // currentProcessId
			       $"|{Environment.CurrentManagedThreadId}" +   // threadId
			       $"|{sourceFilePath}({sourceLineNumber})" +   // sourceFilePath
			       $".{memberName}" +                           // memberName
			       $"|{message}" +                              // message
			       $"|";
		}

		/// <summary>
		/// Waits for the worker to exit, so the two never hold the file at once, then writes and
		/// flushes one line, closes the file and releases the open-file section in finally.
		/// </summary>
		private void LogMessageSync(string msg) {
			try {
				_workerFinishedEvent.WaitOne();
			}
			catch(Exception e) {
				ShowError("MTLogger.SyncLogMsg failed with exception (1)", e);
			}

			WriteToConsole(msg);

			// Passing false skips replaying the ring buffer, so only this one line is appended.
			if(!_isConsoleOnly && TryOpenFile(false)) {
				try {
					WriteToFile(msg, true);
				}
				finally {
					CloseFile();
					LeaveOpenFileSection();
				}
			}
		}

		/// <summary>
		/// Opens today's file for the current prefix and, on success, returns true while still
		/// holding the open-file section; the caller must later call CloseFile and then
		/// LeaveOpenFileSection. On every false return the section has already been released, and
		/// failures after entering it switch the logger to console-only.
		/// </summary>
		private bool TryOpenFile(bool addLinesFromBuffer) {
			void CloseFileIfOpen() {
				// A stream still assigned here is reported as forgotten and closed, so it is not
				// leaked by the reopen.
				if(_logStream != null || _logWriter != null) {
					if(_logStream != null)
						ShowError($"MTLogger.TryOpenFile: logStream forgotten - '{_logStream.Name}'");

					CloseFile();
				}
			}

			// SHOULD BE CALLED ONLY FROM SYNC - LogMessageSync or LogWorker
			if(!TryEnterOpenFileSection()) return false;

			bool fullOperationDone = false;
			try {
				CloseFileIfOpen();

				if(_isConsoleOnly) return false;

				// Reads the pending prefix if there is one, so a requested change takes effect
				// with this open.
				string logFilePrefix = LogFilePrefix;
				string logFileName   = GetLogFileName(logFilePrefix, out DateTime fileDate);
				if(logFileName == null) {
					_isConsoleOnly = true;
					return false;
				}

				// The opened name can differ from the requested one when the -1 or process-id
				// suffix had to be used.
				FileStream newStream = TryOpenFileWithRetries(logFileName, out logFileName, 3);
				if(newStream == null) {
					_isConsoleOnly = true;
					return false;
				}

				try {
					// The writer is created before any field is assigned, so if this throws the
					// fields are untouched and only the new stream needs disposing.
					_logWriter   = new StreamWriter(newStream, Encoding.UTF8, LogBufferSize);
					_logStream   = newStream;
					_logFileName = logFileName;
					_logFilePrefix = logFilePrefix;
					Interlocked.CompareExchange(ref _newLogFilePrefix, null, logFilePrefix);
					_logFileDate = fileDate;
				}
				catch(Exception e) {
					_isConsoleOnly = true;
					ShowError("MTLogger.TryOpenFile failed with exception (2)", e);
					SafeDispose(newStream);
					return false;
				}

				// Replaying writes up to 1024 recent lines into the new file and flushes them at
				// once.
				if(addLinesFromBuffer) {
					try {
						string[] logBuffer = GetLastLogEntries();

						foreach(string logBufferLine in logBuffer)
							_logWriter.WriteLine(logBufferLine);

						_logWriter.Flush();
					}
					catch(Exception e) {
						_isConsoleOnly = true;
						ShowError("MTLogger.TryOpenFile failed with exception (3)", e);
						CloseFile();
						return false;
					}
				}

				// Marks success so the finally block keeps the section held for as long as the
				// file stays open.
				fullOperationDone = true;
				return true;
			}
			finally {
				if(!fullOperationDone)
					LeaveOpenFileSection();
			}
		}

		/// <summary>
		/// Creates {base}/logs/client and returns "{prefix}-yyyyMMdd.log" inside it for the current
		/// UTC day, e.g. prefix "default" gives ".../logs/client/default-&lt;yyyyMMdd&gt;.log".
		/// With logError true, a failure is logged through the queue instead of shown on the
		/// console; the worker uses this while its file is open.
		/// </summary>
		private string GetLogFileName(string logFilePrefix, out DateTime fileDate, bool logError = false) {
			void OutError(string message, Exception e) {
				if(logError)
					Log(MTLogLevel.ERROR, message, exception: e);
				else ShowError(message, e);
			}

			string logDir = $"{_logBaseDir}/logs/{LogType}";
			try {
				LandeRoUtils.CreateDirectory(logDir);
			}
			catch(Exception e) {
				OutError($"Can't create logs directory '{logDir}'", e);
				fileDate = default;
				return null;
			}

			// The date is returned with the name so the worker can notice the next UTC day.
			fileDate = DateTime.UtcNow.Date;
			return $"{logDir}/{logFilePrefix}-{fileDate:yyyyMMdd}.log";
		}

		/// <summary>
		/// Makes up to maxRetries opens per name, one second apart, over three passes: pass 0 uses
		/// the given name, pass 1 inserts "-1" before the extension, pass 2 inserts "-&lt;process
		/// id&gt;". For "default-&lt;yyyyMMdd&gt;.log" and process 4242 that is
		/// "default-&lt;yyyyMMdd&gt;.log", "default-&lt;yyyyMMdd&gt;-1.log", then
		/// "default-&lt;yyyyMMdd&gt;-4242.log"; with 3 retries that is at most nine attempts and
		/// six seconds of sleeping.
		/// </summary>
		private FileStream TryOpenFileWithRetries(string origFileName, out string openedFileName, int maxRetries, bool logError = false, int pass = 0) {
			void OutError(string message, Exception e) {
				if(logError)
					Log(MTLogLevel.ERROR, message, exception: e);
				else ShowError(message, e);
			}

			string fileName = origFileName;

			if(pass > 0) {
				long pid = pass == 1 ? 1 : _currentProcessId;
				int  ext = Path.GetExtension(fileName).Length;
				// The suffix goes before the extension: ".log" has length 4, so "-1" is inserted
				// four characters from the end.
				fileName = fileName.Insert(fileName.Length - ext, $"-{pid}");
			}

			for(int retry = 1; retry <= maxRetries; retry++) {
				try {
					// Append keeps existing content, and FileShare.ReadWrite lets other handles,
					// including another process, open the same file for writing while this one is
					// open.
					var fs = new FileStream(fileName, FileMode.Append, FileAccess.Write, FileShare.ReadWrite, LogBufferSize);
					openedFileName = fileName;
					return fs;
				}
				catch(Exception e) {
					// Only the last attempt of a pass reports an error; earlier attempts sleep and
					// retry.
					if(retry < maxRetries) {
						Thread.Sleep(1000);
						continue;
					}

					// An IOException is reported by its message only; other exceptions are passed
					// in full.
					if(e is IOException)
						OutError($"IOException while trying to open file '{fileName}'. Exception: {e.Message}.", null);
					else OutError($"Can't open log file '{fileName}'", e);

					// Passes 0 and 1 recurse into the next pass; after pass 2 the loop is left and
					// null is returned.
					if(pass <= 1)
						return TryOpenFileWithRetries(origFileName, out openedFileName, maxRetries, logError, pass + 1);

					break;
				}
			}

			openedFileName = null;
			return null;
		}

		private bool TryEnterOpenFileSection() {
			try {
				// Wait indefinitely to allow locking for closing file.
				// Safe because closing file isn't forever.
				_canOpenFileEvent.WaitOne();
				return true;
			}
			catch(Exception e) {
				ShowError($"MTLogger.TryEnterOpenFileSection failed with exception", e);
				// False is returned only if the wait itself throws.
				return false;
			}
		}

		private void LeaveOpenFileSection() {
			try {
				// Setting the event lets exactly one waiting or later TryEnterOpenFileSection
				// through.
				_canOpenFileEvent.Set();
			}
			catch(Exception e) {
				ShowError($"MTLogger.LeaveOpenFileSection failed with exception", e);
			}
		}

		/// <summary>
		/// Writes one line through the current writer and, if asked, flushes it; returns false if
		/// either step throws, and a null writer also ends as a caught exception and false.
		/// </summary>
		private bool WriteToFile(string message, bool shouldFlush = false) {
			try {
				_logWriter.WriteLine(message);
			}
			catch(Exception e) {
				ShowError($"Error writing to log file '{_logFileName}'", e);
				return false;
			}

			if(shouldFlush) {
				try {
					_logWriter.Flush();
				}
				catch(Exception e) {
					ShowError($"Error flushing log file '{_logFileName}'", e);
					return false;
				}
			}

			return true;
		}

		/// <summary>
		/// Queues a flush tag for the worker and, with waitUntilComplete, blocks without a timeout
		/// until _dataFlushedEvent is set. It returns at once if the queue is completed or adding
		/// throws.
		/// </summary>
		private void NeedFlush(bool waitUntilComplete = false) {
			try {
				if(_logEntries.IsAddingCompleted)
					return;

				// Reset comes before Add so a signal left from an earlier flush cannot release
				// this wait early.
				_dataFlushedEvent.Reset();
				_logEntries.Add(ShouldFlushTag);
			}
			catch {
				return;
			}

			if(waitUntilComplete) _dataFlushedEvent.WaitOne(); // not important is it ok or locked
		}

		/// <summary>
		/// Fields are exchanged to null before disposal, so a second caller finds null and disposes
		/// nothing twice; disposing the writer flushes its buffer into the stream first. The
		/// open-file section is not released here.
		/// </summary>
		private void CloseFile() {
			StreamWriter wasLogWriter = Interlocked.Exchange(ref _logWriter, null);
			if(wasLogWriter != null)
				SafeDispose(wasLogWriter);

			FileStream wasLogStream = Interlocked.Exchange(ref _logStream, null);
			if(wasLogStream != null)
				SafeDispose(wasLogStream);

			try {
				// Wakes any Flush() waiter, since closing has written out the buffered data.
				_dataFlushedEvent.Set();
			}
			catch { }
		}

		private static void SafeDispose(IDisposable obj) {
			if(obj != null)
				try {
					obj.Dispose();
				}
				catch { }
		}

		/// <summary>
		/// "/src/LandeRo/MTLogger.cs" gives start 13, after the last slash, and end 21, the length
		/// minus 3, yielding "MTLogger"; a name without ".cs" keeps its extension, and a null path
		/// gives "null".
		/// </summary>
		private static string GetCsFileName(string name) {
			if(name == null) return "null";

			int start = name.LastIndexOfAny(Slashes) + 1;
			int end   = name.Length - (name.EndsWith(".cs", StringComparison.InvariantCultureIgnoreCase) ? 3 : 0);
			return name.Substring(start, end - start);
		}

		/// <summary>
		/// Runs on its own thread until the queue is completed and drained. Each pass waits for
		/// entries, writes the drained batch, decides whether to flush, and checks whether the date
		/// or prefix needs a new file; the finally block closes the file, completes the queue and
		/// signals the end.
		/// </summary>
		private void LogWorker() {
			// default means no file has been opened yet; it is set when the first file opens.
			DateTime lastFlushedAt = default;

			int linesWrote = 0;

			// Milliseconds left until the 20-second unflushed limit: 15 seconds after the last
			// flush it returns 5000, and past the limit it returns 0 so TryTake does not wait.
			int GetWaitTimeout() {
				return Math.Max(0, (int)(MaxUnflushedTime - (DateTime.UtcNow - lastFlushedAt)).TotalMilliseconds);
			}

			bool EnsureFileOpened() {
				if(_logWriter != null)
					return true;

				return TryOpenFile(false);
			}

			// Takes one entry, waiting up to the timeout (60 seconds before the first file opens),
			// then drains all other queued entries without waiting; returns true when the queue is
			// completed and empty, which ends the main loop.
			bool ShouldBreakLoop(out bool shouldFlush) {
				shouldFlush = false;

				int timeout = lastFlushedAt == default(DateTime) ? 60000 : GetWaitTimeout();

				if(_logEntries.TryTake(out string msg, timeout)) {
					// A prefix tag alone opens no file; the file with the new prefix is opened by
					// the rotation step or, if none is open, by the next real line.
					if(!_isConsoleOnly && msg != HasNewLogFilePrefixTag) {
						// An open failure switches to console-only; on success the first open
						// starts the flush clock.
						if(!EnsureFileOpened())
							_isConsoleOnly = true;
						else if(lastFlushedAt == default(DateTime))
							lastFlushedAt = DateTime.UtcNow;
					}

					do {
						// continue in a do-while jumps to its condition, so the next entry is
						// still taken.
						if(msg == ShouldFlushTag) {
							shouldFlush = true;
							continue;
						}

						// Draining stops at a prefix tag so the main loop can switch files before
						// later lines are written; the rest stay queued.
						if(msg == HasNewLogFilePrefixTag)
							return _logEntries.IsCompleted;

						WriteToConsole(msg);

						// On a write failure the file is closed and the open-file section
						// released, and every later line goes only to the console.
						if(!_isConsoleOnly && !WriteToFile(msg, false)) {
							_isConsoleOnly = true;
							//can't write to file - just swallow all messages till the end
							CloseFile();
							LeaveOpenFileSection();
						}

						// Counts lines since the last flush, including lines that only went to the
						// console.
						linesWrote++;
					} while(_logEntries.TryTake(out msg, 0));
				}

				return _logEntries.IsCompleted;
			}

			try {
				while(!_logEntries.IsCompleted) {
					bool shouldFlush;
					if(ShouldBreakLoop(out shouldFlush)) break;

					// With no file open, or once shutdown has begun, the flush and rotation steps
					// are skipped, and a pending Flush() is released when there is no file to
					// flush. After CompleteAdding the loop keeps draining until empty, and
					// CloseFile in the finally block writes out the rest.
					if(_logWriter == null || _logEntries.IsAddingCompleted) {
						if(shouldFlush && _logWriter == null) {
							try {
								_dataFlushedEvent.Set();
							}
							catch { }
						}

						continue;
					}

					DateTime now = DateTime.UtcNow;

					// With buffering on, 300 lines written and 21 seconds since the last flush,
					// the time limit alone triggers a flush; 1025 lines trigger it whatever the
					// time.
					shouldFlush
						= shouldFlush
					    || !_isBuffering
					    || linesWrote > MaxUnflushedLines
					    || (now - lastFlushedAt) > MaxUnflushedTime;

					// flush data to file
					if(shouldFlush) {
						try {
							_logWriter.Flush();
						}
						catch(Exception e) {
							ShowError("LogWorker unable to flush data", e);
						}

						lastFlushedAt = now;
						linesWrote    = 0;

						// Reached only if the queue completed during this pass; the finally block
						// then closes the file and CloseFile signals waiters.
						if(_logEntries.IsCompleted)
							break;

						try {
							_dataFlushedEvent.Set();
						}
						catch { }
					}

					// No new file is opened once shutdown has begun.
					if(_logEntries.IsAddingCompleted)
						continue;

					/* check for file rotation */

					bool sw = _logFileDate != now.Date;

					string newLogFilePrefix = _newLogFilePrefix;

					if(sw || newLogFilePrefix != null) {
						// The notice is written straight into the old file, not through the queue,
						// so it lands before that file is replaced.
						if(newLogFilePrefix != null)
							_logWriter.WriteLine(FormatLogLineFrom(MTLogLevel.DEBUG, $"Switching to log file with prefix '{newLogFilePrefix}'", "LogWorker", nameof(MTLogger)));

						string wasLogFileName = _logFileName;

						// SwitchLogFile runs while the worker still holds the open-file section,
						// which it keeps for the new file.
						bool newFileOpened = SwitchLogFile(newLogFilePrefix);
						if(newFileOpened) {
							// OK: new filename obtained
							Log(MTLogLevel.INFO, $"New log opened: '{_logFileName}', previous log: '{wasLogFileName}'");
							lastFlushedAt = now;

							// Only a date change compresses the previous file; after a prefix
							// change the old file is left as it is.
							if(sw)
							// ok: send prev log file into bg processing - archiving etc.
								StartCompressLogFile(wasLogFileName);
						}
						else {
							// all retries to open new filename fails, keep old log open if still opened
							_logFileDate = now.Date;
							// Together with the date reset above, this stops a retry on every
							// pass: the old file keeps receiving lines until the next UTC day or a
							// new prefix request.
							Interlocked.CompareExchange(ref _newLogFilePrefix, null, newLogFilePrefix);
						}
					}
				}
			}
			catch(Exception e) {
				ShowError("LogWorker failed with exception (1)", e);
			}
			finally {
				// The section is released only if the worker still holds a file; after a write
				// failure ShouldBreakLoop has already closed it and released the section.
				if(_logWriter != null) {
					CloseFile();
					LeaveOpenFileSection();
				}

				try {
					// Completes the queue even when the loop ended with an exception, so later Log
					// calls write synchronously instead of queuing.
					_logEntries.CompleteAdding();
				}
				catch(Exception e) {
					ShowError("LogWorker finalization failed with exception (2)", e);
				}

				try {
					// Lets LogMessageSync and ShutdownLogger proceed.
					_workerFinishedEvent.Set();
				}
				catch(Exception e) {
					ShowError("LogWorker finalization failed with exception (3)", e);
				}
			}
		}

		/// <summary>
		/// Opens the file for the new or current prefix and today's UTC date, seeds it with the
		/// recent-lines ring, and only then replaces the open writer and stream, so on failure the
		/// old file stays in use. Errors go through the queue because logError is set.
		/// </summary>
		private bool SwitchLogFile(string newLogFilePrefix) {
			FileStream newLogStream = null;

			try {
				string logFilePrefix = newLogFilePrefix ?? _logFilePrefix;
				string newLogFileName = GetLogFileName(logFilePrefix, out DateTime newFileDate, true);
				if(newLogFileName == null)
					return false;

				newLogStream = TryOpenFileWithRetries(newLogFileName, out newLogFileName, 3, true);
				if(newLogStream == null)
					return false;

				StreamWriter newLogWriter = new StreamWriter(newLogStream, Encoding.UTF8, LogBufferSize);
				// The new file starts with up to 1024 recent lines, some of which may already be
				// in the previous file.
				foreach(string logBufferLine in GetLastLogEntries())
					newLogWriter.WriteLine(logBufferLine);

				newLogWriter.Flush();

				// SUCCESS: newLogFileName obtained

				SafeDispose(Interlocked.Exchange(ref _logWriter, null));
				// The old writer disposed just above has already flushed its remaining buffer into
				// the old file.
				SafeDispose(Interlocked.Exchange(ref _logStream, null));

				_logWriter   = newLogWriter;
				_logStream   = newLogStream;
				// Clearing the local keeps the catch block from disposing the stream that is now
				// in use.
				newLogStream = null;

				_logFileName = newLogFileName;
				_logFilePrefix = logFilePrefix;
				Interlocked.CompareExchange(ref _newLogFilePrefix, null, logFilePrefix);

				_logFileDate = newFileDate;

				return true;
			}
			catch(Exception e) {
				// can't switch to new log
				Log(MTLogLevel.ERROR, $"TryOpenNewFile('{newLogFilePrefix ?? "<null>"}') failed with exception (1)", nameof(LogWorker), exception: e);
				SafeDispose(newLogStream);
				return false;
			}
		}

		/// <summary>
		/// Compression runs on its own lowest-priority thread so the worker does not wait for it;
		/// nothing starts once the worker has stopped.
		/// </summary>
		private void StartCompressLogFile(string fileName) {
			if(IsWorkerStopped) return;

			Thread compressThread = new Thread(() => CompressLogFile(fileName)) { Name = $"CompressingLog({Path.GetFileName(fileName)})", Priority = ThreadPriority.Lowest};
			compressThread.Start();
		}

		/// <summary>
		/// Gzips the file into "&lt;name&gt;.tmp", renames that to "&lt;name&gt;.gz", deletes the
		/// original and then prunes old logs. If the worker stops part-way, it abandons the work
		/// and deletes the partial temporary file.
		/// </summary>
		private void CompressLogFile(string fileName) {
			if(IsWorkerStopped) return;

			string tempFileName = fileName + ".tmp";

			Stopwatch sw = Stopwatch.StartNew();

			// Copies in 64 KB chunks and returns false if the worker stops, so no incomplete
			// archive is kept.
			bool CopyStreamWithThrottling(Stream from, Stream to) {
				int cnt = 0;
				var buffer = new byte[CompressBufferSize];

				while(true) {
					if(IsWorkerStopped) {
						return false;
					}

					int bytesRead = from.Read(buffer);
					if(bytesRead == 0) break;

					to.Write(buffer, 0, bytesRead);
					if(++cnt % 100 == 0)
						// Take a small break after compressing each 100 x 64kB = 6.4MB,
						// to allow Log worker to bufferize log records.
						Thread.Sleep(CompressThrottlingSleepDelay);
				}

				return true;
			}

			// The gzip and temporary-file streams are disposed before the rename so the archive is
			// complete on disk, and the source is deleted only after the archive has its final
			// name.
			void RenameTempAndDeleteSource(FileStream logFileStream, FileStream compressedFileStream, GZipStream compressionStream) {
				// ensure all data written to file
				compressionStream.Dispose();
				compressedFileStream.Dispose();

				string destinationFile = fileName + ".gz";

				try {
					// move & delete first step - delete previously compressed file - if any
					if(File.Exists(destinationFile))
						File.Delete(destinationFile);
				}
				catch(Exception e) {
					Log(MTLogLevel.ERROR, $"Fail to override previous log file '{destinationFile}'", exception: e);
					// if can't delete previous archive - also can't rename new to old
					// cancel ALL LOG archiving process completion by returning without altering source file
					return;
				}

				try {
					// move & delete first step - move compressed to its name
					File.Move(tempFileName, destinationFile);
				}
				catch(Exception e) {
					Log(MTLogLevel.ERROR, $"Fail to rename compressed log file '{tempFileName}' -> '{Path.GetFileName(destinationFile)}'", exception: e);

					// if can't rename temporary file to destination file
					// cancel ALL LOG archiving process completion by returning without altering source file
					return;
				}

				// success - have at least some archive file
				logFileStream.Dispose();

				try {
					// The source stream was disposed just before, since the file cannot be deleted
					// while that handle is open on Windows.
					File.Delete(fileName);
				}
				catch(Exception e) {
					Log(MTLogLevel.ERROR, $"Fail to delete log file '{fileName}'", exception: e);
				}

				// Elapsed time is shown as minutes:seconds.
				Log(MTLogLevel.INFO, $"Log file '{fileName}' compressed to '{Path.GetFileName(destinationFile)}' at {sw.Elapsed:mm\\:ss}");
			}

			try {
				Log(MTLogLevel.INFO, "Compressing log file '" + fileName + "'");

				// A read-only open gets FileShare.Read by default, so it fails while another
				// handle still has the file open for writing, and the outer catch logs that.
				using(FileStream sourceStream = new FileStream(fileName, FileMode.Open, FileAccess.Read)) {
					// compress to .tmp first - to allow constant name for archived files
					using(FileStream destinationStream = File.Create(tempFileName)) {
						using(GZipStream compressionStream = new GZipStream(destinationStream, CompressionLevel.Fastest)) {
							if(CopyStreamWithThrottling(sourceStream, compressionStream))
								RenameTempAndDeleteSource(sourceStream, destinationStream, compressionStream);
							else {
								// Explicit disposal releases the temporary file before it is
								// deleted; the using blocks dispose these objects a second time.
								compressionStream.Dispose();
								destinationStream.Dispose();

								try {
									if(File.Exists(tempFileName))
										File.Delete(tempFileName);
								}
								catch(Exception e) {
									Log(MTLogLevel.ERROR, $"Fail to delete temporary file '{tempFileName}'", exception: e);
								}
							}
						}
					}
				}

			}
			catch(Exception e) {
				Log(MTLogLevel.ERROR, $"Fail to compress log file '{fileName}'", exception: e);
			}

			// Pruning follows every compression attempt, successful or not, unless the worker has
			// stopped.
			if(IsWorkerStopped) return;
			DeleteOldLogs(_keepLogsDays);
		}

		/// <summary>
		/// Deletes .log and .log.gz files at the top of the logs folder whose last write is older
		/// than the given number of days: with 3, a file last written 73 hours ago is removed and
		/// one written 71 hours ago is kept. Other files are left alone, and each failed delete is
		/// logged and skipped.
		/// </summary>
		private void DeleteOldLogs(long KEEP_LOGS_DAYS) {
			if(_logBaseDir == null) return;

			try {
				string allFilesExt = "*.*";

				string searchDir = $"{_logBaseDir}/logs/{LogType}/";

				DateTime filesDate = DateTime.UtcNow.AddDays(-KEEP_LOGS_DAYS);

				var dir = new DirectoryInfo(searchDir);

				FileInfo[] files = dir.GetFiles(allFilesExt, SearchOption.TopDirectoryOnly);
				foreach(FileInfo file in files) {
					string name = file.FullName;
					if(!name.EndsWith(".log", StringComparison.InvariantCultureIgnoreCase) &&
					   !name.EndsWith(".log.gz", StringComparison.InvariantCultureIgnoreCase))
						continue;

					if(file.LastWriteTimeUtc < filesDate) {
						try {
							File.Delete(name);
							Log(MTLogLevel.INFO, $"Old log file '{file.Name}' deleted");
						}
						catch(Exception e) {
							Log(MTLogLevel.ERROR, $"Fail to delete old log file '{name}'", exception: e);
						}
					}
				}
			}
			catch(Exception e) {
				Log(MTLogLevel.ERROR, "An exception raised when tried to delete old log files", exception:e);
			}
		}

		/// <summary>
		/// Completing the queue lets the worker drain what is left, flush, close the file and exit,
		/// and this call blocks until it has; logging afterwards takes the synchronous path.
		/// </summary>
		private void ShutdownLogger() {
			try {
				_logEntries.CompleteAdding();
			}
			catch(Exception e) {
				ShowError("MTLogger shutdown failed with exception (1)", e);
			}

			// wait for background thread that correctly close log files and exit
			try {
				_workerFinishedEvent.WaitOne();
			}
			catch(Exception e) {
				ShowError("MTLogger shutdown failed with exception (2)", e);
			}
		}

		private static void WriteToConsole(string message) {
			if(!CanWriteToConsole) return;

			try {
				Console.WriteLine(message);
			}
			catch { }
		}

		/// <summary>
		/// Prints logger problems in red and restores the previous colour even if writing fails;
		/// like WriteToConsole, it stays silent unless CanWriteToConsole is set.
		/// </summary>
		private static void ShowError(string message, Exception e = null) {
			if(!CanWriteToConsole) return;
			try {
				ConsoleColor current = Console.ForegroundColor;
				Console.ForegroundColor = ConsoleColor.Red;
				try {
					Console.WriteLine(message);
					if(e != null) Console.WriteLine(e);
				}
				finally {
					Console.ForegroundColor = current;
				}
			}
			catch { }
		}

		// --- STATIC METHODS ---

		public static void Trace(string message, [CallerMemberName] string memberName = "", [CallerFilePath] string sourceFilePath = "", [CallerLineNumber] int sourceLineNumber = 0) {
			// Each static helper captures its own caller's member, file and line and passes them
			// on, so the logged location is the code that called the helper, not the helper
			// itself.
			LogSafe(MTLogLevel.TRACE, message, memberName, sourceFilePath, sourceLineNumber);
		}

		public static void Debug(string message, [CallerMemberName] string memberName = "", [CallerFilePath] string sourceFilePath = "", [CallerLineNumber] int sourceLineNumber = 0) {
			LogSafe(MTLogLevel.DEBUG, message, memberName, sourceFilePath, sourceLineNumber);
		}

		public static void Info(string message, [CallerMemberName] string memberName = "", [CallerFilePath] string sourceFilePath = "", [CallerLineNumber] int sourceLineNumber = 0) {
			LogSafe(MTLogLevel.INFO, message, memberName, sourceFilePath, sourceLineNumber);
		}

		public static void Notice(string message, [CallerMemberName] string memberName = "", [CallerFilePath] string sourceFilePath = "", [CallerLineNumber] int sourceLineNumber = 0) {
			LogSafe(MTLogLevel.NOTICE, message, memberName, sourceFilePath, sourceLineNumber);
		}

		public static void Warn(string message, [CallerMemberName] string memberName = "", [CallerFilePath] string sourceFilePath = "", [CallerLineNumber] int sourceLineNumber = 0) {
			LogSafe(MTLogLevel.WARNING, message, memberName, sourceFilePath, sourceLineNumber);
		}

		public static void Warn(Exception e, string message, [CallerMemberName] string memberName = "", [CallerFilePath] string sourceFilePath = "", [CallerLineNumber] int sourceLineNumber = 0) {
			LogSafe(MTLogLevel.WARNING, message, memberName, sourceFilePath, sourceLineNumber, e);
		}

		public static void Error(string message, [CallerMemberName] string memberName = "", [CallerFilePath] string sourceFilePath = "", [CallerLineNumber] int sourceLineNumber = 0) {
			LogSafe(MTLogLevel.ERROR, message, memberName, sourceFilePath, sourceLineNumber);
		}

		public static void Error(Exception e, string message, [CallerMemberName] string memberName = "", [CallerFilePath] string sourceFilePath = "", [CallerLineNumber] int sourceLineNumber = 0) {
			LogSafe(MTLogLevel.ERROR, message, memberName, sourceFilePath, sourceLineNumber, e);
		}

		public static void Critical(string message, [CallerMemberName] string memberName = "", [CallerFilePath] string sourceFilePath = "", [CallerLineNumber] int sourceLineNumber = 0) {
			LogSafe(MTLogLevel.CRITICAL, message, memberName, sourceFilePath, sourceLineNumber);
		}

		public static void Critical(Exception e, string message, [CallerMemberName] string memberName = "", [CallerFilePath] string sourceFilePath = "", [CallerLineNumber] int sourceLineNumber = 0) {
			LogSafe(MTLogLevel.CRITICAL, message, memberName, sourceFilePath, sourceLineNumber, e);
		}

		public static void Log(MTLogLevel logLevel, Exception e, string message, [CallerMemberName] string memberName = "", [CallerFilePath] string sourceFilePath = "", [CallerLineNumber] int sourceLineNumber = 0) {
			LogSafe(logLevel, message, memberName, sourceFilePath, sourceLineNumber, e);
		}

		/// <summary>
		/// Creates the logger if needed and swallows every exception, including one thrown while
		/// creating it.
		/// </summary>
		private static void LogSafe(MTLogLevel logLevel, string message, string memberName, string sourceFilePath , int sourceLineNumber, Exception e = null) {
			try {
				(_instance ?? GetLogger()).Log(logLevel, message, memberName, sourceFilePath, sourceLineNumber, e);
			}
			catch { }   // never throw anything outside
		}

		/// <summary>
		/// Only a change of value has any effect; turning buffering off also queues a flush tag,
		/// which wakes a worker that may be waiting up to 20 seconds.
		/// </summary>
		private static void SetBuffering(bool value) {
			if(value != _isBuffering) {
				_isBuffering = value;
				if(!value)
					FlushAsync();
			}
		}

		/// <summary>
		/// Queues a flush request and returns without waiting.
		/// </summary>
		public static void FlushAsync() {
			try {
				(_instance ?? GetLogger()).NeedFlush();
			}
			catch { /* swallow silently*/ }
		}

		/// <summary>
		/// Blocks until the worker has flushed, closed the file or found no file open; after
		/// shutdown it returns at once.
		/// </summary>
		public static void Flush() {
			try {
				(_instance ?? GetLogger()).NeedFlush(true);
			}
			catch { /* swallow silently*/ }
		}

		/// <summary>
		/// A second call returns promptly, since the queue is already completed and the finished
		/// event stays set.
		/// </summary>
		public static void Shutdown() {
			try {
				(_instance ?? GetLogger()).ShutdownLogger();
			}
			catch { /* swallow silently*/ }
		}
	}

}
