/*
 * Keeps Android widget, collection, command and MvvmCross members referenced from compiled code by
 * touching them inside methods. MvvmCross bindings reach these events, properties and constructors
 * by reflection, so a static reference keeps each one in the linked app. Each Include method takes
 * one type and subscribes to its events, reads and writes its properties, or calls its
 * constructors. What the lambdas do when they run matters less than the fact that they reference
 * both the getter and the setter.
 */
using System.Collections.Specialized;
using System.ComponentModel;
using System.Windows.Input;
using Android.App;
using Android.Text;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using MvvmCross.Binding.BindingContext;
using MvvmCross.IoC;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using MvvmCross.Views;

namespace Selnotor.Client.Android
{
    /// <summary>
    ///     This is not used for anything, it's only to make the xamarin linker see the code
    /// </summary>
    public class LinkerPleaseInclude
    {
        /// <summary>
        /// Subscribing to Click and both reading and assigning Text references the event and both
        /// Text accessors.
        /// </summary>
        public void Include(Button button)
        {
            button.Click += (s, e) => button.Text = button.Text ?? "";
        }

        public void Include(CheckBox checkBox)
        {
            checkBox.CheckedChange += (sender, args) => checkBox.Checked = !checkBox.Checked;
        }

        public void Include(Switch @switch)
        {
            @switch.CheckedChange += (sender, args) => @switch.Checked = !@switch.Checked;
        }

        /// <summary>
        /// The base view's Click event and ContentDescription property are referenced here, apart
        /// from any subclass.
        /// </summary>
        public void Include(global::Android.Views.View view)
        {
            view.Click += (s, e) => view.ContentDescription = view.ContentDescription ?? "";
        }

        /// <summary>
        /// Hint is read and assigned outside any handler, so both of its accessors are referenced
        /// as soon as the method runs.
        /// </summary>
        public void Include(TextView text)
        {
            text.AfterTextChanged += (sender, args) => text.Text = text.Text ?? "";
            text.Hint = text.Hint ?? "";
        }

        /// <summary>
        /// The same members are referenced again through the CheckedTextView type.
        /// </summary>
        public void Include(CheckedTextView text)
        {
            text.AfterTextChanged += (sender, args) => text.Text = text.Text ?? "";
            text.Hint = text.Hint ?? "";
        }

        public void Include(CompoundButton cb)
        {
            cb.CheckedChange += (sender, args) => cb.Checked = !cb.Checked;
        }

        public void Include(SeekBar sb)
        {
            sb.ProgressChanged += (sender, args) => sb.Progress = sb.Progress + 1;
        }

        public void Include(RadioGroup radioGroup)
        {
            radioGroup.CheckedChange += (sender, args) => radioGroup.Check(args.CheckedId);
        }

        public void Include(RadioButton radioButton)
        {
            radioButton.CheckedChange += (sender, args) => radioButton.Checked = args.IsChecked;
        }

        public void Include(RatingBar ratingBar)
        {
            ratingBar.RatingBarChange += (sender, args) => ratingBar.Rating = 0 + ratingBar.Rating;
        }

        public void Include(Activity act)
        {
            act.Title = act.Title ?? "";
        }

        /// <summary>
        /// The interpolated string reads every property of the collection-change event args, so
        /// each getter is referenced; the string itself is discarded.
        /// </summary>
        public void Include(INotifyCollectionChanged changed)
        {
            changed.CollectionChanged += (s, e) =>
            {
                var what = $"{e.Action}{e.NewItems}{e.NewStartingIndex}{e.OldItems}{e.OldStartingIndex}";
            };
        }

        /// <summary>
        /// CanExecuteChanged, CanExecute and Execute are all referenced by this one handler.
        /// </summary>
        public void Include(ICommand command)
        {
            command.CanExecuteChanged += (s, e) =>
            {
                if (command.CanExecute(null)) command.Execute(null);
            };
        }

        /// <summary>
        /// Assigning a new instance references the parameterless constructor; the new object is not
        /// visible to the caller.
        /// </summary>
        public void Include(MvxPropertyInjector injector)
        {
            injector = new MvxPropertyInjector();
        }

        public void Include(INotifyPropertyChanged changed)
        {
            changed.PropertyChanged += (sender, e) =>
            {
                var propertyName = e.PropertyName;
            };
        }

        /// <summary>
        /// Dispose and the parameterless constructor are referenced, and the using block disposes
        /// the new instance again.
        /// </summary>
        public void Include(MvxTaskBasedBindingContext context)
        {
            context.Dispose();
            using (context = new MvxTaskBasedBindingContext())
            {
            }
        }

        /// <summary>
        /// References the navigation service constructor that takes these three dependencies.
        /// </summary>
        public void Include(MvxNavigationService service, IMvxViewModelLoader viewModelLoader,
            IMvxViewDispatcher viewDispatcher, IMvxIoCProvider iocProvider)
        {
            service = new MvxNavigationService(viewModelLoader, viewDispatcher, iocProvider);
        }

        /// <summary>
        /// Covers the item view's click and long-click events, and the list's ItemsSource setter
        /// and Click event.
        /// </summary>
        public void Include(RecyclerView.ViewHolder vh, MvvmCross.DroidX.RecyclerView.MvxRecyclerView list)
        {
            vh.ItemView.Click += (sender, args) => { };
            vh.ItemView.LongClick += (sender, args) => { };
            list.ItemsSource = null;
            list.Click += (sender, args) => { };
        }
    }
}
