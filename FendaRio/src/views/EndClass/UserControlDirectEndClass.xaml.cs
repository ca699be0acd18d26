/*
 * A two-button confirm dialog that reports the user's choice as a BTN_TYPE through deleClickBtn,
 * for both mouse clicks and touch. OK disables itself before reporting, so it reports once until
 * the owner enables btnOK again.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using GalaSoft.MvvmLight.Messaging;
using FendaRio.Common;

namespace FendaRio.views.EndClass
{
    public partial class UserControlDirectEndClass : UserControl, InterfaceAction
    {
        public enum BTN_TYPE
        {
            OK,
            CANCEL
        }

        /// <summary>
        /// Static, so one lock is shared by every instance of this dialog.
        /// </summary>
        static  private object okLock = new object();
        public delegate void DeleClickBtn( BTN_TYPE type );
        public DeleClickBtn deleClickBtn;

        bool bTouchDown = false;

        public UserControlDirectEndClass( )
        {
            InitializeComponent();
        }

        private void handwriteControl_MouseLeftButtonDown( object sender, MouseButtonEventArgs e )
        {
            e.Handled = true;
        }

        public void Action( )
        {
            Tool.WindowShiver( this, this.Width / 2, this.Height / 2 );
        }

        /// <summary>
        /// Serves both buttons and tells them apart by sender. When deleClickBtn is not set,
        /// pressing OK only disables it and pressing Cancel does nothing.
        /// </summary>
        private void btnOK_Click( object sender, RoutedEventArgs e )
        {
            if ( sender == btnCancel )
            {
                if ( deleClickBtn != null ) deleClickBtn( BTN_TYPE.CANCEL );
            }
            else if ( sender == btnOK )
            {
                lock( okLock )
                {
                    btnOK.IsEnabled = false;
                    if ( deleClickBtn != null ) deleClickBtn( BTN_TYPE.OK );
                }
            }
        }

        private void btnOK_TouchDown( object sender, TouchEventArgs e )
        {
            bTouchDown = true;
        }

        /// <summary>
        /// Acts only when a TouchDown has set bTouchDown first; the flag is cleared on every leave.
        /// </summary>
        private void btnOK_TouchLeave( object sender, TouchEventArgs e )
        {
            if ( bTouchDown )
            {
                if ( sender == btnCancel )
                {
                    if ( deleClickBtn != null ) deleClickBtn( BTN_TYPE.CANCEL );
                }
                else if ( sender == btnOK )
                {
                    lock ( okLock )
                    {
                        btnOK.IsEnabled = false;
                        if ( deleClickBtn != null ) deleClickBtn( BTN_TYPE.OK );
                    }
                }
            }
            bTouchDown = false;
        }
    }
}
