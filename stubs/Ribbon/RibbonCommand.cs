// Stand-in for the ribbon control library's commands, which are not served by any package
// registry: a command runs the handler the client shell gave it.
using System;

namespace ActiproSoftware.Windows.Controls.Ribbon.Input
{
    public class RibbonCommand
    {
        readonly Action<object> m_Handler;

        public RibbonCommand(Action<object> handler)
        {
            m_Handler = handler;
        }

        /// <summary>
        /// Runs the command with its parameter; the target is the element it is raised on.
        /// </summary>
        public void Execute(object parameter, object target)
        {
            m_Handler(parameter);
        }
    }

    public class ObjectValueCommandParameter
    {
        public object Value { get; set; }

        public bool PreviewValue { get; set; }
    }
}
