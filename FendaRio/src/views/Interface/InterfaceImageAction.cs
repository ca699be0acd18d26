/*
 * Contract for a type that supplies its content as a WPF BitmapSource.
 */
using System.Windows.Media.Imaging;

namespace FendaRio.views.Interface
{
    public interface InterfaceImageAction
    {
        BitmapSource GetImage();
    }
}
