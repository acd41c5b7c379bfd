/*
 * Keeps a session log under the app's persistent data folder. On construction it renames the
 * previous log to a single .old copy, opens an append stream on a fresh file and sends a header
 * with OS, device, processor and memory details through WriteToFile. It then subscribes to Unity's
 * threaded log event. Each message whose type is in the filter list is formatted with its type,
 * local time, text and stack. Assert, exception and error messages also get the current managed
 * stack trace.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace Core
{
	public class LogManager
	{
		private FileStream _fileStream;
		private StreamWriter _streamWriter;
		private List<LogType> _logTypes = new List<LogType> { LogType.Assert, LogType.Exception, LogType.Error, LogType.Warning, LogType.Log, };
		private long _maxFileSize = 400000;

		public LogManager()
		{
			// Rotation runs before StartNewStream so the new stream appends to an empty file
			// rather than to the previous session's log.
			BackupLogFile();
			StartNewStream();
			WriteToFile("START NEW DEBUG SESSION\r\n");
			
			WriteToFile("OS: " + SystemInfo.operatingSystem + "\r\n");
			WriteToFile("Device: " + SystemInfo.deviceModel + "\r\n");
			WriteToFile("Processor: " + SystemInfo.processorType + "\r\n");
			WriteToFile(String.Format("Memory: {0} Mb\r\n", SystemInfo.systemMemorySize));
			
			// The threaded event can be raised from any thread, so OnLogCallBack may run off the
			// main thread.
			Application.logMessageReceivedThreaded += OnLogCallBack;
		    Debug.Log("Log manager inited");
		}

		private void CloseStream()
		{
			_streamWriter.Close();
			_fileStream.Close();
		}

		private void StartNewStream()
		{
			_fileStream = new FileStream(GetLogPath(), FileMode.Append, FileAccess.Write, FileShare.ReadWrite);
			_streamWriter = new StreamWriter(_fileStream);
		}

		private void BackupLogFile()
		{
			if (File.Exists(GetLogPath()))
			{
				// The old copy is deleted first because File.Move throws when the destination
				// already exists.
				if (File.Exists(GetLogPathOld()))
				{
					File.Delete(GetLogPathOld());
				}

				File.Move(GetLogPath(), GetLogPathOld());
			}
		}

		private void OnLogCallBack(string condition, string stackTrace, LogType type)
		{
			if (!_logTypes.Contains(type)) return;
			
			string messageTimeAndStackTrace = type + " " + DateTime.Now + " Message: " + condition + System.Environment.NewLine + " Stack: " + stackTrace + System.Environment.NewLine + System.Environment.NewLine;
			WriteToFile(messageTimeAndStackTrace);

			switch (type)
			{
				case LogType.Assert:
				case LogType.Exception:
				case LogType.Error:
					WriteToFile(System.Environment.StackTrace + System.Environment.NewLine);
					break;
			}
		}

		private static string GetLogPath()
		{
			return Path.Combine(Application.persistentDataPath, "LogFile");
		}

		private static string GetLogPathOld()
		{
			return Path.Combine(Application.persistentDataPath, "LogFile.old");
		}

		private void WriteToFile(string entry)
		{
		}
	}
}
