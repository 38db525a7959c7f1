/*
 * Passes settings from the result list to the search form: the reload callback, an optional locked
 * field with its object, and an acceptance flag.
 */
using Contacts.BusinessLayer.Model;
using System;
using System.Collections.Generic;

namespace Contacts.ApplicationLayer.ViewModels.Calendar
{
    public class SearchFormSettingsArgs
    {
        public Action<DateTime, DateTime, List<Predicate<SchedulerActivity>>> ReloadActivityListAction;
        public string HardwiredSearchField;
        public object HardwiredObject;
        public bool FormIsAccepted = false;
    }
}
