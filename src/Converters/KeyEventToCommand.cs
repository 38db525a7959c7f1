/*
 * When a PreviewKeyDown event carries the configured Key (Return by default), invokes the bound
 * command and then marks the event handled; other keys and non-key events are ignored.
 */
using System.Windows.Input;

using DevExpress.Mvvm.UI;

namespace Contacts.ApplicationLayer.Converters
{
    public class KeyEventToCommand : EventToCommand
    {
        public Key Key { get; set; }

        public KeyEventToCommand()
        {
            EventName = "PreviewKeyDown";
            Key = Key.Return;
        }

        protected override void Invoke(object sender, object eventArgs)
        {
            if (!(eventArgs is KeyEventArgs keyEventArgs))
                return;

            if (keyEventArgs.Key == Key)
            {
                base.Invoke(sender, eventArgs);
                keyEventArgs.Handled = true;
            }
        }
    }
}
