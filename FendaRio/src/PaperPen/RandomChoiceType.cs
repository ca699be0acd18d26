/*
 * Single or multiple choice mode for paper-pen random choice; singleChoice is 0 and multihoice is
 * 1.
 */
using System.Windows;
using System.Windows.Controls;
using FendaRio.Models;
using FendaRio.Common;
using System.Windows.Threading;
using GalaSoft.MvvmLight.Messaging;
using System.Windows.Controls.Primitives;

using FendaRio.Protocol;
using FendaRio.views;
using FendaRio.ViewModel;

namespace FendaRio.PaperPen
{
    public enum RandomChoiceType
    {
        singleChoice,
        multihoice
    }
}
