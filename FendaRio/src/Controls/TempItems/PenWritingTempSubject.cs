/*
 * Publishes a handwriting question and hands the returned answer id to a PenWritingControl that is
 * created up front. On failure it closes that window, drops the course window's reference if it
 * still points here, and may show a toast.
 */
using System.Windows;
using FendaRio.Controls.TempItems.WritingSubject;
using FendaRio.Protocol;
using FendaRio.views;

namespace FendaRio.Controls.TempItems
{
    /// <summary>
    /// 纸笔随堂手写题：发布题目，成功后由作答窗口（win）显示学生实时书写、收取和重新答题。
    /// </summary>
    public class PenWritingTempSubject
    {
        /// <summary>
        /// 作答窗口
        /// </summary>
        public PenWritingControl win = null;

        private WindowCourse m_winCourse = null;

        public PenWritingTempSubject(WindowCourse winCourse, PRACTICE_TYPE type)
        {
            m_winCourse = winCourse;
            win = new PenWritingControl(winCourse);
            ProtocolTempPractice protocol = new ProtocolTempPractice(winCourse.Course.ClassBagid, type);
            protocol.SendAsync(new RespondCallbackHandler((int status, int code, object ret) =>
            {
                // The window's Dispatcher carries the result onto its thread before any UI is
                // touched.
                win.Dispatcher.InvokeAsync(() =>
                {
                    if (status == 0 && code == 0)
                    {
                        // data.msg becomes the answer id used for the rest of the question.
                        win.Start((ret as RetProtocolTempPractice).data.msg);
                    }
                    else
                    {
                        if (m_winCourse.penWritingControl == this)
                            m_winCourse.penWritingControl = null;
                        win.Close();
                        CommonToast toast = new CommonToast();
                        // Only codes -2 and 20010 produce a toast. Any other failure closes the
                        // window silently.
                        if (code == -2)
                            toast.ShowToastFail("发布失败，请检查网络后重试");
                        else if (code == 20010)
                            toast.ShowToastWarn("有习题未收取，暂不支持发布");
                    }
                });
            }));
        }
    }
}
