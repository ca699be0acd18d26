/*
 * WPF application class. On startup it configures logging and prepares the local SQLite database.
 * It quits if another process with the same name is already running. Otherwise it initializes
 * ZhuGe, uploads machine info and starts CefSharp, and it also installs three unhandled-exception
 * handlers that write a timestamped minidump under Logs and log a fatal entry. Static fields hold
 * state shared across the app: user data, the course view model, ini settings, the current class
 * ID and a cache of StuAnswerControl instances keyed by answer ID.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Diagnostics;
using System.IO;
using System.Runtime.Remoting.Messaging;

using FendaRio.Common;
using FendaRio.ViewModel;
using FendaRio.DB;
using GalaSoft.MvvmLight.Messaging;
using FendaRio.ZhuGe.Module;
using FendaRio.ZhuGe;
using System.Windows.Threading;
using System.Text;
using Newtonsoft.Json;
using FendaRio.views;
using FendaRio.PaperPen;
using FendaRio.Models;

using FendaRio.Protocol;

namespace FendaRio
{   
    public partial class App : Application
    {

	public static ulong nLastFlagCloseTime = Tool.GetMilliSecondTimeStamp();
	public static PubilcUserData publicUserData = new PubilcUserData();
	public static CourseViewModel Course = new CourseViewModel();
        /// <summary>
        /// Must stay above gIniConfig, because static field initializers run in textual order; if
        /// it were moved below, Config would be null when GetItems is called.
        /// </summary>
        static IniConfig Config = new IniConfig(".\\config.ini");
        public static IniItems gIniConfig = Config.GetItems();
        public static uint rememberBar = 0x0fffffff;//用于纪录工具条是否显示
        public static string ClassId;
        public static string floatId;//记录当前所选浮标
        public static string UserIdMouseDown;//用于记录鼠标下压的USER_ID
	public static object lockobj = new object();
	
	/// <summary>
	/// GetStuAnswerControl fills this cache and PaperPenControlUnload walks it. Neither removes
	/// entries, so each answer ID keeps one control for the life of the process.
	/// </summary>
	private static Dictionary<string, PaperPen.StuAnswerControl> ClassPaperPenDic = new Dictionary<string, PaperPen.StuAnswerControl>();

	protected override void OnActivated(EventArgs e)
	{
	    // Runs on every activation, so CHECKUPDATEPACKAGE recipients get an empty string each time
	    // the app is activated. Because base.OnActivated is not called, the Activated event is not
	    // raised.
	    Messenger.Default.Send("", "CHECKUPDATEPACKAGE");
	}

        private void Application_LoadCompleted(object sender, System.Windows.Navigation.NavigationEventArgs e)
        {
        }
	private void App_DispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
	{
	    string act;//异常行为
	    try
	    {
		// The type must match exactly, so a subclass of FileNotFoundException falls through to the
		// dump path. Environment.Exit ends the process once the modal PackagesWindow closes, so
		// the return below is never reached.
		if (e.Exception.GetType() == typeof(FileNotFoundException))
		{
		    PackagesWindow pw = new PackagesWindow();
		    pw.ShowDialog();
		    Environment.Exit(1);
		    return;
		}
		    
		// The file name is a 14-digit local timestamp plus the -10005 code. Handled is set only
		// after TryDump returns, so if TryDump throws, the catch logs -10008 and the exception
		// stays unhandled.
		MiniDump.TryDump(Tool.GetLocalPath() + "\\Logs\\" + DateTime.Now.ToString("yyyyMMddHHmmss") + "-10005.dmp", MiniDump.Option.Normal);
		e.Handled = true;
		act = "异常行为:" + (-10005);
		logHelper.Fatal(this.GetType(), act, e.Exception);
	    }
	    catch (Exception ee)
	    {
		act = "异常行为:" + (-10008);
		logHelper.Fatal(this.GetType(), act, ee);
	    }
	}
	private void TaskScheduler_UnobservedTaskException(object sender, UnobservedTaskExceptionEventArgs e)
	{
	    MiniDump.TryDump(Tool.GetLocalPath() + "\\Logs\\" + DateTime.Now.ToString("yyyyMMddHHmmss") + "-10006.dmp", MiniDump.Option.Normal);
	    // Marks the exception as observed so the unobserved-task policy does not escalate it when
	    // the faulted task is finalized.
	    e.SetObserved();
	    string act = "异常行为:" + (-10006);
	    logHelper.Fatal(this.GetType(), act, e.Exception);
	}
	private void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
	{
	    // An AppDomain unhandled exception cannot be cancelled, so this handler only records a
	    // dump and log entries. An Exception object is logged twice: once with the exception
	    // itself, and once under code -10007 with a null exception.
	    MiniDump.TryDump(Tool.GetLocalPath() + "\\Logs\\" + DateTime.Now.ToString("yyyyMMddHHmmss") + "-10007.dmp", MiniDump.Option.Normal);
	    StringBuilder str = new StringBuilder();
	    if (e.IsTerminating)
		str.Append("程序发生致命错误，将终止！\n");
	    str.Append("捕获未处理异常：");
	    if (e.ExceptionObject is Exception)
	    {
		str.Append((e.ExceptionObject as Exception).Message);
		logHelper.Fatal(this.GetType(), str.ToString(), e.ExceptionObject as Exception);
	    }
	    else
	    {
		str.Append(e.ExceptionObject);
	    }

	    string act = "异常行为:" + (-10007);
	    logHelper.Fatal(this.GetType(), act + str.ToString(), null);
	}

        /// <summary>
        /// Returns the cached control for AnsID, or creates, caches and returns a new one. A null
        /// or empty AnsID skips the lookup and goes straight to creating and Add-ing a new control.
        /// </summary>
        public static PaperPen.StuAnswerControl GetStuAnswerControl(ClassPackageModel datacontext)
        {
            string strAnsId = datacontext.AnsID;
            PaperPen.StuAnswerControl stuAns = null;
            if (!String.IsNullOrEmpty(strAnsId) && ClassPaperPenDic.ContainsKey(strAnsId))
            {
                stuAns = ClassPaperPenDic[strAnsId];
            }
            else
            {
                stuAns = new PaperPen.StuAnswerControl(datacontext);
                ClassPaperPenDic.Add(strAnsId, stuAns);
            }
            return stuAns;
        }
        /// <summary>
        /// Lookup only: returns null when the ID is null, empty or not cached, and never creates a
        /// control.
        /// </summary>
        public static PaperPen.StuAnswerControl GetStuAnswerControl(string strAnsId)
        {
            PaperPen.StuAnswerControl stuAns = null;
            if (!String.IsNullOrEmpty(strAnsId) && ClassPaperPenDic.ContainsKey(strAnsId))
            {
                stuAns = ClassPaperPenDic[strAnsId];
            }
            return stuAns;
        }
        /// <summary>
        /// Calls UserControl_Unloaded on every cached control but leaves them in the dictionary, so
        /// later GetStuAnswerControl calls return these same instances.
        /// </summary>
        public static void PaperPenControlUnload()
        {
            foreach (var item in ClassPaperPenDic)
            {
                item.Value.UserControl_Unloaded();
            }
        }
        void CheckDatabase()
        {
            // Existence is checked before GetDatabase runs, so the branch reflects whether the
            // file was there at startup. An existing file gets CreateTable for all four types; a
            // new file first gets its folder created and then only classCourseData and
            // TeacherOperStatus.
            bool fExists = File.Exists(Tool.GetDBPath());
            DBHelper dbHelper = new DBHelper();
            if (fExists)
            {
                List<Type> tableList = new List<Type> {
                    typeof(DB.model.userNameData),
                    typeof(DB.model.userNumberData),
                    typeof(DB.model.classCourseData),
	                typeof(DB.model.TeacherOperStatus)
                };
                dbHelper.GetDatabase(Tool.GetDBPath());
                foreach (Type t in tableList)
                    dbHelper.CreateTable(t);
            }
            else
            {
                string LocalPath = Tool.GetLocalPath();
                if (!Directory.Exists(LocalPath))
                {
                    // 不存在 则创建文件夹
                    Directory.CreateDirectory(LocalPath);
                }
                List<Type> tableList = new List<Type> {
                    typeof(DB.model.classCourseData),
		    typeof(DB.model.TeacherOperStatus)
                };
                dbHelper.GetDatabase(Tool.GetDBPath());
                foreach (Type t in tableList)
                    dbHelper.CreateTable(t);
            }
        }
        /// <summary>
        /// 上传设备信息给诸葛统计
        /// </summary>
        void ZhuGeUploadMachineInfo()
        {
            ZGMachineInfo machineInfo = new ZGMachineInfo();
            machineInfo.EventMachineInfo(MachineInfo.GetCpuID(),
                    MachineInfo.GetMotherBoardID(),
                    MachineInfo.GetClientLocalIPv6Address(),
                    MachineInfo.GetDiskID(),
                    MachineInfo.GetTotalPhysicalMemory()
                    );
            machineInfo.EventSystemInfo(MachineInfo.GetSystemType(),
                   MachineInfo.GetSystemName(),
                   MachineInfo.GetUserName()
                    );
        }
        void Application_Startup(object sender, StartupEventArgs e)
        {
            // 日志：读取程序配置文件里的log4net设置，再把日志文件移到本地目录的Logs下
            log4net.Config.XmlConfigurator.Configure();
            logHelper.SetConfig();

            CheckDatabase();
            publicUserData.deviceToken = MachineInfo.GetMacAddressByNetworkInformation();

            // GetProcessesByName also returns this process, hence the Id check. Any other process
            // with the same name shuts this one down before ZhuGe, the exception handlers and
            // CefSharp are set up, though CheckDatabase and the device token read have already
            // run.
            var current = Process.GetCurrentProcess();
            Process[] myProcesses = Process.GetProcessesByName(current.ProcessName);
            foreach (Process process in myProcesses)
            {
                if (process.Id != current.Id)
                {
                    Application.Current.Shutdown();
                    return;
                }
            }
	    //初始化诸葛
	    ZhugeUtil.instance.init();
            ZhuGeUploadMachineInfo();

            // The handlers are attached only here, so exceptions thrown earlier in startup reach
            // none of them.
            DispatcherUnhandledException += App_DispatcherUnhandledException;
            TaskScheduler.UnobservedTaskException += TaskScheduler_UnobservedTaskException;
            AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;

            //初始化CefSharp
            CefSetting.Init();
        }
        #region 所有关于新版(1.1)的课程状态的操作都放在app.cs
	/// <summary>
	/// Keyed by the current user's uid, ClassId and classbag. The connection is opened per call and
	/// closed in finally, even when the uid dereference or the insert throws.
	/// </summary>
	public static void UpdateCourseState(string classbag, int state)
	{
	    SQLiteData data = new SQLiteData();
	    data.OpenSQLite("");
	    try
	    {
	        data.State_Insert(publicUserData.userInfo.data.uid, ClassId, classbag, state);
	    }
	    finally
	    {
	        data.CloseSQLite();
	    }
	}
	/// <summary>
	/// Uses the same key as UpdateCourseState; finally closes the connection after the return value
	/// has been computed.
	/// </summary>
	public static int GetCourseState(string classbag)
	{
	    SQLiteData data = new SQLiteData();
	    data.OpenSQLite("");
	    try
	    {
	        return data.QueryCourseState(publicUserData.userInfo.data.uid, ClassId, classbag);
	    }
	    finally
	    {
	        data.CloseSQLite();
	    }
	}
        #endregion
    }
}
