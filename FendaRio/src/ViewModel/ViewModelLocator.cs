using CommonServiceLocator;
using GalaSoft.MvvmLight.Ioc;
using FendaRio.ZhuGe.Module;

namespace FendaRio.ViewModel
{
    /// <summary>
    /// This class contains static references to all the view models in the
    /// application and provides an entry point for the bindings.
    /// </summary>
    public class ViewModelLocator
    {
        /// <summary>
        /// Initializes a new instance of the ViewModelLocator class.
        /// </summary>
        public ViewModelLocator()
        {
            // This must run before any ServiceLocator lookup, or lookups have no provider.
            ServiceLocator.SetLocatorProvider(() => SimpleIoc.Default);

            // These registrations go into the static SimpleIoc.Default, so creating a second
            // locator registers the same types again in the same container.
            SimpleIoc.Default.Register<ZGMachineInfo>();
            SimpleIoc.Default.Register<ZGLogin>();
            SimpleIoc.Default.Register<ZGExercise>();
            SimpleIoc.Default.Register<ZGMainView>();

            SimpleIoc.Default.Register<ZGMediaResource>();
            SimpleIoc.Default.Register<ZGCourse>();
            SimpleIoc.Default.Register<NetControlViewModel>();
        }

        public static void Cleanup()
        {

        }

    }
}
