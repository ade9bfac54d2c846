/*
 * Shows Android dialogs on the current top activity and turns each into an awaitable result for
 * shared code: date, time, progress, note entry, question and information. Each dialog is built on
 * the UI thread, and the caller then waits for it to close. The waiting is done either by a pool
 * thread that sleeps on a flag or by an await on Task.Delay that checks IsShowing every 100 ms.
 * Cancel, dismiss and button handlers set local variables that the waiting code reads once the
 * dialog has gone. Most methods first hide the soft keyboard through the injected tasks service.
 * The progress dialog instead hands the caller callbacks for reporting progress and for closing.
 */
using System;
using System.Globalization;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Google.Android.Material.TextField;
using MvvmCross;
using MvvmCross.Exceptions;
using MvvmCross.Platforms.Android;
using Selnotor.Client.Android.Utils;
using Selnotor.DataModels.DialogModels;
using Selnotor.DataModels.Services;

namespace Selnotor.Client.Android.Services
{
    public sealed class PlatformDialogService : IPlatformDialogService
    {
        /// <summary>
        /// Listener that DatePickerDialog calls when a date is set; it holds the date until the
        /// awaiting method reads it. It derives from Java.Lang.Object so that it can be passed to
        /// the Java dialog as a listener, and its DateTime stays default(DateTime) if OnDateSet
        /// never fires.
        /// </summary>
        private class DatePickerResult : Java.Lang.Object, DatePickerDialog.IOnDateSetListener
        {
            public DateTime DateTime { get; private set; }

            public void OnDateSet(global::Android.Widget.DatePicker view, int year, int monthOfYear, int dayOfMonth)
            {
                // Android months are zero-based, so picking March arrives as monthOfYear 2 and
                // becomes month 3.
                DateTime = new DateTime(year, monthOfYear + 1, dayOfMonth);
            }
        }

        /// <summary>
        /// Style resource applied to every dialog built in this class.
        /// </summary>
        private const int DialogTheme = Resource.Style.AppDialog;
        private readonly IMvxAndroidCurrentTopActivity currentTopActivity;
        private readonly IPlatformTasksService platformTasksService;

        public PlatformDialogService(IPlatformTasksService platformTasksService, IMvxAndroidCurrentTopActivity currentTopActivity)
        {
            this.platformTasksService = platformTasksService;
            this.currentTopActivity = currentTopActivity;
        }

        /// <summary>
        /// Returns null when the dialog is canceled; otherwise it returns the date delivered to
        /// datePickerResult.
        /// </summary>
        public async Task<DateTime?> ShowDatePickerDialog(DateTime selectedDate, DateTime? startDate, DateTime? endDate, string title)
        {
            this.platformTasksService.HideSoftKeyboard();

            bool isCanceled = false;
            var datePickerResult = new DatePickerResult();

            // The wait runs on a pool thread so that the sleeping loop below does not block the UI
            // thread, which must stay free to show the dialog and raise its events.
            await Task.Run(() =>
            {
                DatePickerDialog dialog;
                bool isShowingDialog = true;

                this.currentTopActivity.Activity.RunOnUiThread(() =>
                {
                    // Month - 1 converts back to the picker's zero-based month, so March (3) is
                    // passed as 2.
                    dialog = new DatePickerDialog(this.currentTopActivity.Activity, DialogTheme, datePickerResult, selectedDate.Year, selectedDate.Month - 1, selectedDate.Day);
                    // Back or an outside touch raises CancelEvent. Dismiss follows both a cancel
                    // and a set date, which is why only dismiss ends the loop.
                    dialog.CancelEvent += (sender, e) => isCanceled = true;
                    dialog.DismissEvent += (sender, e) => isShowingDialog = false;
                    dialog.Show();
                });

                // Checks every 100 ms until the dismiss handler clears the flag.
                while (isShowingDialog)
                {
                    Thread.Sleep(TimeSpan.FromMilliseconds(100));
                }
            });

            if (isCanceled)
            {
                return null;
            }

            return datePickerResult.DateTime;
        }

        /// <summary>
        /// Keeps the date part of selectedTime and replaces only the time of day. If the dialog
        /// closes without a cancel and without a time being set, selectedTime comes back unchanged.
        /// </summary>
        public async Task<DateTime?> ShowTimePickerDialog(DateTime selectedTime, DateTime? startTime, DateTime? endTime, string title)
        {
            this.platformTasksService.HideSoftKeyboard();

            DateTime resultDate = selectedTime;
            bool isCanceled = false;

            await Task.Run(() =>
            {
                TimePickerDialog dialog;

                bool isShowingDialog = true;
                this.currentTopActivity.Activity.RunOnUiThread(() =>
                {
                    // The picker uses a 24-hour clock when AndroidUtils reports that the current
                    // UI culture formats times that way.
                    var is24Hours = AndroidUtils.Is24HourTimeCulture(CultureInfo.CurrentUICulture);

                    dialog = new TimePickerDialog(this.currentTopActivity.Activity, DialogTheme, (sender, e) =>
                    {
                        // Starting from 09:45:30, picking 14:05 gives 14:05:00 on the same day, so
                        // the original seconds are dropped.
                        resultDate = selectedTime.Date.AddHours(e.HourOfDay).AddMinutes(e.Minute);
                    }, selectedTime.Hour, selectedTime.Minute, is24Hours);

                    dialog.CancelEvent += (sender, e) => isCanceled = true;
                    dialog.DismissEvent += (sender, e) => isShowingDialog = false;
                    dialog.Show();
                });

                while (isShowingDialog)
                {
                    Thread.Sleep(TimeSpan.FromMilliseconds(100));
                }
            });

            if (isCanceled)
            {
                return null;
            }

            return resultDate;
        }


        /// <summary>
        /// Runs synchronously and calls progress with two callbacks: one reports a fraction from 0
        /// to 1, the other closes the dialog. When there is no activity, both callbacks are empty,
        /// so the work still runs with no UI.
        /// </summary>
        public void ShowProgressDialog(string message, Action<Action<double>, Action> progress)
        {
            ProgressDialog mDialog = null;
            var closed = false;
            if (this.currentTopActivity?.Activity == null)
            {
                progress.Invoke((d) =>
                {
                }, () =>
                {
                });

                return;
            }

            this.currentTopActivity?.Activity.RunOnUiThread(() =>
            {
                mDialog = new ProgressDialog(this.currentTopActivity.Activity, DialogTheme);
                mDialog.SetMessage(this.currentTopActivity.Activity.GetStringByName<PlatformDialogService>(message));
                mDialog.SetCancelable(false);
                // The dialog stays indeterminate until the first report arrives; Max 100 matches
                // the percent scale used by the report callback.
                mDialog.Indeterminate = true;
                mDialog.Max = 100;
                // A close that came before this ran keeps the dialog from showing.
                if (!closed)
                    mDialog.Show();
            });

            // The callbacks run at once, before the UI thread has created mDialog, so early
            // reports can find it null and do nothing; an early close marks the dialog closed.
            progress.Invoke((d) =>
            {
                this.currentTopActivity.Activity?.RunOnUiThread(() =>
                {
                    if (mDialog == null)
                        return;

                    mDialog.Indeterminate = false;
                    // The fraction is scaled and truncated, so 0.456 shows as 45.
                    mDialog.Progress = (int)(d * 100);
                });
            }, () =>
            {
                // closed is set before the null check, so a dialog that the UI thread has not
                // created yet will not be shown later.
                closed = true;
                if (mDialog == null)
                {
                    return;
                }

                // With no activity to post to, the dialog is dismissed directly on the calling
                // thread.
                if (this.currentTopActivity?.Activity == null)
                {
                    mDialog?.Dismiss();
                    return;
                }

                this.currentTopActivity?.Activity.RunOnUiThread(() =>
                {
                    mDialog?.Dismiss();
                });
            });
        }

        /// <summary>
        /// Inflates views and shows the dialog on the calling thread, so the caller must be on the
        /// UI thread. The await on Task.Delay lets that thread keep handling input while it waits.
        /// </summary>
        public async Task<NoteDialogResult> ShowNoteDialog(bool showRequiredError = false)
        {
            this.platformTasksService.HideSoftKeyboard();

            var activity = this.currentTopActivity.Activity;
            if (activity == null)
            {
                throw new MvxException("Cannot get current top activity");
            }

            // Inflated without a parent; the layout supplies the text_box and text_box_layout
            // views used below.
            var view = activity.LayoutInflater.Inflate(Resource.Layout.dialog_note_layout, null);
            var textBox = view.FindViewById<TextInputEditText>(Resource.Id.text_box);

            // The required-field error appears at once and is re-evaluated after each edit; it
            // clears as soon as the text contains a non-whitespace character.
            if (showRequiredError)
            {
                var textBoxLayout = view.FindViewById<TextInputLayout>(Resource.Id.text_box_layout);
                textBoxLayout.Error = activity.GetString(Resource.String.error_requiredField);
                textBox.AfterTextChanged += (sender, args) =>
                {
                    textBoxLayout.Error = string.IsNullOrWhiteSpace(textBox.Text) ? activity.GetString(Resource.String.error_requiredField) : null;
                };
            }

            var builder = new AlertDialog.Builder(activity, DialogTheme);
            var cancelPressed = false;
            builder.SetTitle(activity.GetString(Resource.String.title_enterNote));
            builder.SetView(view);
            builder.SetNegativeButton(Resource.String.actionType_cancel, (s, a) => cancelPressed = true);
            // A positive button with a null listener still closes the dialog, and the result is
            // then read from the text box.
            builder.SetPositiveButton(Resource.String.actionType_ok, (IDialogInterfaceOnClickListener)null);
            var noteDialog = builder.Create();
            noteDialog.Show();

            while (noteDialog.IsShowing)
            {
                await Task.Delay(TimeSpan.FromMilliseconds(100));
            }

            noteDialog.Dispose();

            // Only the Cancel button yields a canceled result. Back or an outside touch falls
            // through and returns the text as typed.
            if (cancelPressed)
            {
                return new NoteDialogResult(true);
            }

            // The text is returned as typed, including empty or whitespace-only text.
            return new NoteDialogResult(textBox.Text);
        }

        /// <summary>
        /// Blocks a pool thread on an AutoResetEvent until the UI-thread dialog closes. Back or an
        /// outside touch leaves the answer as Canceled.
        /// </summary>
        public async Task<PlatformDialogAnswer> ShowQuestion(string title, string question, bool yesNo, bool cancel)
        {
            return await Task.Run(() =>
            {
                var waiter = new AutoResetEvent(false);

                this.platformTasksService.HideSoftKeyboard();

                var activity = this.currentTopActivity.Activity;
                if (activity == null)
                {
                    // Thrown inside Task.Run, so the caller sees it as a fault of the awaited
                    // task.
                    throw new MvxException("Cannot get current top activity");
                }

                // Remains Canceled if the dialog closes without any button that assigns another
                // answer.
                PlatformDialogAnswer result = PlatformDialogAnswer.Canceled;

                // RunOnUiThread takes an Action, so this async lambda runs as async void. Its
                // awaits let the UI thread keep working while it polls IsShowing.
                activity.RunOnUiThread(async () =>
                {
                    var builder = new AlertDialog.Builder(activity, DialogTheme);
                    builder.SetIconAttribute(Resource.Attribute.alertDialogIcon);
                    builder.SetTitle(activity.GetStringByName<PlatformDialogService>(title));
                    builder.SetMessage(activity.GetStringByName<PlatformDialogService>(question));

                    if (yesNo)
                    {
                        builder.SetPositiveButton(Resource.String.actionType_yes, (sender, args) => result = PlatformDialogAnswer.Yes);
                        builder.SetNegativeButton(Resource.String.actionType_no, (sender, args) => result = PlatformDialogAnswer.No);
                    }
                    else
                    {
                        builder.SetPositiveButton(Resource.String.actionType_ok, (sender, args) => result = PlatformDialogAnswer.Ok);
                    }

                    if (cancel)
                    {
                        // The neutral button assigns the same value as the default, so it behaves
                        // like Back.
                        builder.SetNeutralButton(Resource.String.actionType_cancel, (sender, args) => result = PlatformDialogAnswer.Canceled);
                    }

                    var dialog = builder.Create();
                    dialog.Show();
                    while (dialog.IsShowing)
                    {
                        await Task.Delay(TimeSpan.FromMilliseconds(100));
                    }
                    dialog.Dispose();

                    // Signaled only after the dialog is gone, so result is final when WaitOne
                    // returns.
                    waiter.Set();
                });

                waiter.WaitOne();

                return result;
            });
        }

        /// <summary>
        /// The returned task completes once the dialog is posted to the UI thread, not when the
        /// user closes it.
        /// </summary>
        public async Task ShowInformation(string title, string information)
        {
            this.platformTasksService.HideSoftKeyboard();

            var activity = this.currentTopActivity.Activity;
            if (activity == null)
            {
                throw new MvxException("Cannot get current top activity");
            }

            activity.RunOnUiThread(async () =>
            {
                var builder = new AlertDialog.Builder(activity, DialogTheme);
                builder.SetIconAttribute(Resource.Attribute.alertDialogIcon);
                builder.SetTitle(activity.GetStringByName<PlatformDialogService>(title));
                builder.SetMessage(activity.GetStringByName<PlatformDialogService>(information));
                // The empty handler just lets the OK button close the dialog.
                builder.SetPositiveButton(Resource.String.actionType_ok, (sender, args) => { });

                var dialog = builder.Create();
                dialog.Show();
                while (dialog.IsShowing)
                {
                    await Task.Delay(TimeSpan.FromMilliseconds(100));
                }
                dialog.Dispose();
            });
        }
    }
}
