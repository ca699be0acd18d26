/*
 * Single-method contract for an action taking no arguments and returning nothing.
 */
using System;

namespace FendaRio.views.EndClass
{
    public interface InterfaceAction
    {
        void Action();
    }
}
