/*
 * Exposes two lazily built commands for the login view. One is a parameterless mouse-down command
 * and the other is a string-taking focus command. Each forwards to a private handler.
 */
using System.Windows;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;


namespace FendaRio.ViewModel
{
    public class LoginViewModel : ViewModelBase
    {
        public LoginViewModel()
        {
            if (IsInDesignMode)
            {

            }
            else
            {

            }

        }

        private RelayCommand _OnMouseDown;
        public RelayCommand OnMouseDown
        {
            get
            {

                // Built on first read and cached, so every binding that reads the property gets
                // the same command instance.
                if (null == _OnMouseDown)
                    _OnMouseDown = new RelayCommand(() => ShowTxt());
                return _OnMouseDown;
            }
        }

        private void ShowTxt()
        {

        }

        private RelayCommand<string> _OnGotFocus;
        public RelayCommand<string> OnGotFocus
        {
            get
            {

                // The command parameter passed by the binding becomes strName for ShowKeyBoard.
                if (null == _OnGotFocus)
                    _OnGotFocus = new RelayCommand<string>((strName) => ShowKeyBoard(strName));
                return _OnGotFocus;
            }
        }
        private void ShowKeyBoard(string strName)
        {

        }
    }
}
