/*
 * A TimePickerDialog whose minutes move in steps of interval. The base picker is given the step
 * index minute / interval, and OnAttachedToWindow finds the internal minute NumberPicker by
 * reflection and relabels its values as 0, interval, 2×interval and so on. When that fails it
 * turns the index back into minutes and sets interval to 1, so UpdateTime and OnClick then work in
 * plain minutes.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Widget;
using Java.Lang;
using Java.Lang.Reflect;
using Object = Java.Lang.Object;
using Math = System.Math;

namespace Selnotor.Client.Android.Dialogs
{
    /// <summary>
    /// interval should divide 60 evenly: 15 gives indexes 0 to 3 shown as 0, 15, 30 and 45, while 0
    /// throws DivideByZeroException in the constructor.
    /// </summary>
    public sealed class IntervalTimePickerDialog : TimePickerDialog
    {
        #region Fields
        /// <summary>
        /// Not readonly, because OnAttachedToWindow can reset it to 1.
        /// </summary>
        private int interval;
        private readonly EventHandler<TimeSetEventArgs> callBack;
        private TimePicker mTimePicker;
        #endregion

        #region Construction

        /// <summary>
        /// The minute is rounded down to a step: 50 with interval 15 gives index 3, shown as 45.
        /// </summary>
        public IntervalTimePickerDialog(Context context,
            EventHandler<TimeSetEventArgs> callBack,
            int hourOfDay, int minute, bool is24HourView, int interval)
            : base(context, callBack, hourOfDay, minute / interval, is24HourView)
        {
            this.interval = interval;
            this.callBack = callBack;
        }

        public IntervalTimePickerDialog(Context context,
            [global::Android.Runtime.GeneratedEnum] int theme,
            EventHandler<TimeSetEventArgs> callBack,
            int hourOfDay, int minute, bool is24HourView, int interval)
            : base(context, theme, callBack, hourOfDay, minute / interval, is24HourView)
        {
            this.interval = interval;
            this.callBack = callBack;
        }

        #endregion

        #region TimePickerDialog Members

        /// <summary>
        /// Like the constructor, stores the minute as a step index. mTimePicker is set only in
        /// OnAttachedToWindow; without it the base dialog's picker takes the time.
        /// </summary>
        public override void UpdateTime(int hourOfDay, int minuteOfHour)
        {
            if (mTimePicker == null)
            {
                base.UpdateTime(hourOfDay, minuteOfHour / interval);
                return;
            }

            // From API 23 the picker has int Hour and Minute; older versions take boxed Java
            // Integers through CurrentHour and CurrentMinute.
            if (Build.VERSION.SdkInt >= BuildVersionCodes.M)
            {
                mTimePicker.Hour = hourOfDay;
                mTimePicker.Minute = minuteOfHour / interval;
            }
            else
            {
                mTimePicker.CurrentHour = Integer.ValueOf(hourOfDay);
                mTimePicker.CurrentMinute = Integer.ValueOf(minuteOfHour / interval);
            }
        }

        /// <summary>
        /// The positive button reports here, mapping the index back: index 3 times 15 gives 45.
        /// Without mTimePicker the base dialog reports its picker's time.
        /// </summary>
        public override void OnClick(IDialogInterface dialog, int which)
        {
            if (mTimePicker == null)
            {
                base.OnClick(dialog, which);
                return;
            }

            switch (which)
            {
                // Negative cancels the dialog; any other button, such as neutral, does nothing.
                case (int)DialogButtonType.Negative:
                    Cancel();
                    break;
                case (int)DialogButtonType.Positive:
                    callBack?.Invoke(this, new TimeSetEventArgs(mTimePicker.Hour, mTimePicker.Minute * interval));
                    break;
            }
        }

        public override void OnAttachedToWindow()
        {
            base.OnAttachedToWindow();
            var limited = false;
            try
            {
                // Reads the internal Android resource ids for the picker and its minute wheel by
                // reflection. Any failure goes to the empty catch and leaves limited false.
                Class classForid = Class.ForName("com.android.internal.R$id");
                Field timePickerField = classForid.GetField("timePicker");
                mTimePicker = (TimePicker)FindViewById(timePickerField.GetInt(null));

                Field minuteField = classForid.GetField("minute");
                int mMinuteSpinnerId = minuteField.GetInt(null);

                global::Android.Views.View mMinuteSpinner = mTimePicker.FindViewById(mMinuteSpinnerId);
                List<string> displayedValues = new List<string>();
                // Interval 15 gives the labels "0", "15", "30" and "45", with no zero padding.
                for (var i = 0; i < 60; i += interval)
                {
                    displayedValues.Add(string.Format("{0:D}", i));
                }

                if (mMinuteSpinner != null)
                {
                    var mMinuteSpinnerNum = (NumberPicker)mTimePicker.FindViewById(mMinuteSpinnerId);
                    mMinuteSpinnerNum.MinValue = 0;
                    // Interval 15 gives a maximum of 3, so the four labels match the indexes 0 to
                    // 3.
                    mMinuteSpinnerNum.MaxValue = 60 / interval - 1;
                    mMinuteSpinnerNum.SetDisplayedValues(displayedValues.ToArray());
                    limited = true;
                }
                else
                {
                    // No minute spinner means the picker uses a clock-style layout, so limited
                    // stays false.
                    Field mRadialField = classForid.GetField("radial_picker");
                }
            }
            catch (System.Exception)
            {
            }

            // Without a limited minute wheel (clock mode, or internal ids that cannot be read) the
            // picker keeps plain minutes, so its step index turns back into minutes.
            if (!limited && interval != 1)
            {
                // Index 3 with interval 15 becomes 45.
                if (mTimePicker != null)
                    mTimePicker.Minute *= interval;
                interval = 1;
            }
        }
        #endregion
    }
}
