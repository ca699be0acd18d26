/*
 * Declares a view model with only an empty constructor.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;


namespace FendaRio.ViewModel
{
    public class MainViewModel : ViewModelBase
    {

        public MainViewModel()
        {



        }
    }
}
