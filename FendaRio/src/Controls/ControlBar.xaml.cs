/*
 * Toolbar for a host window: a bitmask decides which buttons get non-zero column widths, and each
 * click is forwarded to the parent window or raised as an event. Select, pen and eraser form a
 * group in which only one is drawn as selected. Setting Styletype runs InitSort and then Init,
 * which rebuild SortedRemember, listIndex and the column widths. Sort then moves the visible
 * buttons between those columns by a digit string. Two Messenger tokens link instances:
 * MAXBUTTON_CANCLICK shares the timestamp that limits the maximize button, and SELECTPENVIEW
 * selects the pen when the message names this bar's parent.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using FendaRio.Common;
using FendaRio.ViewModel;
using System.IO;
using FendaRio.ZhuGe.Module;
using GalaSoft.MvvmLight.Ioc;

namespace FendaRio.Controls {
    /// <summary>
    /// ControlBar.xaml 的交互逻辑
    /// </summary>
    public partial class ControlBar : UserControl {
        /// <summary>
        /// Bit positions of the visible buttons other than publish, in ascending bit order; Init
        /// rebuilds it and Sort reads it, so it is valid only after Styletype has been set.
        /// </summary>
        private List<int> listIndex = new List<int>();
        /// <summary>
        /// Bitmask of StyleType flags: each set bit shows one button, and bit 128 shows the publish
        /// column.
        /// </summary>
        private uint styletype = 0;
        /// <summary>
        /// Used only in the log messages written when an image swap fails.
        /// </summary>
        private string nowSelColor = "#FFFF5656";
        /// <summary>
        /// Stays "1" until a MAXBUTTON_CANCLICK message arrives whose id is "1"; while it is "1", a
        /// ControlContainer parent may bypass the click-interval check.
        /// </summary>
        private string strFirstUse="1";
        /// <summary>
        /// Timestamp in milliseconds of the last accepted maximize click, starting at construction
        /// time; the message handler can overwrite it from other bars.
        /// </summary>
        private ulong nLastTime = Tool.GetMilliSecondTimeStamp();
        /// <summary>
        /// Counts consecutive selections of the pen; a value above 1 switches its arrow to the up
        /// image. It is reset to 0 whenever another group button is chosen.
        /// </summary>
        private int nSelPenTime = 0;
        private int nSelEraseTime = 0;

        /// <summary>
        /// Set by TouchDown and cleared by TouchUp or TouchLeave, so TouchLeave acts only while a
        /// touch that began on a button is still down.
        /// </summary>
        private Boolean bTouchDown = false;

        public uint Styletype
        {
            get { return styletype; }
            // The value is stored first because InitSort reads the field. Init must run before any
            // Sort call because it rebuilds listIndex and maplistBtn.
            set { styletype = value;InitSort(); Init(); }
        }
       
        private FendaRio.views.IWindowWithBar m_parent;

        public delegate void EventClickReduce();

        public event EventClickReduce evClickReduce;
        public event EventClickReduce evClickSelect;
        public event EventClickReduce evClickPen;
        public event EventClickReduce evClickEraser;

        public string NowSelColor
        {
            get { return nowSelColor; }
            set { nowSelColor = value; }
        }
        
        public ControlBar()
        {
            InitializeComponent();
            // Every bar registered for this token receives the time of an accepted maximize click,
            // so the 801 ms gate covers all of them together.
            GalaSoft.MvvmLight.Messaging.Messenger.Default.Register<CmdMessagePack>(this, "MAXBUTTON_CANCLICK", (pack) => {
                nLastTime = Convert.ToUInt64(pack.msg);
                if (pack.id.ToString() == "1") strFirstUse = "0";
            });
            // Selects the pen on this bar only when the message object is this bar's parent and
            // the id names the maximized course canvas.
            GalaSoft.MvvmLight.Messaging.Messenger.Default.Register<CmdMessagePack>(this, "SELECTPENVIEW", (pack) => {
                // 若选择的是最大化窗口，调用画笔选中
                
                this.Dispatcher.InvokeAsync(() =>
                {
                    FendaRio.views.IWindowWithBar win = pack.msg as FendaRio.views.IWindowWithBar;
                    if (m_parent == win)
                    {
                        if (pack.id == PenCanvasType.MAXDETAILCOURSE.ToString())
                        {
                            // Zeroing both counters makes SetSelectGroup treat this as a first
                            // selection, so the pen shows the down arrow.
                            nSelPenTime = 0;
                            nSelEraseTime = 0;
                            SetSelectGroup(btnPen);
                        }
                        
                    }
                });

            });
            // 默认设置选中笔迹
            EraseInfoMana.SetSelErase(PenCanvasType.MAXDETAILCOURSE, EraseType.SPACEERASE);
        }

        /// <summary>
        /// Must be called before any click is handled, because most click branches call methods on
        /// m_parent.
        /// </summary>
        public void SetParent(FendaRio.views.IWindowWithBar parent)
        {
            m_parent = parent;
        }

        public void SetBorderRadious()
        {

            border.CornerRadius = new CornerRadius(4);
        }

        /// <summary>
        /// PUSH and INIT only swap the publish button style; PULL removes the publish column while
        /// keeping the current order; REPUSH widens the column to 130 and relabels the button.
        /// </summary>
        public void SetPushOrPullStatus(SubjectStatus status)
        {
            switch (status)
            {
                case SubjectStatus.PUSH:
                    btnPublish.SetValue(Button.StyleProperty, Application.Current.Resources["BtnPull"]);
                    break;
                case SubjectStatus.INIT:
                    btnPublish.SetValue(Button.StyleProperty, Application.Current.Resources["BtnPublish"]);
                    break;
                case SubjectStatus.PULL:
                    // Clearing bit 128 hides the publish column. Setting Styletype calls InitSort,
                    // which resets SortedRemember, and then Init, which rebuilds listIndex, so the
                    // order remembered before is kept here and applied again straight after.
                    String strSorted = SortedRemember;
                    UpdateStyle(Styletype & (~(uint)StyleType.SEND)); // 将放发布的按钮去掉
                    Sort(strSorted);
                    break;
                // 上层掉用的函数，发布-》发布不可见，重新答可见
                case SubjectStatus.REPUSH:
                    btnPublish.SetValue(Button.StyleProperty, Application.Current.Resources["BtnPublish"]);
                    publishColWid.Width = new GridLength(130);
                    btnPublish.Content = "重新答题";
                    btnPublish.Width = 90;
                    break;
            }
        }

        /// <summary>
        /// Goes through the Styletype setter, so column widths are recomputed and SortedRemember is
        /// reset to the default order.
        /// </summary>
        public void UpdateStyle(uint style)
        {
            Styletype = style;
        }
        #region 根据类型来显示，排序控制栏按钮

        /// <summary>
        /// Its order must match both gridbar's column order and its child order, because an index
        /// into this list is used as a column index and as a child index.
        /// </summary>
        private List<Grid> listBtn
        {
            get;
            set;
        }
        /// <summary>
        /// The three mutually exclusive drawing-mode buttons that SetSelectGroup and
        /// CancelDrawGroup restyle together.
        /// </summary>
        private List<Grid> listDrawGroup
        {
            get;
            set;
        }
        /// <summary>
        /// 记录toucheleave之前最后一次排序
        /// </summary>
        private String SortedRemember
        {
            get;
            set;
        }

        /// <summary>
        /// Restores the default order by sorting the remembered digits, e.g. "201" becomes "012",
        /// and applies it through Sort.
        /// </summary>
        private void ResetSort()
        {
            if (SortedRemember != string.Empty && SortedRemember != null)
            {
                List<char> listChar = SortedRemember.ToList();
                listChar.Sort();
                StringBuilder strBuilder = new StringBuilder();
                foreach (char ch in listChar)
                {
                    strBuilder.Append(ch);
                }
                SortedRemember = strBuilder.ToString();
                Sort(SortedRemember);
            }
        }

        /// <summary>
        /// Runs from the Styletype setter before Init, so the remembered order always matches the
        /// new mask's button count.
        /// </summary>
        private void InitSort()
        {
            // Reads the style after the setter stores the new value, without the publish bit
            // (128) that never takes part in sorting, so SortedRemember holds one digit per
            // sortable button of the new mask. Each loop clears the lowest set bit, so a mask
            // with three such bits gives "012".
            uint style = styletype & ~(uint)StyleType.SEND;
            int nIndex = 0;
            StringBuilder strBuilder = new StringBuilder();
            while (style != 0)
            {
                strBuilder.Append(nIndex.ToString());
                style &= style - 1;
                nIndex++;
            }
            SortedRemember = strBuilder.ToString();
        }

        /// <summary>
        /// 根据给定排序字符串重排控制栏，成功返回0，字符串无效即字符串里没有按钮索引号返回-1，无效的排序字符串比较值返回-2，也有可能是因为StringBuilder构造函数中参数为null
        /// </summary>
        /// <param name="strSorted"></param>
        /// <returns></returns>
        public int Sort(String strSorted)
        {
            // A null string returns -2 before any layout change.
            if (strSorted == null)
            {
                return -2;
            }
            // Each character is read as a single digit, so at most ten buttons can be addressed
            // and every character must be '0'..'9'.
            int[] sortedArray = new int[strSorted.Length];
            for (int j = 0; j < strSorted.Length; j++)
            {
                sortedArray[j] = strSorted[j] - '0';
            }
            // Turns each visible bit into that button's column index through maplistBtn and
            // listBtn. After sorting, listTemp[k] is the column of the k-th visible button from
            // the left.
            List<int> listTemp = new List<int>(listIndex);
            for (int i = 0; i < listTemp.Count(); i++)
            {
                listTemp[i] = listBtn.IndexOf(maplistBtn[(StyleType)(1 << listIndex[i])]);
            }
            listTemp.Sort();
 
            int nCountSorted = sortedArray.Count();
            // A string longer than the number of visible buttons is rejected with -1 and nothing
            // moves.
            if (listTemp.Count() < nCountSorted)
                return -1;
            for (int i = 0; i < nCountSorted; i++)
            {
                // The i-th visible button moves to the slot named by digit i. Example: with
                // visible columns [0,1,2] and "201", child 0 goes to column 2, child 1 to column 0
                // and child 2 to column 1.
                UIElement btn = gridbar.Children[listTemp[i]];
                int colIndex = listTemp[sortedArray[i]];
                Grid.SetColumn(btn, colIndex);
            }

            // Stored only on success, so GetSortedString and TranslateSortedStringByDrag report
            // the order last applied.
            SortedRemember = strSorted;
            return 0;
        }

        /// <summary>
        /// 因为7、3、2、1、0这种形式的字符串用的数字作为我们btn的列索引（没有该索引的数字默认为0），作为ControlBar不兼容这里的移动排序，
        /// 所以这里需要把7、3、2、1、0改成8、4、3、2、1和0进行拼接的形式，进个排序，如07324，
        /// 再传到其他页面进行设置，然后再转换回去应用
        /// </summary>
        /// <returns></returns>
        public String TranslateSortedStringByDrag()
        {
            // An empty order gives an empty result instead of a lone "0".
            if (SortedRemember == string.Empty)
                return string.Empty;
            StringBuilder strBuilder = new StringBuilder(SortedRemember);
            for (int i = 0; i < strBuilder.Length; i++)
            {
                // Shifts each digit up by one character and puts "0" in front, e.g. "201" becomes
                // "0312".
                strBuilder[i]++;
            }
            strBuilder.Insert(0, "0");
            return strBuilder.ToString();
        }
        /// <summary>
        /// 返回TouchLeave之前最后一次排序后列表里按钮的顺序字符串
        /// </summary>
        /// <returns></returns>
        public String GetSortedString()
        {
            // Null until Styletype is first set, and "012..." just after each style change.
            return SortedRemember;
        }

        /// <summary>
        /// Maps each single-bit StyleType, apart from publish, to its button; Init throws
        /// KeyNotFoundException for any other set bit.
        /// </summary>
        private Dictionary<StyleType, Grid> maplistBtn
        {
            get;
            set;
        }
        private void Init()
        {
            // Cleared here and refilled below, so listIndex only reflects the current mask.
            listIndex.Clear();
            // These lists are rebuilt on every style change.
            listBtn = new List<Grid>() { btnDrag, btnSelect, btnPen, btnEraser, btnSeperator, btnRetrun, btnLeft, btnRight, btnRotate, btnExitMaxWindow, btnReduceWindow, btnExpandWindow, btnClose };
            listDrawGroup = new List<Grid>() { btnSelect, btnPen, btnEraser };
            maplistBtn = new Dictionary<StyleType, Grid>() { { StyleType.DRAG, btnDrag }
                                                             , { StyleType.LEFT, btnLeft }
                                                             , { StyleType.RETURN, btnRetrun }
                                                             , { StyleType.RIGHT, btnRight }
                                                             , { StyleType.ROTATE, btnRotate }
                                                             , { StyleType.MAX, btnExitMaxWindow }
                                                             , { StyleType.REDUCE, btnReduceWindow }
                                                             , { StyleType.EXPAND, btnExpandWindow }
                                                             , { StyleType.CLOSE, btnClose }
                                                             , { StyleType.SEPERATOR, btnSeperator }
                                                             , { StyleType.SELECT, btnSelect }
                                                             , { StyleType.PEN, btnPen }
                                                             , { StyleType.ERASER, btnEraser }
            };
            // Every column is collapsed first, so a button whose bit is clear stays hidden.
            foreach (ColumnDefinition col in gridbar.ColumnDefinitions)
            {
                col.Width = new GridLength(0);
            }
            // The mask must fit in an int, or Convert.ToInt32 throws OverflowException.
            int styleInt = Convert.ToInt32(Styletype);
            var separatorBit = (int)StyleType.SEPERATOR;
            // Tests each bit from 0 up to the highest set one. Example: a mask with bits 0, 2 and
            // 7 leaves listIndex as [0,2] and opens the publish column.
            for (int i = 0; (1 << i) <= styleInt; i++)
            {
                int bit = styleInt & (1 << i);
                if (bit > 0){
                    if (bit == (int)StyleType.SEND)
                    {
                        // 发布
                        int nCount = gridbar.ColumnDefinitions.Count;
                        // Publish always occupies the last column, 100 wide.
                        gridbar.ColumnDefinitions[nCount - 1].Width = new GridLength(100);
                    }
                    else
                    {
                        var btn = maplistBtn[(StyleType)bit];
                        var index = listBtn.IndexOf(btn);
                        // The column used is the button's position in listBtn; the separator gets
                        // 20 and the other buttons 60.
                        if (bit == separatorBit) { gridbar.ColumnDefinitions[index].Width = new GridLength(20); }
                        else { gridbar.ColumnDefinitions[index].Width = new GridLength(60); }
                        // Records the bit position, not the column; Sort maps it back through
                        // maplistBtn.
                        listIndex.Add(i);
                    }
                }
            }
        }

        #endregion
        /// <summary>
        /// Switches the maximize button's image and label to the restore look.
        /// </summary>
        public void SetMinPic()
        {
            imgMaxWindow.Source = new BitmapImage(new Uri("/Res/images/Course/退出全屏图标.png", UriKind.Relative));
            imgMaxText.Text = "小屏";
        }

        /// <summary>
        /// Last zoom state passed to ShowLeftRightBtn; null until the first call with a non-null
        /// tuple.
        /// </summary>
        private Tuple<bool,int,int> m_tuple=null;

        public Tuple<bool, int, int> GetLeftRightBtnTuple()
        {
            return m_tuple;
        }

        /// <summary>
        /// Item1 says whether the zoom state changed. Item2 and Item3 set the left and right
        /// buttons: 0 dims to 0.5, 1 restores full opacity, and other values leave them unchanged.
        /// A null tuple is ignored and not stored.
        /// </summary>
        public void ShowLeftRightBtn(ref Tuple<bool, int, int> tuple)
        {
            if (tuple == null)
                return;
            if (tuple.Item1)//缩放状态改变
            {
                switch(tuple.Item2)
                {
                    case 0://没放大，取消缩小按钮
                        btnLeft.Opacity=0.5;
                        break;
                    case 1://放大升缩小
                        btnLeft.Opacity=1;
                        break;
                };
                switch(tuple.Item3)
                {
                    case 0://已经是最大，取消放大
                        btnRight.Opacity = 0.5;
                        break;
                    case 1://放大升缩小
                        btnRight.Opacity = 1;
                        break;
                };
            }
            // Stored even when Item1 is false, so GetLeftRightBtnTuple returns the latest tuple
            // received.
            m_tuple = tuple;
        }

        public void SetExpandAndReduceBtn(ref Double multiple)
        {
            // Matched on the string form: exactly 1 dims reduce, exactly 4 dims expand, and any
            // other value, e.g. 2.5, leaves both at full opacity.
            switch (multiple.ToString())
            {
                case "1":
                    btnReduceWindow.Opacity = 0.5;
                    btnExpandWindow.Opacity = 1;
                    break;
                case "4":
                    btnReduceWindow.Opacity = 1;
                    btnExpandWindow.Opacity = 0.5;
                    break;
                default:
                    btnReduceWindow.Opacity = 1;
                    btnExpandWindow.Opacity = 1;
                    break;
            }
        }

        /// <summary>
        /// One handler for every button, told apart by comparing the sender with each grid; touch
        /// input reaches it through Btn_TouchLeave.
        /// </summary>
        private void Image_MouseLeftButtonDown(object sender, InputEventArgs  e)
        {
            var img = sender as Grid;

            // Resetting the erase type runs on every select or pen click, even when that button is
            // already selected.
            if (img == btnPen || img == btnSelect)
            {
                //在点击选择、画笔的时候，直接切换会擦除笔迹, 只要点击就设置一下（已选择是不改变）
                EraseInfoMana.SetSelErase(PenCanvasType.MAXDETAILCOURSE, EraseType.SPACEERASE);
            }
            // A maximize click is accepted only when more than 801 ms have passed since nLastTime,
            // or on first use with a ControlContainer parent.
            if (img == btnExitMaxWindow)
            {
                ulong newTime = Tool.GetMilliSecondTimeStamp();
                var elapsed = newTime - nLastTime;
                // 判断时间间隔
                if (elapsed > 801 || (m_parent.GetType() == typeof(ControlContainer) && strFirstUse == "1"))
                {
                    // Equals newTime; the message below sends the new time to every registered
                    // bar.
                    nLastTime = elapsed + nLastTime;
                    
                    CmdMessagePack pack = new CmdMessagePack(this.GetType(), this.GetType(), strFirstUse, nLastTime);
                    GalaSoft.MvvmLight.Messaging.Messenger.Default.Send<CmdMessagePack>(pack, "MAXBUTTON_CANCLICK");
                    m_parent.CallMaxWindow();
                    e.Handled = true;
                }
                else
                {
                    // A rejected click is still marked handled, so it does not reach any parent
                    // handler.
                    e.Handled = true;
                }
            }
            else if (img == btnClose)
            {
                m_parent.CallClose();
                e.Handled = true;
            }
            else if (img == btnRight)
            {
                // The parent's page result drives the zoom-button opacity through
                // ShowLeftRightBtn.
                Tuple<bool, int, int> tuple = m_parent.CallNextPage();
                ShowLeftRightBtn(ref tuple);
            }
            else if (img == btnLeft)
            {
                Tuple<bool, int, int> tuple = m_parent.CallPrePage();
                ShowLeftRightBtn(ref tuple );
            }
            else if (img == btnRetrun)
            {
                m_parent.CallReturn();
            }
            else if (img == btnRotate)
            {
                m_parent.CallRotate();
            }else if(img == btnExpandWindow){
                m_parent.CallExpandWindow();
            }
            else if (img == btnReduceWindow)
            {
                // Reduce raises an event instead of calling m_parent.
                if (this.evClickReduce != null)
                    this.evClickReduce();
            }
            else if(img == btnEraser)
            {
                SetSelectGroup(img);
                if (this.evClickEraser != null)
                    this.evClickEraser();
                e.Handled = true;
            }
            else if (img == btnPen)
            {
                // Notifies the ZGCourse instance from the IoC container before restyling, and
                // throws if none is registered.
                ZGCourse page = SimpleIoc.Default.GetInstance<ZGCourse>();
                page.EventPen();
                SetSelectGroup(img);
                if (this.evClickPen != null)
                    this.evClickPen();
                e.Handled = true;
            }
            else if (img == btnSelect)
            {
                SetSelectGroup(img);
                if (this.evClickSelect != null)
                    this.evClickSelect();
                e.Handled = true;
            }
        }
        public int SelPenTime
        {
            get { return nSelPenTime;}
            set { nSelPenTime = value;}
        }
        public int SelEraseTime
        {
            get { return nSelEraseTime; }
            set { nSelEraseTime = value; }
        }
        /// <summary>
        /// Makes btn the highlighted member of the group and returns the others to the plain look.
        /// </summary>
        private void SetSelectGroup(Grid btn)
        {
            foreach (Grid gridBtn in listDrawGroup)
            {
                // Both lists must be non-null, and each grid must hold at least one TextBlock,
                // since listText[0] is used.
                List<Image> listImage = Tool.FindVisualChild<Image>(gridBtn);
                List<TextBlock> listText = Tool.FindVisualChild<TextBlock>(gridBtn);
                if (listImage != null && listText != null)
                {
                    if (gridBtn == btn)
                    {
                        try
                        {
                            foreach (Image img in listImage)
                            {
                                // The highlight is made by swapping the character "白" for "绿" in
                                // the current image URI; only IOException from loading is caught
                                // and logged.
                                var nameToChange = img.Source.ToString().Replace("白", "绿");
                                img.Source = new BitmapImage(new Uri(nameToChange, UriKind.Absolute));
                            }
                        }
                        catch (IOException ex)
                        {
                            logHelper.Info(GetType(), "找不到该颜色的光标：" + NowSelColor, ex);
                        }
                        
                        listText[0].Foreground = Tool.GetColorByHex("#00C18A");
                        if (btn == btnPen)
                        {
                            // The first selection shows the down arrow and repeated selections
                            // show the up arrow, e.g. two pen clicks in a row give 2 and the up
                            // arrow.
                            nSelPenTime++;
                            if (nSelPenTime > 1)
                            {
                                triPen.Source = new BitmapImage(new Uri("/FendaRio;component/Res/images/Course/controlbar/箭头上绿.png", UriKind.RelativeOrAbsolute));
                            }
                            else
                            {
                                triPen.Source = new BitmapImage(new Uri("/FendaRio;component/Res/images/Course/controlbar/箭头下绿.png", UriKind.RelativeOrAbsolute));
                            }
                        }
                        else if (btn == btnEraser)
                        {
                            nSelEraseTime++; 
                            if (nSelEraseTime > 1)
                            {
                                triEraser.Source = new BitmapImage(new Uri("/FendaRio;component/Res/images/Course/controlbar/箭头上绿.png", UriKind.RelativeOrAbsolute));
                            }
                            else
                            {
                                triEraser.Source = new BitmapImage(new Uri("/FendaRio;component/Res/images/Course/controlbar/箭头下绿.png", UriKind.RelativeOrAbsolute));
                            } 
                        }
                    }
                    else
                    {
                        try
                        {
                            foreach (Image img in listImage)
                            {
                                // Applies the reverse character swap, turning a highlighted image
                                // back to the plain one.
                                var nameToChange = img.Source.ToString().Replace("绿", "白");
                                img.Source = new BitmapImage(new Uri(nameToChange, UriKind.Absolute));
                            }
                        }
                        catch (IOException ex)
                        {
                            logHelper.Info(GetType(), "找不到该颜色的光标：" + NowSelColor, ex);
                        }
                        
                        listText[0].Foreground = Tool.GetColorByHex("#FFFFFF");
                        // Each button that is not selected gets its counter reset, so the next
                        // selection of it counts as a first selection again.
                        BitmapImage bmgWhite = new BitmapImage(new Uri("/FendaRio;component/Res/images/Course/controlbar/箭头下白.png", UriKind.RelativeOrAbsolute));
                        if (gridBtn == btnPen)
                        {
                            nSelPenTime = 0;
                            triPen.Source = bmgWhite;
                        }
                        else if(gridBtn == btnEraser)
                        {
                            nSelEraseTime = 0; 
                            triEraser.Source = bmgWhite;
                        }
                        
                    }
                }

            }
        }

        /// <summary>
        /// Forwards the publish click to the parent window.
        /// </summary>
        private void btnPublish_Click(object sender, EventArgs e)
        {
            m_parent.CallPublish();
        }
        
        #region 触屏相关
        /// <summary>
        /// Only records that a touch started on a button.
        /// </summary>
        private void Btn_TouchDown(object sender, TouchEventArgs e)
        {
            bTouchDown = true;
        }

        private void Btn_TouchLeave(object sender, TouchEventArgs e)
        {
            if (bTouchDown)
            {
                // Runs the click logic with the touch arguments, so one handler serves both mouse
                // and touch.
                Image_MouseLeftButtonDown(sender, e);
            }
            bTouchDown = false;
        }

        /// <summary>
        /// Clearing the flag here means a later TouchLeave will not trigger a click.
        /// </summary>
        private void Btn_TouchUp(object sender, TouchEventArgs e)
        {
            bTouchDown = false;
        }
        #endregion

        #region 展开按钮加载动画
        /// <summary>
        /// Places the progress indicator above the expand button and shows it.
        /// </summary>
        public void ShowExpandProgress()
        {

            Point p = btnExpandWindow.TranslatePoint(new Point(), this);
            // Centres the indicator over the 60-wide expand column, e.g. a 100-wide indicator
            // starts 20 to the left of the button.
            double x = p.X - (progress.Width - 60) / 2;
            // 修改了和动画相关的属性，返回一个新的变换结果集
            tlt.X = x;
            // Fixed offset that lifts the indicator above the bar.
            tlt.Y = -84;
            progress.show();

        }
        #endregion

        /// <summary>
        /// Puts the group back to its default state: select is highlighted, pen and eraser are
        /// plain, and both counters are zero; the arrow images are left as they are.
        /// </summary>
        public void CancelDrawGroup()
        {
            EraseInfoMana.SetSelErase(PenCanvasType.MAXDETAILCOURSE, EraseType.SPACEERASE);
            nSelEraseTime = 0;
            nSelPenTime = 0;
            foreach (Grid gridBtn in listDrawGroup)
            {
                List<Image> listImage = Tool.FindVisualChild<Image>(gridBtn);
                List<TextBlock> listText = Tool.FindVisualChild<TextBlock>(gridBtn);
                if (listImage != null && listText != null)
                {
                    {
                        
                        foreach (Image img in listImage)
                        {
                            string strNameReady = "";
                            // Select gets the highlighted image and the others get the plain one;
                            // unlike SetSelectGroup, a failed image load is not caught here.
                            if (gridBtn == btnSelect)
                            {
                                strNameReady = img.Source.ToString().Replace("白", "绿");
                            }
                            else
                            {
                                strNameReady = img.Source.ToString().Replace("绿", "白");
                            }
                            
                            img.Source = new BitmapImage(new Uri(strNameReady, UriKind.Absolute));
                        }
                        
                        // The text colours match the images: green for select and white for pen
                        // and eraser.
                        if (gridBtn == btnSelect)
                            listText[0].Foreground = Tool.GetColorByHex("#00C18A"); 
                        else
                            listText[0].Foreground = Tool.GetColorByHex("#FFFFFF");
                    }
                }
            }
        }
    }
}
