/*
 * Declares what a protocol front end offers: connecting over serial or TCP, reading and writing
 * device variables, I/O groups and board info addressed by a device id, running traces, reading
 * files as a stream, and keeping refresh lists for RefreshAll to work through. Two events report
 * connection and progress changes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.ComponentModel;
using System.IO.Ports;

namespace PcProtLibrary
{
    public interface IProtocol
    {
		event EventHandler<ConnectionEventArgs> ConnectionChanged;
		event EventHandler<ProgressChangedEventArgs> ProgressChanged;

		bool InError { get; }
		string ConnectionString { get; }
		int ReadTimeout { get; set; }
		int WriteParamMsDelay { get; set; }

		bool StartTrace(int deviceId, int trace);
		bool StopTrace(int deviceId);
		bool Read(int deviceId, out Info info);
		bool Read(int deviceId, IEnumerable<GesIO> dio);
		bool Read(int deviceId, IEnumerable<GesVar> vars);
		bool Read(int deviceId, GesVar var);
		bool Read(int deviceId, IList<GesTrace> trace);
		/// <summary>
		/// Unlike the other reads, this one returns its result as a Stream instead of a bool;
		/// maxLength defaults to -1.
		/// </summary>
		Stream Read(int deviceId, string filename, int addFile, int maxLength = -1);
		bool Write(int deviceId, IEnumerable<GesIO> dio);
		bool Write(int deviceId, GesIO dio);
		bool Write(int deviceId, IEnumerable<GesVar> vars);
		bool Write(int deviceId, GesVar var);
		int ExecuteCommand(int deviceId, GesCommand cmd);
		bool SetDeviceInMonitor(int deviceId, bool monitor);
		/// <summary>
		/// GesVar refresh lists take one item or a sequence, while GesIO lists take only sequences.
		/// </summary>
		void InsertIntoRefreshList(IEnumerable<GesVar> vars);
		void InsertIntoRefreshList(GesVar var);
		void RemoveFromRefreshList(IEnumerable<GesVar> vars);
		void RemoveFromRefreshList(GesVar var);
		void InsertIntoRefreshList(IEnumerable<GesIO> dio);
		void RemoveFromRefreshList(IEnumerable<GesIO> dio);
		bool RefreshAll(int deviceId);

		bool Opened { get; }
		/// <summary>
		/// isTcpIp picks how comStr and baudRate are used; parity is a serial Parity.
		/// </summary>
		bool Connect(string comStr, int baudRate, Parity parity, bool isTcpIp);
		void Close();
		Statistic Statistics { get; }

		IList<GesVar> VarsToUpdate { get; }
		IList<GesIO> DiToUpdate { get; }

		IList<GesIO> DoToUpdate { get; }

		IList<GesIO> AiToUpdate { get; }


	}
}
