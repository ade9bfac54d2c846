/*
 * Platform dialogs. The pickers take the current value, optional bounds and a title, and return a
 * nullable value. ShowProgressDialog hands the caller two delegates, one taking a double.
 * ShowQuestion defaults to yes/no buttons without cancel.
 */
using System;
using System.Threading.Tasks;
using Selnotor.DataModels.DialogModels;

namespace Selnotor.DataModels.Services
{
    public interface IPlatformDialogService
    {
        Task<DateTime?> ShowDatePickerDialog(DateTime selectedDate, DateTime? startDate, DateTime? endDate, string title);

        Task<DateTime?> ShowTimePickerDialog(DateTime selectedTime, DateTime? startTime, DateTime? endTime, string title);

        void ShowProgressDialog(string message, Action<Action<double>, Action> progress);

        Task<NoteDialogResult> ShowNoteDialog(bool showRequiredError = false);

        Task<PlatformDialogAnswer> ShowQuestion(string title, string question, bool yesNo = true, bool cancel = false);

        Task ShowInformation(string title, string information);
    }
}
