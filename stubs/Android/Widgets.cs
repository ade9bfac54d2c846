// Stand-in for Mono.Android's Android.Widget and Android.Text: the widgets the app's layouts and code
// use, keeping their values and raising their change events, and toasts kept for the host to show.
using System;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Text;
using Android.Util;
using Android.Views;

namespace Android.Text
{
    public sealed class TextChangedEventArgs : EventArgs
    {
        public TextChangedEventArgs(string text) => Text = text;
        public string Text { get; }
    }

    public sealed class AfterTextChangedEventArgs : EventArgs
    {
    }
}

namespace Android.Widget
{
    public enum ToastLength
    {
        Short = 0,
        Long = 1
    }

    public sealed class Toast : Java.Lang.Object
    {
        private Toast(string text, ToastLength duration)
        {
            Text = text;
            Duration = duration;
        }

        public string Text { get; }
        public ToastLength Duration { get; }

        public static Toast MakeText(Context context, string text, ToastLength duration) => new Toast(text, duration);

        /// <summary>
        /// The text is only added to the host's toast list: nothing is drawn, and Duration has no
        /// effect.
        /// </summary>
        public void Show() => Host.Add(Host.Toasts, Text);
    }

    [Register("android/widget/TextView")]
    public class TextView : View
    {
        private string text = string.Empty;

        public TextView(Context context, IAttributeSet attrs = null) : base(context, attrs)
        {
            if (attrs == null) return;
            text = context.Resources.ResolveText(attrs.GetAttributeValue(Resources.AndroidNamespace, "text")) ?? string.Empty;
            Hint = context.Resources.ResolveText(attrs.GetAttributeValue(Resources.AndroidNamespace, "hint"));
        }

        public TextView(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer)
        {
        }

        /// <summary>Setting a different text raises TextChanged and AfterTextChanged, as typing does.</summary>
        public string Text
        {
            get => text;
            set
            {
                value ??= string.Empty;
                // Setting the text it already holds raises no events here, while Android's setText
                // notifies text watchers even then.
                if (value == text) return;
                text = value;
                TextChanged?.Invoke(this, new TextChangedEventArgs(value));
                AfterTextChanged?.Invoke(this, new AfterTextChangedEventArgs());
            }
        }

        public string Hint { get; set; }
        public GravityFlags Gravity { get; set; }

        public event EventHandler<TextChangedEventArgs> TextChanged;
        public event EventHandler<AfterTextChangedEventArgs> AfterTextChanged;

        /// <summary>
        /// Empty: the color is dropped here, unlike Android, which draws the text in it.
        /// </summary>
        public void SetTextColor(Color color)
        {
        }

        public void SetTypeface(Typeface typeface, TypefaceStyle style)
        {
        }
    }

    [Register("android/widget/EditText")]
    public class EditText : TextView
    {
        public EditText(Context context, IAttributeSet attrs = null) : base(context, attrs)
        {
        }
    }

    [Register("android/widget/Button")]
    public class Button : TextView
    {
        public Button(Context context, IAttributeSet attrs = null) : base(context, attrs)
        {
        }
    }

    public class CheckedTextView : TextView
    {
        public CheckedTextView(Context context, IAttributeSet attrs = null) : base(context, attrs)
        {
        }
    }

    public class CompoundButton : Button
    {
        private bool isChecked;

        public CompoundButton(Context context, IAttributeSet attrs = null) : base(context, attrs)
        {
            isChecked = attrs?.GetAttributeValue(Resources.AndroidNamespace, "checked") == "true";
        }

        public bool Checked
        {
            get => isChecked;
            set
            {
                if (value == isChecked) return;
                isChecked = value;
                CheckedChange?.Invoke(this, new CheckedChangeEventArgs(value));
            }
        }

        public event EventHandler<CheckedChangeEventArgs> CheckedChange;

        /// <summary>A tap toggles the button.</summary>
        public override bool PerformClick()
        {
            if (Enabled) Checked = !Checked;
            return base.PerformClick();
        }

        public sealed class CheckedChangeEventArgs : EventArgs
        {
            public CheckedChangeEventArgs(bool isChecked) => IsChecked = isChecked;
            public bool IsChecked { get; }
        }
    }

    public class CheckBox : CompoundButton
    {
        public CheckBox(Context context, IAttributeSet attrs = null) : base(context, attrs)
        {
        }
    }

    public class Switch : CompoundButton
    {
        public Switch(Context context, IAttributeSet attrs = null) : base(context, attrs)
        {
        }
    }

    public class RadioButton : CompoundButton
    {
        public RadioButton(Context context, IAttributeSet attrs = null) : base(context, attrs)
        {
        }
    }

    public class ImageView : View
    {
        public ImageView(Context context, IAttributeSet attrs = null) : base(context, attrs)
        {
            var src = attrs == null ? 0 : context.Resources.ResolveId(attrs.GetAttributeValue(Resources.AndroidNamespace, "src"));
            if (src != 0) Drawable = context.Resources.GetDrawable(src);
        }

        public ImageView(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer)
        {
        }

        public Drawable Drawable { get; private set; }
        public Bitmap Bitmap { get; private set; }

        /// <summary>
        /// Keeps the bitmap apart and leaves Drawable unchanged, where Android's SetImageBitmap
        /// replaces the view's drawable.
        /// </summary>
        public void SetImageBitmap(Bitmap bitmap) => Bitmap = bitmap;

        public void SetColorFilter(Color color)
        {
        }
    }

    public class ImageButton : ImageView
    {
        public ImageButton(Context context, IAttributeSet attrs = null) : base(context, attrs)
        {
        }
    }

    public class ProgressBar : View
    {
        public ProgressBar(Context context, IAttributeSet attrs = null) : base(context, attrs)
        {
        }

        public int Progress { get; set; }
        public int Max { get; set; } = 100;
        public bool Indeterminate { get; set; }
    }

    public class SeekBar : ProgressBar
    {
        public SeekBar(Context context, IAttributeSet attrs = null) : base(context, attrs)
        {
        }

        public new int Progress
        {
            get => base.Progress;
            set
            {
                // The value is stored unclamped and ProgressChanged is raised on every set, even
                // an unchanged one; Android keeps progress within its range and reports only a
                // change.
                base.Progress = value;
                ProgressChanged?.Invoke(this, new ProgressChangedEventArgs(value));
            }
        }

        public event EventHandler<ProgressChangedEventArgs> ProgressChanged;

        public sealed class ProgressChangedEventArgs : EventArgs
        {
            public ProgressChangedEventArgs(int progress) => Progress = progress;
            public int Progress { get; }
        }
    }

    public class RatingBar : ProgressBar
    {
        private float rating;

        public RatingBar(Context context, IAttributeSet attrs = null) : base(context, attrs)
        {
        }

        public float Rating
        {
            get => rating;
            set
            {
                rating = value;
                RatingBarChange?.Invoke(this, EventArgs.Empty);
            }
        }

        public event EventHandler RatingBarChange;
    }

    public class LinearLayout : ViewGroup
    {
        public LinearLayout(Context context, IAttributeSet attrs = null) : base(context, attrs)
        {
        }
    }

    public class FrameLayout : ViewGroup
    {
        public FrameLayout(Context context, IAttributeSet attrs = null) : base(context, attrs)
        {
        }

        public FrameLayout(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer)
        {
        }
    }

    public class ScrollView : FrameLayout
    {
        public ScrollView(Context context, IAttributeSet attrs = null) : base(context, attrs)
        {
        }
    }

    public class RadioGroup : LinearLayout
    {
        public RadioGroup(Context context, IAttributeSet attrs = null) : base(context, attrs)
        {
        }

        public event EventHandler<CheckedChangeEventArgs> CheckedChange;

        public void Check(int id)
        {
            // Only raises the event: no RadioButton is checked or unchecked, unlike Android, which
            // checks the button with that id and clears the others.
            CheckedChange?.Invoke(this, new CheckedChangeEventArgs(id));
        }

        public sealed class CheckedChangeEventArgs : EventArgs
        {
            public CheckedChangeEventArgs(int checkedId) => CheckedId = checkedId;
            public int CheckedId { get; }
        }
    }

    /// <summary>A list of item views; a tap on an item raises ItemClick with its position.</summary>
    public abstract class AdapterView : ViewGroup
    {
        protected AdapterView(Context context, IAttributeSet attrs = null) : base(context, attrs)
        {
        }

        protected AdapterView(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer)
        {
        }

        public event EventHandler<ItemClickEventArgs> ItemClick;

        public virtual bool PerformItemClick(int position)
        {
            // The id passed is the position, where Android's PerformItemClick takes the id from
            // its caller.
            ItemClick?.Invoke(this, new ItemClickEventArgs(this, GetChildAt(position), position, position));
            return ItemClick != null;
        }

        public sealed class ItemClickEventArgs : EventArgs
        {
            public ItemClickEventArgs(AdapterView parent, View view, int position, long id)
            {
                Parent = parent;
                View = view;
                Position = position;
                Id = id;
            }

            public AdapterView Parent { get; }
            public View View { get; }
            public int Position { get; }
            public long Id { get; }
        }
    }

    public class ListView : AdapterView
    {
        public ListView(Context context, IAttributeSet attrs = null) : base(context, attrs)
        {
        }

        public ListView(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer)
        {
        }
    }

    public class GridView : AdapterView
    {
        public GridView(Context context, IAttributeSet attrs = null) : base(context, attrs)
        {
        }

        public GridView(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer)
        {
        }
    }

    public class Spinner : AdapterView
    {
        public Spinner(Context context, IAttributeSet attrs = null) : base(context, attrs)
        {
        }
    }

    public class DatePicker : FrameLayout
    {
        public DatePicker(Context context, IAttributeSet attrs = null) : base(context, attrs)
        {
        }

        public int Year { get; private set; }
        public int Month { get; private set; }
        public int DayOfMonth { get; private set; }

        public void UpdateDate(int year, int month, int dayOfMonth)
        {
            Year = year;
            Month = month;
            DayOfMonth = dayOfMonth;
        }
    }

    public class TimePicker : FrameLayout
    {
        public TimePicker(Context context, IAttributeSet attrs = null) : base(context, attrs)
        {
        }

        public int Hour { get; set; }
        public int Minute { get; set; }

        public Java.Lang.Integer CurrentHour
        {
            get => new Java.Lang.Integer(Hour);
            set => Hour = value;
        }

        public Java.Lang.Integer CurrentMinute
        {
            get => new Java.Lang.Integer(Minute);
            set => Minute = value;
        }
    }

    public class NumberPicker : LinearLayout
    {
        public NumberPicker(Context context, IAttributeSet attrs = null) : base(context, attrs)
        {
        }

        public int MinValue { get; set; }
        public int MaxValue { get; set; }
        /// <summary>
        /// Not kept within MinValue and MaxValue, as Android's NumberPicker keeps it.
        /// </summary>
        public int Value { get; set; }
        public void SetDisplayedValues(string[] values)
        {
        }
    }
}
