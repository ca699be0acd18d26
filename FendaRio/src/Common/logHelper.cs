/*
 * Wraps log4net. It points the five level-specific rolling file appenders at a Logs folder under a
 * given base folder and offers one call per level that fetches a logger for the caller's type.
 * log4net must already be configured before SetConfig runs, or there are no appenders to redirect.
 */
using log4net;
using log4net.Appender;
using log4net.Config;
using log4net.Repository;
using log4net.Util;
using System;

namespace FendaRio.Common
{
    class logHelper
    {
		/// <summary>
		/// 设置日志模块参数
		/// </summary>
		public static void SetConfig()
		{
			UpdateFolder(Tool.GetLocalPath());
		}

		/// <summary>
		/// 更新folder地址
		/// </summary>
		/// <param name="folder"></param>
		public static void UpdateFolder(string folder)
		{
			// Only appenders whose names match the five listed are changed; all others keep their
			// configured files.
			ILoggerRepository repository = LogManager.GetRepository();
			IAppender[] arrAppenders = repository.GetAppenders();
			if (null == arrAppenders) return;
			foreach (IAppender appender in arrAppenders)
			{
				if (appender.Name.Equals("errorAppender") || appender.Name.Equals("fatalAppender") 
					|| appender.Name.Equals("infoAppender") || appender.Name.Equals("warnAppender") || appender.Name.Equals("debugAppender"))
				{
					var fileAppender = appender as RollingFileAppender;
                    // Example: a folder of D:\Data gives the file D:\Data\Logs\. log4net only
                    // applies a changed File after ActivateOptions, which reopens the appender
                    // with the new setting.
                    fileAppender.File = folder + "\\Logs\\";
					fileAppender.ActivateOptions();
				}
			}
		}

		/// <summary>
		/// 程序崩溃，无法搭救
		/// </summary>
		/// <param name="message"></param>
		/// <param name="exception"></param>
		public static void Fatal(Type type, object message, Exception exception = null)
		{
			ILog log = LogManager.GetLogger(type);
			// The message-only overload is used when no exception is given; otherwise both are
			// passed, so the exception is logged with its details.
			if (exception == null)
				log.Fatal(message);
			else
				log.Fatal(message, exception);
		}

		/// <summary>
		/// 程序出错，不影响继续运行
		/// </summary>
		/// <param name="message"></param>
		/// <param name="exception"></param>
		public static void Error(Type type, object message, Exception exception = null)
		{
			ILog log = LogManager.GetLogger(type);
			if (exception == null)
				log.Error(message);
			else
				log.Error(message, exception);
		}

		/// <summary>
		/// 没出错，提示警告
		/// </summary>
		/// <param name="message"></param>
		/// <param name="exception"></param>
		public static void Warn(Type type, object message, Exception exception = null)
		{
			ILog log = LogManager.GetLogger(type);
			if (exception == null)
				log.Warn(message);
			else
				log.Warn(message, exception);
		}

		/// <summary>
		/// Logs at Info level in the same way, passing the exception only when one is given.
		/// </summary>
		public static void Info(Type type, object message, Exception exception = null)
		{
			ILog log = LogManager.GetLogger(type);
			if (exception == null)
				log.Info(message);
			else
				log.Info(message, exception);
		}

		/// <summary>
		/// Logs at Debug level; whether it is written depends on the levels configured for the
		/// logger of that type.
		/// </summary>
		public static void Debug(Type type, object message, Exception exception = null)
		{
			ILog log = LogManager.GetLogger(type);
			if (exception == null)
				log.Debug(message);
			else
				log.Debug(message, exception);
		}
	}
}
