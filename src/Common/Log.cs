using System;
using System.Diagnostics;

namespace NDO.Common.Log
{
	/// <summary>
	/// The logger the drivers and ActiveRecord write their swallowed errors to.
	/// </summary>
	public interface ILog
	{
		void Error(object message);
		void Error(object message, Exception exception);
	}

	/// <summary>
	/// Hands out loggers named after the class that uses them. Messages go to the trace
	/// listeners of the application, so App.config decides where they end up.
	/// </summary>
	public sealed class LogManager
	{
		private LogManager()
		{
		}

		public static ILog GetLogger(Type type)
		{
			return new TraceLog(type.FullName);
		}

		private class TraceLog : ILog
		{
			private string name;

			public TraceLog(string name)
			{
				this.name = name;
			}

			public void Error(object message)
			{
				Trace.TraceError("{0}: {1}", name, message);
			}

			public void Error(object message, Exception exception)
			{
				Trace.TraceError("{0}: {1}{2}{3}", name, message, Environment.NewLine, exception);
			}
		}
	}
}
