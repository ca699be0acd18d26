/*
 * Commands a window with a bar implements: close, rotate, return, paging, maximize, publish and
 * expand.
 */
using System;

namespace FendaRio.views
{
    public interface  IWindowWithBar
    {
        void CallClose();
        void CallRotate();
        void CallReturn();
        /// <summary>
        /// 翻到上一页
        /// </summary>
        /// <returns>三元组，是否有上一页，当前页面pagenum,和总页数</returns>
        Tuple<bool, int, int> CallPrePage();
        /// <summary>
        /// Returns the same kind of tuple as CallPrePage, but for the following page.
        /// </summary>
        Tuple<bool, int, int> CallNextPage();
        void CallMaxWindow();
        void CallPublish();
        void CallExpandWindow();
    }
}
