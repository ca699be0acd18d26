/*
 * Shows a popup of up to five gray flag images on a NameListBackground window, lets the user click
 * one to award that many flags to one student or to a list of students, and applies the result.
 * The constructor stores the FlagInputParam, hosts the control on the background, builds the flags
 * in Init and shows the window. A flag click recolors the flags and calls OnNormal, which sends
 * the reward request and, on success, hands off to OnPaperPen. OnPaperPen updates each student's
 * view model counters on the UI thread, capping them at MaxAward, then shows the result and closes
 * the background. Clicking or touching the background closes the popup without awarding.
 */
using FendaRio.Controls;
using FendaRio.Protocol;
using FendaRio.ViewModel;
using FendaRio.ZhuGe.Module;
using System;
using System.Collections.Generic;
using System.Runtime.ConstrainedExecution;
using System.Security;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using GalaSoft.MvvmLight.Ioc;
using System.Windows.Threading;
using FendaRio.Common;
using System.Windows.Input;

namespace FendaRio.views.Reward
{
    /// <summary>
    /// FlagTipsControl.xaml 的交互逻辑
    /// </summary>
    public partial class FlagTipsControl : UserControl
    {
        /// <summary>
        /// Target student for a personal award; Init treats null as the whole-list case and always
        /// shows five flags.
        /// </summary>
        public StudentInfoViewModel m_stuinfo;
        /// <summary>
        /// Reward type id as a string; Init parses it as an int, and OnNormal sends it unchanged in
        /// the personal request.
        /// </summary>
        private string m_typeId;
        private string m_typeName;

        // 奖励红旗的背景
        public NameListBackground parent = null;

        // 参数类
        FlagInputParam m_inputParam = null;

        // 某个按钮点击奖励红旗
        System.Windows.Controls.Button singleBtn = null;

        // One award per popup: set by the first flag click; every answer closes the popup.
        private bool bAwarding = false;

        /// <summary>
        /// Positions the control, picks the background image and fills parentPanel with clickable
        /// gray flags. It reads m_typeId and m_stuinfo, so the constructor must set both before
        /// calling it.
        /// </summary>
        private void Init(FlagInputParam inputParam, System.Windows.Controls.Button btn = null)
        {
            singleBtn = btn;
            // The coordinates are applied as attached Canvas properties, so they take effect only
            // because the constructor places this control on the background's canvas.
            Canvas.SetLeft(this, inputParam.px);
            Canvas.SetTop(this, inputParam.py);

            //设置背景图
            ImageBrush imgbk = new ImageBrush();
            // Any direction other than TOP or BOTTOM leaves the canvas background as it was.
            if (inputParam.imgDirection == ImgDirection.TOP)
            {
                imgbk.ImageSource = FlagTool.GetImage(ImgFlag.TOPBG);
                canvas.Background = imgbk;
            }
            else if (inputParam.imgDirection == ImgDirection.BOTTOM)
            {
                imgbk.ImageSource = FlagTool.GetImage(ImgFlag.BOTTOMBG);
                canvas.Background = imgbk;
            }

            // Ids 1 to 4 map to the four reward types; any other id keeps the first type as the
            // default.
            ZGCourse.kRewardType rewardType = ZGCourse.kRewardType.学生名单;
            // int.Parse throws when the id is not numeric, so a bad typeId fails the whole
            // constructor.
            int nId = int.Parse(m_typeId);
            if (nId == 1)
            {
                rewardType = ZGCourse.kRewardType.学生名单;
            }
            else if (nId == 2)
            {
                rewardType = ZGCourse.kRewardType.抽选;
            }
            else if (nId == 3)
            {
                rewardType = ZGCourse.kRewardType.抢答;
            }
            else if (nId == 4)
            {
                rewardType = ZGCourse.kRewardType.习题;
            }

            // Clearing first keeps the flag positions aligned with the children indexes that
            // Flag_MouseLeftButtonDown turns into counts.
            parentPanel.Children.Clear();
            if (m_stuinfo != null)
            {
                ZGCourse zgcourse = SimpleIoc.Default.GetInstance<ZGCourse>();
                // The reward event is recorded when the popup opens, before anything is awarded,
                // so a popup that is closed without a click is still counted.
                zgcourse.EventPersonalReward(rewardType);
                int awardedNumber = int.Parse(m_stuinfo.Awarded);
                int maxNumber = int.Parse(m_stuinfo.MaxAward);
                // Only an exact match shows MaxLimit; when Awarded is above MaxAward the remaining
                // count below is negative, and the loop adds no flags.
                if (awardedNumber == maxNumber)
                {
                    MaxLimit.Visibility = Visibility.Visible;
                    parentPanel.Visibility = Visibility.Hidden;
                }
                else
                {
                    // Shows at most five flags and no more than the remaining allowance: Awarded 3
                    // with MaxAward 10 gives 7, cut to 5; Awarded 8 with MaxAward 10 gives 2
                    // flags.
                    int i = maxNumber - awardedNumber;
                    if (i > 5)
                    {
                        i = 5;
                    }
                    ImageSource src = FlagTool.GetImage(ImgFlag.GRAY);
                    for (int j = 0; j < i; j++)
                    {
                        var p = new Image();
                        p.Source = src;
                        // The first flag gets a 30-pixel left margin and each later one 25, giving
                        // a fixed row of 28-by-28 icons.
                        if (j == 0)
                        {
                            p.Margin = new Thickness(30, 35, 0, 0);
                        }
                        else
                        {
                            p.Margin = new Thickness(25, 35, 0, 0);
                        }
                        p.Width = 28;
                        p.Height = 28;
                        p.MouseLeftButtonDown += Flag_MouseLeftButtonDown;
                        parentPanel.Children.Add(p);
                    }
                }

            }
            else
            {
                // Without a target student, the all-students event is recorded and five flags are
                // always offered; per-student limits are handled later in OnPaperPen.
                ZGCourse zgcourse = SimpleIoc.Default.GetInstance<ZGCourse>();
                zgcourse.EventAllReward(rewardType);
                ImageSource src = FlagTool.GetImage(ImgFlag.GRAY);
                for (int j = 0; j < 5; j++)
                {
                    var p = new Image();
                    p.Source = src;
                    if (j == 0)
                    {
                        p.Margin = new Thickness(30, 35, 0, 0);
                    }
                    else
                    {
                        p.Margin = new Thickness(25, 35, 0, 0);
                    }
                    p.Width = 28;
                    p.Height = 28;
                    p.MouseLeftButtonDown += Flag_MouseLeftButtonDown;
                    parentPanel.Children.Add(p);
                }

            }
        }
        /// <summary>
        /// Copies the parameters into fields, then creates the background window and adds this
        /// control to its canvas. It then builds the flags and shows the window on top.
        /// </summary>
        public FlagTipsControl(FlagInputParam inputParam, System.Windows.Controls.Button btn = null)
        {
            InitializeComponent();

            // 初始化奖励红旗参数
            m_inputParam = inputParam;
            // 初始化奖励人的信息
            m_stuinfo = inputParam.vm;
            // 初始化奖励类型的id和name
            m_typeId = inputParam.typeId;
            m_typeName = inputParam.typeName;

            // 初始化奖励红旗的背景
            parent = new NameListBackground();
            parent.can.Children.Add(this);

            // 初始化红旗
            Init(inputParam, btn);

            // 关闭红旗的背景
            parent.back.MouseLeftButtonDown += (sender, e) => {
                // Both the mouse and touch handlers store the close time in
                // App.nLastFlagCloseTime, close the background and restore the originating
                // button's colors. They mark the event handled so it does not bubble further.
                App.nLastFlagCloseTime = Tool.GetMilliSecondTimeStamp();
                parent.Close();
                ModifyBtnBgColor();
                e.Handled = true;
            };

            parent.back.TouchDown += (sender, e) => {
                App.nLastFlagCloseTime = Tool.GetMilliSecondTimeStamp();
                parent.Close();
                ModifyBtnBgColor();
                e.Handled = true;
            };


            // 显示奖励红旗的背景
            parent.Show();
            // Called after Show, so it acts on a window that is already visible.
            parent.SetTimeTopmost();
        }


        /// <summary>
        /// Sets the button passed to the constructor to blue text on a near-white background; it
        /// does nothing when the popup was opened without a button.
        /// </summary>
        private void ModifyBtnBgColor()
        {
            if (singleBtn != null)
            {   
                // 创建一个Color对象
                System.Windows.Media.Color color = System.Windows.Media.Color.FromRgb(98, 169, 254);
                System.Windows.Media.Color color2 = System.Windows.Media.Color.FromRgb(247, 250, 254);
                // 创建一个SolidColorBrush对象，并使用Color对象初始化
                SolidColorBrush brush = new SolidColorBrush(color);
                SolidColorBrush brush2 = new SolidColorBrush(color2);
                singleBtn.Foreground = brush;
                singleBtn.Background = brush2;
            }
        }

        // 普通的奖励红旗
        private void OnNormal(int nSelIndex)
        {
            // The personal branch sends one uid together with the chosen count. The whole-list
            // branch sends a dictionary from the count to the full user list.
            if (m_inputParam.nOperate == RewardType.Personal)
            {
                List<string> userid = new List<string>();
                userid.Add(m_stuinfo.Uid);
                ProtocolRewardFlag p = new ProtocolRewardFlag(userid, App.Course.ClassBagid,
                    App.Course.ClassID, m_typeId, m_typeName, nSelIndex.ToString());
                // The callback may run off the UI thread: success requires both status codes to be
                // zero and goes to OnPaperPen, while failure marshals the toast and the close
                // through the Dispatcher.
                p.SendAsync((int s, int i, object ret) =>
                {
                    if (s == 0 && i == 0)
                    {
                        OnPaperPen(nSelIndex);
                    }
                    else
                    {
                        Dispatcher.InvokeAsync(() => {
                            CommonToast toast = new CommonToast();
                            toast.ShowToastFail("奖励失败，请检查网络后重试");
                            parent.Close();
                            ModifyBtnBgColor();
                        });
                    }
                });
            }
            else if (m_inputParam.nOperate == RewardType.All)
            {
                //成功的学生列表添加红旗后发送给服务器
                Dictionary<int, List<string>> flagList = new Dictionary<int, List<string>>();
                // The dictionary holds exactly one key, the selected count, mapped to every user
                // in the input list.
                flagList.Add(nSelIndex, m_inputParam.userList);

                //有一个满足奖励条件的学生才发送
                if (flagList.Count != 0)
                {
                    ProtocolRewardFlagAll p = new ProtocolRewardFlagAll(flagList, App.Course.ClassBagid,
                        App.Course.ClassID, m_inputParam.typeId, m_inputParam.typeName);
                    p.SendAsync((int s, int i, object ret) =>
                    {
                        if (s == 0 && i == 0)
                        {
                            OnPaperPen(nSelIndex);
                        }
                        else
                        {
                            // Unlike the personal branch, this failure path closes the popup
                            // without resetting the button colors.
                            Dispatcher.InvokeAsync(() => {
                                CommonToast toast = new CommonToast();
                                toast.ShowToastFail("奖励失败，请检查网络后重试");
                                parent.Close();
                            });
                        }
                    });
                }
                else
                {
                    Dispatcher.InvokeAsync(() =>
                    {
                        CommonToast toast = new CommonToast();
                        toast.ShowToastFail("没有学生达到奖励条件");
                        parent.Close();
                    });
                }
            }
        }

        // 纸笔模式的奖励红旗
        private void OnPaperPen(int nSelIndex)
        {
            // Applies a confirmed award locally. All view-model work runs inside
            // Dispatcher.InvokeAsync because this method is called from the send callback.
            if (m_inputParam.nOperate == RewardType.Personal)
            {
                List<string> userid = new List<string>();
                userid.Add(m_stuinfo.Uid);
                Dispatcher.InvokeAsync(() =>
                {
                    // 获取StudentInfoViewModel
                    StudentInfoViewModel vm = StuInfoViewModelMana.GetStuVm(m_stuinfo.Uid);
                    if (vm != null)
                    {
                        int nAddReal = nSelIndex;
                        int nAwarded = int.Parse(vm.Awarded);
                        int nHaveAwarded = nAwarded + nSelIndex;

                        int maxNum = int.Parse(vm.MaxAward);
                        int diff = nHaveAwarded - maxNum;
                        // Caps the total at MaxAward. For example, Awarded 8, MaxAward 10 and a
                        // pick of 4 give 12, so diff is 2, the total becomes 10 and 2 are actually
                        // added. Awarded already at 10 or above adds 0.
                        if (nAwarded >= maxNum)
                        {
                            nAddReal = 0;
                            nHaveAwarded = maxNum;
                        }
                        else
                        {
                            if (diff > 0)
                            {
                                nHaveAwarded = maxNum;
                                nAddReal -= diff;
                            }
                        }

                        // OneTimeAwarded is set only for a personal award, and ShowRewardControl
                        // then displays the updated view model.
                        vm.OneTimeAwarded = nAddReal.ToString();
                        vm.Awarded = nHaveAwarded.ToString();

                        //本节课获得的奖励数目
                        int nNowAdd = int.Parse(vm.ThisTimeAwarded) + nAddReal;
                        vm.ThisTimeAwarded = nNowAdd.ToString();

                        ShowRewardControl control = new ShowRewardControl(vm);
                        control.ShowWindow();
                        App.Course.IsExistFlagReward = true;
                    }
                    parent.Close();
                    ModifyBtnBgColor();
                });
            }
            else if (m_inputParam.nOperate == RewardType.All)
            {
                Dictionary<int, List<string>> flagList = new Dictionary<int, List<string>>();
                flagList.Add(nSelIndex, m_inputParam.userList);

                Dispatcher.InvokeAsync(() =>
                {
                    if (flagList.Count != 0)
                    {
                        // 全部学生都已达到上限
                        if (IsOverLimit())
                        {
                            CommonToast toast = new CommonToast();
                            toast.ShowToastFail("奖励失败,全部学生本节课奖励已达上限，请下节课再奖励吧！");
                            parent.Close();
                        }
                        else
                        {
                            // f counts every listed user, g those who received the full amount,
                            // and s those who were capped or already at the limit. A uid with no
                            // view model adds to f only.
                            int s = 0, f = 0, g = 0;
                            foreach (KeyValuePair<int, List<string>> D in flagList)
                            {
                                int nAdd = D.Key;
                                List<string> users = D.Value;
                                f += users.Count;
                                for (int k = 0; k < users.Count; k++)
                                {
                                    string uid = users[k];

                                    // 获取StudentInfoViewModel
                                    StudentInfoViewModel vm = StuInfoViewModelMana.GetStuVm(uid);
                                    if (vm != null)
                                    {
                                        int nAddReal = nAdd;
                                        int nAwarded = int.Parse(vm.Awarded);
                                        int nHaveAwarded = nAwarded + nAdd;

                                        int maxNum = int.Parse(vm.MaxAward);
                                        int diff = nHaveAwarded - maxNum;
                                        // Uses the same capping rule as the personal branch,
                                        // applied to each student separately.
                                        if (nAwarded >= maxNum)
                                        {
                                            nAddReal = 0;
                                            nHaveAwarded = maxNum;
                                            s++;
                                        }
                                        else
                                        {
                                            if (diff > 0)
                                            {
                                                nHaveAwarded = maxNum;
                                                s++;
                                                nAddReal -= diff;
                                            }
                                            else
                                            {
                                                g++;
                                            }
                                        }

                                        //本节课获得的奖励数目
                                        int nNowAdd = int.Parse(vm.ThisTimeAwarded) + nAddReal;
                                        vm.ThisTimeAwarded = nNowAdd.ToString();
                                        vm.Awarded = nHaveAwarded.ToString();
                                    }
                                }
                            }
                            // The flag is set even when some students gained nothing because they
                            // were already at the limit.
                            App.Course.IsExistFlagReward = true;
                            // The plain success toast appears only when every listed user received
                            // the full count; otherwise the toast mentions that some students
                            // reached the limit.
                            if (g == f)
                            {
                                CommonToast toast = new CommonToast();
                                toast.ShowToastSuccess("奖励成功");
                            }
                            else
                            {
                                CommonToast toast = new CommonToast();
                                toast.ShowToastSuccess("奖励成功,部分学生本节课奖励已达上限,请下节课再奖励吧！");
                            }
                            parent.Close();
                        }
                    }
                    else
                    {
                        CommonToast toast = new CommonToast();
                        toast.ShowToastFail("没有学生达到奖励条件");
                        parent.Close();
                    }
                });
            }
        }

        /// <summary>
        /// Handles a click on one flag image: the position clicked becomes the count, and only the
        /// first click in a popup starts an award.
        /// </summary>
        private void Flag_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            Image img = sender as Image;
            if (img != null && !bAwarding)
            {
                bAwarding = true;
                // Turns a position into a count: the third flag has index 2 and gives 3, so flags
                // 0 to 2 turn red and the rest stay gray.
                int nSelIndex = parentPanel.Children.IndexOf(img) + 1;
                for (int i = 0; i < parentPanel.Children.Count; i++)
                {
                    var flagImg = parentPanel.Children[i] as Image;
                    if (flagImg == null)
                    {
                        continue;
                    }

                    if (i < nSelIndex)
                    {
                        flagImg.Source = FlagTool.GetImage(ImgFlag.RED);
                    }
                    else
                    {
                        flagImg.Source = FlagTool.GetImage(ImgFlag.GRAY);
                    }
                }

                // 调用奖励逻辑
                OnNormal(nSelIndex);
            }
        }

        /// <summary>
        /// Reports whether every listed student has reached or passed MaxAward; students with no
        /// view model are not counted as over the limit.
        /// </summary>
        private bool IsOverLimit()
        {
            bool isOver = false;
            int count = 0;
            for (int i = 0; i < m_inputParam.userList.Count; i++)
            {
                string uid = m_inputParam.userList[i];
                StudentInfoViewModel vm = StuInfoViewModelMana.GetStuVm(uid);
                if (vm != null)
                {
                    //获得红旗数
                    int nAwarded = int.Parse(vm.Awarded);
                    //上限检测
                    int maxNum = int.Parse(vm.MaxAward);
                    if (nAwarded >= maxNum)
                    {
                        count++;
                    }
                }
            }
            // With an empty user list, count 0 equals the list size 0, so the method reports true.
            if (count >= m_inputParam.userList.Count)
            {
                isOver = true;
            }
            return isOver;
        }
    }
}
