/*
 * Lets browser script run C# actions by name. toLocalEvent finds a public method of this class by
 * reflection and calls it with one argument. Each handler wraps that argument in a CmdMessagePack,
 * sends it on the default Messenger under a fixed token and then logs it, so receivers registered
 * for that token do the window work.
 */
using CefSharp;
using CefSharp.Wpf;
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using GalaSoft.MvvmLight.Messaging;

namespace FendaRio.Common
{
    /// <summary>
    /// JS调用C#桥接类
    /// </summary>
    class JSxCSharpCallbackManager
    {

        /// <summary>
        /// js调用C#方法
        /// </summary>
        /// <param name="name">C#函数名称</param>
        /// <param name="param">传入C#参数</param>
        public void toLocalEvent(string name, Object param)
        {
            // GetMethods also returns inherited public methods, so the first method whose name
            // matches wins, and Invoke always passes exactly one argument; a null name throws on
            // Trim, and an unknown name does nothing.
            Type t = this.GetType();
            System.Reflection.MethodInfo[] mInfos = t.GetMethods();

            foreach (var item in mInfos)
            {
                if (item.Name.Equals(name.Trim()))
                {
                    item.Invoke(this, new object[] { param });
                    return;
                }
            }
        }

        /// <summary>
        /// 投屏显示
        /// </summary>
        /// <param name="param"></param>
        public void CallOrbitWindow(Object param)
        {
            CmdMessagePack msgManage = new CmdMessagePack(this.GetType(), null, null, param);
            Messenger.Default.Send<CmdMessagePack>(msgManage, "CALL_ORBIT_WINDOW");

			logHelper.Info(this.GetType(), "call CallOrbitWindow,param=" + param.ToString());

		}

        public void CallExamHelpWindow(Object param)
        {
            // The argument's text is parsed as JSON before sending, so text that is not valid JSON
            // throws and no message is sent.
            var m_data = JsonConvert.DeserializeObject(param.ToString());
            CmdMessagePack msgManage = new CmdMessagePack(this.GetType(), null, null, param);
            Messenger.Default.Send<CmdMessagePack>(msgManage, "CALL_EXAMHELP_WINDOW");

            logHelper.Info(this.GetType(), "call CallExamHelpWindow,param=" + param.ToString());
        }


		
	}
}
