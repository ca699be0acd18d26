/*
 * Runs the end-of-class flow for a course window through a state machine. From Open it moves
 * either to a direct end-class dialog (no package model) or to PRECOLLECT, where this prompt is
 * shown (with a model). OK on the prompt moves on to COLLECTING, and OK on the end-class dialog
 * moves on to ENDING. Every dialog sits on the canvas of one NameListBackground overlay, and a
 * click on that canvas outside a dialog makes each visible dialog shiver. Collecting passes the
 * model to deleAutoEndItem; when it returns 0, a background task ends the class after a wait that
 * depends on the package type. Network errors broadcast under NETWORK_ERROR either close the
 * overlay or re-enable the end-class OK button, depending on the current state.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using GalaSoft.MvvmLight.Messaging;
using FendaRio.Common;
using FendaRio.Controls;
using System.Threading;

namespace FendaRio.views.EndClass
{
    public partial class UserControlCollectExam : UserControl, InterfaceAction
    {
        /// <summary>
        /// Holds the current STATUS. The constructor seeds it with Open, and later handlers advance
        /// it with NextState and attach the next handler to the new state's DeleAction.
        /// </summary>
        private StateManeger stateMachine = new StateManeger();

        private UserControlCollecting ucCollecting = new UserControlCollecting();
        private UserControlDirectEndClass ucEndClass = new UserControlDirectEndClass();
        private NameListBackground bg = new NameListBackground();
        private Models.ClassPackageModel model = null;

        /// <summary>
        /// Right margin used for every dialog on the overlay canvas: 80 px, raised to 87 when the
        /// primary screen is at least 1600 px wide.
        /// </summary>
        int nRightOffset = 80;

        /// <summary>
        /// Static, so one lock is shared by every instance; it wraps disabling OK and the move to
        /// COLLECTING.
        /// </summary>
        static private object okLock = new object();

        /// <summary>
        /// Reacts only to errors raised by the PullSubject or ProtocolEndClass classes; errors from
        /// any other class are ignored.
        /// </summary>
        void OnShowNetError( CmdMessagePack pack )
        {
            if ( pack.FromClass == typeof( Protocol.PullSubject ) || pack.FromClass == typeof( Protocol.ProtocolEndClass ) )
            {
                State st = stateMachine.GetCurrentState();
                // Before the ENDING state an error drops the whole overlay. During ENDING only the
                // end-class OK button, which disables itself when pressed, is enabled again so the
                // user can retry.
                if ( st.status == STATUS.PRECOLLECT || st.status == STATUS.COLLECTING )
                {
                    bg.Close();
                }
                else if ( st.status == STATUS.ENDING )
                {
                    ucEndClass.btnOK.IsEnabled = true;
                }
                
            }
        }

        public UserControlCollectExam( ref Models.ClassPackageModel _model, WindowCourse p )
        {
            InitializeComponent();


            bg.Owner = p;


            if ( System.Windows.SystemParameters.PrimaryScreenWidth >= 1600 )
            {
                nRightOffset = 87;
            }

            // The handler is queued on this control's dispatcher, so the state check and the UI
            // changes in OnShowNetError run on its thread.
            Messenger.Default.Register<CmdMessagePack>( this, "NETWORK_ERROR", ( pack ) =>
             {
                 Dispatcher.InvokeAsync( () => { OnShowNetError( pack );} );
             } );


            model = _model;


            // A click that reaches the overlay canvas was not marked handled by a dialog, so it
            // means the user clicked outside one.
            bg.can.MouseLeftButtonDown += can_MouseLeftButtonDown;

            Open open = new Open( null );

            stateMachine.InitState( open );

            // The Open handler's branch decides the whole flow: without a model the user only
            // confirms ending the class, and with a model exam answers are collected first.
            open.DeleAction += ( State st ) =>
            {

                if ( model == null )
                {
                    ucEndClass.MouseLeftButtonDown += handwriteControl_MouseLeftButtonDown;
                    // CANCEL closes the overlay. OK ends the class only if deleAutoEndClass is
                    // set, then moves to ENDING so that a later network error re-enables this OK
                    // button; the bool that deleAutoEndClass returns is not read.
                    ucEndClass.deleClickBtn += ( UserControlDirectEndClass.BTN_TYPE type ) =>
                    {
                        if ( type == UserControlDirectEndClass.BTN_TYPE.CANCEL )
                        {

                            bg.Close();
                        }
                        else if ( type == UserControlDirectEndClass.BTN_TYPE.OK )
                        {
                            if ( deleAutoEndClass != null )
                            {
                                deleAutoEndClass();
                                stateMachine.NextState( STATUS.ENDING );
                            }
                        }
                    };
                    ucEndClass.Width = 400;
                    ucEndClass.Height = 205;
                    Canvas.SetRight( ucEndClass, nRightOffset );
                    Canvas.SetBottom( ucEndClass, 60 );

                    Tool.WindowScale( ucEndClass, ucEndClass.Width - 37, ucEndClass.Height, 150 );

                    bg.can.Children.Add( ucEndClass );
                }
                else
                {
                    // Relies on NextState returning a PreCollect for STATUS.PRECOLLECT;
                    // OnPreCollect then places this control on the overlay.
                    PreCollect preCollect = stateMachine.NextState( STATUS.PRECOLLECT ) as PreCollect;
                    preCollect.DeleAction += OnPreCollect;
                }

            };
        }






        /// <summary>
        /// Shows the overlay window carrying whichever dialog the Open handler placed on its
        /// canvas.
        /// </summary>
        public void Show()
        {
            bg.Show();


            bg.SetTimeTopmost();
        }
        /// <summary>
        /// deleAutoEndClass ends the class. deleAutoEndItem receives the model and returns a code:
        /// 0 starts the delayed end in OnCollecting, and any other value ends the class at once.
        /// </summary>
        public delegate bool DeleAutoEndClass();
        public DeleAutoEndClass deleAutoEndClass;

        public delegate int DeleAutoEndItem( Models.ClassPackageModel pack );
        public DeleAutoEndItem deleAutoEndItem;

        /// <summary>
        /// Handler for COLLECTING: swaps this prompt for the collecting indicator, which is added
        /// to the canvas only once, then decides how and when deleAutoEndClass runs.
        /// </summary>
        public void OnCollecting( State st )
        {


            ucCollecting.Visibility = Visibility.Visible;
            this.Visibility = Visibility.Hidden;
            if ( !bg.can.Children.Contains( ucCollecting ) )
            {

                ucCollecting.Width = 356;
                ucCollecting.Height = 135;
                Canvas.SetRight( ucCollecting, nRightOffset );
                Canvas.SetBottom( ucCollecting, 60 );
                bg.can.Children.Add( ucCollecting );
            }

            string roomID = App.publicUserData.TeacherStatus.data.rid;
            // deleAutoEndItem runs only when it is set and there is a model or the teacher's room
            // id is not "0"; otherwise the class ends at once.
            if(deleAutoEndItem!= null && (model!=null || roomID != "0"))
            {
                int res = deleAutoEndItem( model );
                if (res == 0)
                {

                    if (deleAutoEndClass != null)
                    {
                        // Runs on a task so the waits below do not block the UI thread; each call
                        // to deleAutoEndClass that follows a wait is queued back on the
                        // dispatcher. Any PackType other than "0" or "1" ends nothing here.
                        Action action = () =>
                        {
                            if (model.PackType == "0")
                            {
                                // PackType "0" waits a fixed 5 seconds before ending the class.
                                Thread.Sleep(5000);
                                Dispatcher.InvokeAsync(() =>
                                {
                                    deleAutoEndClass();

                                });
                            }
                            else if(model.PackType == "1")
                            {

                                var metadata = GlobalPaperPenData.GetData(model.ID);
                                if (metadata != null)
                                {
                                    Common.logHelper.Info(this.GetType(), "进入metadata," + metadata.TotalStudentNum + "/" + metadata.SubmitPointNumSet.Count, null);
                                    int i = 0;
                                    // Polls until every student has a submit point, sleeping 3 s
                                    // per pass for at most 10 sleeps. On the eleventh pass i
                                    // reaches 11 and the loop breaks before sleeping, so the worst
                                    // case is 30 s plus the 2 s below. For example, 30 students
                                    // with 28 submissions keep the loop going until the counts
                                    // match or the limit is hit.
                                    while(metadata.TotalStudentNum != metadata.SubmitPointNumSet.Count)
                                    {
                                        PrintLog(metadata.SubmitPointNumSet.Count);
                                        if(++i>10)
                                        {
                                            break;
                                        }
                                        Thread.Sleep(3000);
                                    }
                                    Thread.Sleep(2000);
                                    Dispatcher.InvokeAsync(() =>
                                    {
                                        PrintLog(metadata.SubmitPointNumSet.Count);
                                        deleAutoEndClass();
                                    });

                                }
                                else
                                {
                                    // With no paper-pen data for this model ID there is nothing to
                                    // wait for, so the class ends directly from the task thread.
                                    Common.logHelper.Info(this.GetType(), "进入deleAutoEndClass", null);
                                    deleAutoEndClass();
                                }
                            }

                        };

                        Task.Run(action);


                    }
                }else if(res==Protocol.ErrorCode.ERROR_PULL_FAIL)
                {
                    // ERROR_PULL_FAIL and every other non-zero code both end the class at once,
                    // without any wait.
                    if (deleAutoEndClass != null)
                        deleAutoEndClass();
                }
                else
                {
                    if (deleAutoEndClass != null)
                        deleAutoEndClass();
                }
            }
            else
            {
                if (deleAutoEndClass != null)
                    deleAutoEndClass();
            }

        }


        /// <summary>
        /// Writes the current submit-point count to both the console and the log.
        /// </summary>
        void PrintLog(int n)
        {
            var str = string.Format("当前submitpoint人数：{0}", n);
            System.Console.WriteLine(str);
            Common.logHelper.Info(this.GetType(), str, null);
        }



        /// <summary>
        /// Handler for PRECOLLECT: hides the direct end-class dialog and adds this prompt to the
        /// overlay once, at the same size and position the direct dialog uses.
        /// </summary>
        public void OnPreCollect( State st )
        {
            ucEndClass.Visibility = Visibility.Collapsed;
            if ( !bg.can.Children.Contains( this ) )
            {

                // Marking its own clicks handled stops them from bubbling to the overlay canvas,
                // so only clicks outside the prompt make it shiver.
                this.MouseLeftButtonDown += handwriteControl_MouseLeftButtonDown;

                this.Width = 400;
                this.Height = 205;
                Canvas.SetRight( this, nRightOffset );
                Canvas.SetBottom( this, 60 );

                Tool.WindowScale( this, this.Width, this.Height, 150 );
                bg.can.Children.Add( this );
            }
        }

        private void handwriteControl_MouseLeftButtonDown( object sender, MouseButtonEventArgs e )
        {
            e.Handled = true;
        }

        /// <summary>
        /// Calls Action on each visible child that implements InterfaceAction. Hidden ones stay
        /// still, such as this prompt once collecting has begun.
        /// </summary>
        void can_MouseLeftButtonDown( object sender, MouseButtonEventArgs e )
        {
            Canvas can = sender as Canvas;

            int nSize = can.Children.Count;

            for ( int i = 0; i < nSize; i++ )
            {
                UIElement _itemControl = can.Children[i];
                if ( _itemControl != null )
                {
                    if ( ( _itemControl is InterfaceAction ) )
                    {
                        if ( _itemControl.Visibility == System.Windows.Visibility.Visible )
                        {
                            InterfaceAction _ia = _itemControl as InterfaceAction;
                            if ( _ia != null )
                            {
                                _ia.Action();
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Shivers the control around its centre, at half its width and half its height.
        /// </summary>
        public void Action( )
        {
            Tool.WindowShiver( this, this.Width / 2, this.Height / 2 );
        }

        /// <summary>
        /// Called when Cancel is pressed, just before the overlay closes.
        /// </summary>
        public delegate void DeleCancelBtn();
        public DeleCancelBtn deleCancelBtn;

        /// <summary>
        /// Set on TouchDown and cleared after every TouchLeave, so a touch counts as a press only
        /// if it began on the control.
        /// </summary>
        bool bTouchDown = false;

        #region 网络请求响应
        /// <summary>
        /// Handles clicks for both buttons and tells them apart by sender. Cancel notifies the
        /// owner and closes the overlay; OK checks that the server host answers before collection
        /// starts.
        /// </summary>
        private void btnOK_Click( object sender, RoutedEventArgs e )
        {
            if ( sender == btnCancel )
            {
                deleCancelBtn();
                bg.Close();
            }
            else if ( sender == btnOK )
            {
                // 判断是否能连通服务器,
                // 如果判断失败, 则直接显示错误提示
                var uri = new Uri(App.gIniConfig.sys.url);
                Console.WriteLine(uri.Host);
                // Reachability is checked before any state change; -1 means unreachable (a round
                // trip under 1 ms reads 0) and the container is told that the pull failed.
                var delay = ToolNetwork.CheckNetworkReachable(uri.Host);
                if (delay >= 0)
                {
                    // OK is disabled before the move to COLLECTING, so it cannot be pressed again
                    // for this collection.
                    lock (okLock)
                    {
                        btnOK.IsEnabled = false;
                        var st = stateMachine.NextState(STATUS.COLLECTING);

                        // OnCollecting is attached to the new state's DeleAction, and it swaps the
                        // prompt for the collecting indicator.
                        st.DeleAction += (State s) =>
                        {
                            OnCollecting(s);
                        };
                    }
                    return;
                }
                else
                {
                    // When the host is unreachable no state changes and OK stays enabled; the
                    // course window learns through CmdFromContainer that the pull failed.
                    var pack2Container = new CmdMessagePack(this.GetType(), typeof(WindowCourse), null, "PullFail"); // 拉取失败)
                    Messenger.Default.Send<CmdMessagePack>(pack2Container, "CmdFromContainer");
                }
            }

        }

        private void btnCancel_TouchDown( object sender, TouchEventArgs e )
        {
            bTouchDown = true;
        }

        /// <summary>
        /// Touch counterpart of btnOK_Click with the same branches, acted on only when the touch
        /// ends after a TouchDown on the control.
        /// </summary>
        private void btnCancel_TouchLeave( object sender, TouchEventArgs e )
        {
            if ( bTouchDown )
            {
                if ( sender == btnCancel )
                {
                    deleCancelBtn();
                    bg.Close();
                }
                else if ( sender == btnOK )
                {
                    var uri = new Uri(App.gIniConfig.sys.url);
                    Console.WriteLine(uri.Host);
                    var delay = ToolNetwork.CheckNetworkReachable(uri.Host);
                    if (delay >= 0)
                    {
                        lock (okLock)
                        {
                            btnOK.IsEnabled = false;
                            var st = stateMachine.NextState(STATUS.COLLECTING);

                            st.DeleAction += (State s) =>
                            {
                                OnCollecting(s);
                            };
                        }
                    }
                    else
                    {
                        var pack2Container = new CmdMessagePack(this.GetType(), typeof(WindowCourse), null, "PullFail"); // 拉取失败)
                        Messenger.Default.Send<CmdMessagePack>(pack2Container, "CmdFromContainer");
                    }
                }
            }
            bTouchDown = false;
        }
        #endregion
        
    }
}
