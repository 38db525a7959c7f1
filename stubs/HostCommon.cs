// Stand-in for the host's common parts (Sage.PL.Common, Sage.PL.App, Sage.PL.Handel): the types the
// module uses, with in-memory implementations where the host hands the module a service.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Input;

namespace Sage.PL.Common.Interfaces.CardIndex
{
    public interface ICardIndexFeaturesSwitch
    {
        bool UseAlternativeView { get; }
    }

    public class CardIndexFeaturesSwitch : ICardIndexFeaturesSwitch
    {
        public bool UseAlternativeView { get; set; }
    }
}

namespace Sage.PL.Common.Interfaces
{
    public interface IShowMessage
    {
        void ShowError(string message);
    }

    /// <summary>No message box here: keeps the errors and writes them to stderr.</summary>
    public class ShowMessage : IShowMessage
    {
        public List<string> Errors { get; } = new List<string>();

        public void ShowError(string message)
        {
            Errors.Add(message);
            Console.Error.WriteLine(message);
        }
    }
}

namespace Sage.PL.Common.Wpf.ViewModel
{
    public class ViewModelBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}

namespace Sage.PL.App.Interfaces.Commands
{
    /// <summary>A command that a module hands to the host's toolbars, run with an argument of type T.</summary>
    public interface ICommandPlugin<T> : ICommand
    {
    }
}

namespace Sage.PL.Common.Application
{
    /// <summary>The host's working context (company, period); nothing of it is read here.</summary>
    public class WorkingContext
    {
    }
}

namespace Sage.PL.Handel.BusinessLayer.Entities
{
    /// <summary>A row of the host's STGuk table: a contractor that a user serves.</summary>
    public class STGuk
    {
        public int UserId { get; set; }
        public int? ContractorId { get; set; }
    }
}
