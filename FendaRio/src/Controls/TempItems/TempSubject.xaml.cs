/*
 * Confirms publishing a tablet single- or multiple-choice question. On success it closes and opens
 * a PractisingSubject for the returned answer id. On failure it re-enables OK and shows a toast. A
 * static instance field exposes the open window and is cleared when it closes.
 */
using FendaRio.Common;
using FendaRio.Protocol;
using FendaRio.views;
using System.Windows;

namespace FendaRio.Controls.TempItems
{
    /// <summary>
    /// 平板随堂练习的发布确认。发布成功后关闭自己并打开进行中的练习PractisingSubject。
    /// </summary>
    public partial class TempSubject : Window
    {
        private static TempSubject instance = null;

        /// <summary>
        /// 打开着的发布确认窗口，没有时为null
        /// </summary>
        public static TempSubject GetCurrentInstance()
        {
            return instance;
        }

        private WindowCourse m_parent = null;
        private PRACTICE_TYPE m_type;

        public TempSubject(WindowCourse p, PRACTICE_TYPE type)
        {
            InitializeComponent();
            instance = this;
            this.Closed += delegate
            {
                instance = null;
            };
            m_parent = p;
            m_type = type;
            title.Text = type == PRACTICE_TYPE.MULTICHOICE ? "多选题" : "单选题";
            // Sized to the primary screen so it covers the whole display.
            this.Width = SystemParameters.PrimaryScreenWidth;
            this.Height = SystemParameters.PrimaryScreenHeight;
            this.Owner = p;
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// 发布四个选项的选择题，与纸笔的PenRandomChoice相同
        /// </summary>
        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            // Disabled while the publish request is pending so a double click cannot publish
            // twice.
            btnOK.IsEnabled = false;
            ProtocolTempPractice protocol = new ProtocolTempPractice(m_parent.Course.ClassBagid, "", "1", "4", m_type);
            protocol.SendAsync(new RespondCallbackHandler((int status, int code, object ret) =>
            {
                Dispatcher.InvokeAsync(() =>
                {
                    if (status == 0 && code == 0)
                    {
                        RetProtocolTempPractice result = ret as RetProtocolTempPractice;
                        // Closing before the next window is created clears instance first.
                        Close();
                        PractisingSubject subject = new PractisingSubject(m_parent, m_type, result.data.msg);
                        subject.Show();
                        Tool.SetTimeTopmost(subject);
                    }
                    else
                    {
                        btnOK.IsEnabled = true;
                        CommonToast toast = new CommonToast();
                        // Code 20010 gets the warning toast, and every other failure gets the
                        // generic publish-failed toast; PenWritingTempSubject, by contrast, stays
                        // silent for unknown codes.
                        if (code == 20010)
                            toast.ShowToastWarn("有习题未收取，暂不支持发布");
                        else
                            toast.ShowToastFail("发布失败，请检查网络后重试");
                    }
                });
            }));
        }
    }
}
