// Stand-in for DevExpress MVVM (not served here): an event-to-command binding without WPF.
using System.Windows.Input;

namespace DevExpress.Mvvm.UI
{
    public class EventToCommand
    {
        /// <summary>The event of the bound element that runs the command.</summary>
        public string EventName { get; set; }

        public ICommand Command { get; set; }

        protected virtual void Invoke(object sender, object eventArgs)
        {
            if (Command != null && Command.CanExecute(eventArgs))
            {
                Command.Execute(eventArgs);
            }
        }
    }
}
