// Stand-in for MvvmCross data binding on Android (not served here): the "local:MvxBind" text of a
// layout (e.g. "Text Date(StartTime); Click SetDateCmd") read while the layout is inflated, fluent
// binding sets, target bindings for views (one-way to views, two-way where the view raises a change
// event, Click to commands), value converters by name, and the list views that inflate a bound item
// template for each item of their ItemsSource.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Windows.Input;
using Android.Content;
using Android.Content.Res;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using AndroidX.Preference;
using MvvmCross.Binding;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Binding.Bindings;
using MvvmCross.Binding.Bindings.Target;
using MvvmCross.Binding.Bindings.Target.Construction;
using MvvmCross.Converters;
using MvvmCross.DroidX.RecyclerView.ItemTemplates;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding.Views;
using MvvmCross.UI;

namespace MvvmCross.Binding
{
    /// <summary>
    /// Only OneWay and TwoWay exist here, and the mode a binding gets comes solely from its
    /// target's DefaultMode. MvvmCross also has Default, OneTime and OneWayToSource, and lets a
    /// binding text or fluent set choose the mode.
    /// </summary>
    public enum MvxBindingMode
    {
        OneWay,
        TwoWay
    }

    /// <summary>One binding of a MvxBind text: target property, source path, converter and its parameter.</summary>
    public sealed class MvxBindingDescription
    {
        public string TargetName { get; set; }
        public string SourcePath { get; set; }
        public string ConverterName { get; set; }
        public IMvxValueConverter Converter { get; set; }
        public object ConverterParameter { get; set; }

        /// <summary>Reads "Target Path; Target Converter(Path, 'parameter')"; "Target" alone binds the whole data context.</summary>
        public static IEnumerable<MvxBindingDescription> Parse(string text)
        {
            // Only the forms "Target Path" and "Target Converter(Path, parameter)" are read. The
            // MvvmCross binding parsers also take clauses such as Mode=..., Converter=...,
            // ConverterParameter=... and FallbackValue=..., which are not understood here. For
            // example, "Text Name, Mode=TwoWay" becomes the source path "Name, Mode=TwoWay". No
            // type has a property with that name, so the target is given null.
            foreach (var part in text.Split(';').Select(p => p.Trim()).Where(p => p.Length > 0))
            {
                var match = Regex.Match(part, @"^(\w+)\s*(.*)$");
                var description = new MvxBindingDescription { TargetName = match.Groups[1].Value };
                var source = match.Groups[2].Value.Trim();
                var call = Regex.Match(source, @"^(\w+)\((.*)\)$");
                if (call.Success)
                {
                    description.ConverterName = call.Groups[1].Value;
                    var args = call.Groups[2].Value.Split(new[] { ',' }, 2);
                    source = args[0].Trim();
                    if (args.Length > 1) description.ConverterParameter = Literal(args[1].Trim());
                }

                description.SourcePath = source == "." ? string.Empty : source;
                yield return description;
            }
        }

        private static object Literal(string text)
        {
            if (text.Length > 1 && (text[0] == '\'' || text[0] == '"')) return text.Substring(1, text.Length - 2);
            if (int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out var i)) return i;
            if (double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out var d)) return d;
            return bool.TryParse(text, out var b) ? b : text;
        }
    }
}

namespace MvvmCross.Binding.Bindings.Target
{
    public sealed class MvxTargetChangedEventArgs : EventArgs
    {
        public MvxTargetChangedEventArgs(object value) => Value = value;
        public object Value { get; }
    }

    public interface IMvxTargetBinding : IDisposable
    {
        Type TargetType { get; }
        MvxBindingMode DefaultMode { get; }
        void SetValue(object value);
        void SubscribeToEvents();
        event EventHandler<MvxTargetChangedEventArgs> ValueChanged;
    }

    public abstract class MvxTargetBinding : IMvxTargetBinding
    {
        protected MvxTargetBinding(object target) => Target = target;

        public object Target { get; private set; }
        public abstract Type TargetType { get; }
        public virtual MvxBindingMode DefaultMode => MvxBindingMode.OneWay;

        public event EventHandler<MvxTargetChangedEventArgs> ValueChanged;

        public abstract void SetValue(object value);

        public virtual void SubscribeToEvents()
        {
        }

        protected void FireValueChanged(object newValue) => ValueChanged?.Invoke(this, new MvxTargetChangedEventArgs(newValue));

        public virtual void Dispose() => Target = null;
    }

    /// <summary>A public property of the target; two-way when the target has a "[Name]Changed" or "[Name]Change" event.</summary>
    public sealed class MvxPropertyInfoTargetBinding : MvxTargetBinding
    {
        private readonly PropertyInfo property;
        private readonly EventInfo changed;
        private Delegate handler;

        public MvxPropertyInfoTargetBinding(object target, PropertyInfo property) : base(target)
        {
            this.property = property;
            changed = target.GetType().GetEvent(property.Name + "Changed") ?? target.GetType().GetEvent(property.Name + "Change");
        }

        public override Type TargetType => property.PropertyType;
        public override MvxBindingMode DefaultMode => changed != null ? MvxBindingMode.TwoWay : MvxBindingMode.OneWay;

        public override void SetValue(object value) => property.SetValue(Target, MvxBindingValue.ConvertTo(value, property.PropertyType));

        public override void SubscribeToEvents()
        {
            if (changed == null) return;
            var args = changed.EventHandlerType.GetMethod("Invoke").GetParameters()[1].ParameterType;
            var fire = GetType().GetMethod(nameof(OnChanged), BindingFlags.NonPublic | BindingFlags.Instance).MakeGenericMethod(args);
            handler = Delegate.CreateDelegate(changed.EventHandlerType, this, fire);
            changed.AddEventHandler(Target, handler);
        }

        private void OnChanged<TArgs>(object sender, TArgs args) => FireValueChanged(property.GetValue(Target));

        public override void Dispose()
        {
            if (handler != null) changed.RemoveEventHandler(Target, handler);
            base.Dispose();
        }
    }

    /// <summary>Click to a command: a tap executes it when it can execute; the view is enabled while it can.</summary>
    public sealed class MvxViewClickBinding : MvxTargetBinding
    {
        private ICommand command;

        public MvxViewClickBinding(View view) : base(view) => view.Click += OnClick;

        public override Type TargetType => typeof(ICommand);

        public override void SetValue(object value)
        {
            if (command != null) command.CanExecuteChanged -= OnCanExecuteChanged;
            command = value as ICommand;
            if (command != null) command.CanExecuteChanged += OnCanExecuteChanged;
            OnCanExecuteChanged(null, EventArgs.Empty);
        }

        private void OnCanExecuteChanged(object sender, EventArgs e)
        {
            if (Target is View view) view.Enabled = command?.CanExecute(null) ?? false;
        }

        private void OnClick(object sender, EventArgs e)
        {
            if (command?.CanExecute(null) == true) command.Execute(null);
        }

        public override void Dispose()
        {
            if (Target is View view) view.Click -= OnClick;
            SetValue(null);
            base.Dispose();
        }
    }

    /// <summary>Visibility from a MvxVisibility, a bool or a ViewStates value.</summary>
    public sealed class MvxViewVisibilityBinding : MvxTargetBinding
    {
        public MvxViewVisibilityBinding(View view) : base(view)
        {
        }

        public override Type TargetType => typeof(ViewStates);

        public override void SetValue(object value) => ((View)Target).Visibility = value switch
        {
            ViewStates states => states,
            MvxVisibility.Visible => ViewStates.Visible,
            MvxVisibility.Hidden => ViewStates.Invisible,
            MvxVisibility.Collapsed => ViewStates.Gone,
            bool visible => visible ? ViewStates.Visible : ViewStates.Gone,
            _ => value == null ? ViewStates.Gone : ViewStates.Visible
        };
    }
}

namespace MvvmCross.Binding.Bindings.Target.Construction
{
    public interface IMvxPluginTargetBindingFactory
    {
        bool Supports(object target, string targetName);
        IMvxTargetBinding CreateBinding(object target, string targetName);
    }

    public interface IMvxTargetBindingFactoryRegistry
    {
        void RegisterFactory(IMvxPluginTargetBindingFactory factory);
        bool TryCreateBinding(object target, string targetName, out IMvxTargetBinding binding);
    }

    /// <summary>A named target of every view of a type.</summary>
    public class MvxCustomBindingFactory<TTarget> : IMvxPluginTargetBindingFactory where TTarget : class
    {
        private readonly string targetName;
        private readonly Func<TTarget, IMvxTargetBinding> create;

        public MvxCustomBindingFactory(string targetName, Func<TTarget, IMvxTargetBinding> targetBindingCreator)
        {
            this.targetName = targetName;
            create = targetBindingCreator;
        }

        public bool Supports(object target, string name) => target is TTarget && name == targetName;
        public IMvxTargetBinding CreateBinding(object target, string name) => create((TTarget)target);
    }

    /// <summary>Registered factories first (the latest wins), then Click, Visibility and any public property of the target.</summary>
    public sealed class MvxTargetBindingFactoryRegistry : IMvxTargetBindingFactoryRegistry
    {
        private readonly List<IMvxPluginTargetBindingFactory> factories = new List<IMvxPluginTargetBindingFactory>();

        public void RegisterFactory(IMvxPluginTargetBindingFactory factory)
        {
            lock (factories) factories.Insert(0, factory);
        }

        public bool TryCreateBinding(object target, string targetName, out IMvxTargetBinding binding)
        {
            IMvxPluginTargetBindingFactory factory;
            lock (factories) factory = factories.FirstOrDefault(f => f.Supports(target, targetName));
            var property = target.GetType().GetProperty(targetName, BindingFlags.Public | BindingFlags.Instance);
            binding = factory?.CreateBinding(target, targetName)
                ?? (target is View view && targetName == "Click" ? new MvxViewClickBinding(view)
                : target is View visible && targetName == "Visibility" ? new MvxViewVisibilityBinding(visible)
                : property?.CanWrite == true ? new MvxPropertyInfoTargetBinding(target, property) : (IMvxTargetBinding)null);
            return binding != null;
        }
    }
}

namespace MvvmCross.Binding.Bindings
{
    internal static class MvxBindingValue
    {
        public static object ConvertTo(object value, Type type)
        {
            if (value == null) return type.IsValueType && Nullable.GetUnderlyingType(type) == null ? Activator.CreateInstance(type) : null;
            if (type.IsInstanceOfType(value)) return value;
            if (type == typeof(string)) return Convert.ToString(value, CultureInfo.CurrentCulture);
            var target = Nullable.GetUnderlyingType(type) ?? type;
            if (value is string text && string.IsNullOrWhiteSpace(text) && target.IsValueType) return Activator.CreateInstance(target);
            var converter = TypeDescriptor.GetConverter(target);
            return value is string s && converter.CanConvertFrom(typeof(string)) ? converter.ConvertFromString(null, CultureInfo.CurrentCulture, s) : Convert.ChangeType(value, target, CultureInfo.CurrentCulture);
        }
    }

    /// <summary>
    /// Follows a property path from the data context (re-reading it on every PropertyChanged along the
    /// path), pushes the converted value to the target and, two-way, the target's changes back.
    /// </summary>
    public sealed class MvxFullBinding : IDisposable
    {
        private readonly IMvxTargetBinding target;
        private readonly MvxBindingDescription description;
        private readonly string[] path;
        private readonly List<INotifyPropertyChanged> observed = new List<INotifyPropertyChanged>();
        private object dataContext;
        private bool updatingTarget;

        public MvxFullBinding(IMvxTargetBinding target, MvxBindingDescription description, object dataContext)
        {
            this.target = target;
            this.description = description;
            path = string.IsNullOrEmpty(description.SourcePath) ? new string[0] : description.SourcePath.Split('.');
            if (target.DefaultMode == MvxBindingMode.TwoWay)
            {
                target.SubscribeToEvents();
                target.ValueChanged += OnTargetChanged;
            }

            DataContext = dataContext;
        }

        /// <summary>
        /// An unknown converter name throws KeyNotFoundException each time the target is updated or
        /// written back. MvvmCross logs a warning for it instead of throwing.
        /// </summary>
        private IMvxValueConverter Converter => description.Converter ?? (description.ConverterName == null ? null
            : Mvx.IoCProvider.Resolve<IMvxValueConverterRegistry>().Find(description.ConverterName) ?? throw new KeyNotFoundException("No value converter " + description.ConverterName));

        public object DataContext
        {
            get => dataContext;
            set
            {
                dataContext = value;
                UpdateTarget();
            }
        }

        private void UpdateTarget()
        {
            Unobserve();
            object value = dataContext;
            for (var i = 0; i < path.Length && value != null; i++)
            {
                if (value is INotifyPropertyChanged notifying)
                {
                    notifying.PropertyChanged += OnSourceChanged;
                    observed.Add(notifying);
                }

                value = value.GetType().GetProperty(path[i])?.GetValue(value);
            }

            var converter = Converter;
            if (converter != null) value = converter.Convert(value, target.TargetType, description.ConverterParameter, CultureInfo.CurrentUICulture);
            updatingTarget = true;
            try
            {
                target.SetValue(value);
            }
            finally
            {
                updatingTarget = false;
            }
        }

        private void OnSourceChanged(object sender, PropertyChangedEventArgs e)
        {
            var index = observed.IndexOf(sender as INotifyPropertyChanged);
            if (index >= 0 && (string.IsNullOrEmpty(e.PropertyName) || e.PropertyName == path[index])) UpdateTarget();
        }

        private void OnTargetChanged(object sender, MvxTargetChangedEventArgs e)
        {
            if (updatingTarget || path.Length == 0) return;
            object owner = dataContext;
            for (var i = 0; i < path.Length - 1 && owner != null; i++) owner = owner.GetType().GetProperty(path[i])?.GetValue(owner);
            var property = owner?.GetType().GetProperty(path[^1]);
            if (property?.CanWrite != true) return;
            var value = e.Value;
            var converter = Converter;
            if (converter != null) value = converter.ConvertBack(value, property.PropertyType, description.ConverterParameter, CultureInfo.CurrentUICulture);
            property.SetValue(owner, MvxBindingValue.ConvertTo(value, property.PropertyType));
        }

        private void Unobserve()
        {
            foreach (var notifying in observed) notifying.PropertyChanged -= OnSourceChanged;
            observed.Clear();
        }

        public void Dispose()
        {
            Unobserve();
            target.ValueChanged -= OnTargetChanged;
            target.Dispose();
        }
    }
}

namespace MvvmCross.Binding.BindingContext
{
    public interface IMvxBindingContext : IDisposable
    {
        object DataContext { get; set; }
        void Bind(object target, MvxBindingDescription description);
        void ClearAllBindings();
    }

    public interface IMvxBindingContextOwner
    {
        IMvxBindingContext BindingContext { get; set; }
    }

    /// <summary>The bindings of one view (activity, fragment or list item) to one data context.</summary>
    public class MvxTaskBasedBindingContext : IMvxBindingContext
    {
        private readonly List<MvxFullBinding> bindings = new List<MvxFullBinding>();
        private object dataContext;

        public MvxTaskBasedBindingContext(object dataContext = null) => this.dataContext = dataContext;

        public object DataContext
        {
            get => dataContext;
            set
            {
                dataContext = value;
                foreach (var binding in bindings.ToList()) binding.DataContext = value;
            }
        }

        public void Bind(object target, MvxBindingDescription description)
        {
            var registry = Mvx.IoCProvider.Resolve<IMvxTargetBindingFactoryRegistry>();
            // A target with no binding throws here, so one bad clause in a local:MvxBind stops the
            // whole layout inflation. MvvmCross logs a warning for such a clause and carries on.
            if (!registry.TryCreateBinding(target, description.TargetName, out var targetBinding))
                throw new InvalidOperationException($"{target.GetType().Name} has no bindable target '{description.TargetName}'");
            bindings.Add(new MvxFullBinding(targetBinding, description, dataContext));
        }

        public void ClearAllBindings()
        {
            foreach (var binding in bindings) binding.Dispose();
            bindings.Clear();
        }

        public void Dispose() => ClearAllBindings();
    }

    public class MvxFluentBindingDescriptionSet<TOwningTarget, TSource> where TOwningTarget : class, IMvxBindingContextOwner
    {
        private readonly TOwningTarget owner;
        private readonly List<Action> bindings = new List<Action>();

        public MvxFluentBindingDescriptionSet(TOwningTarget owner) => this.owner = owner;

        public MvxFluentBindingDescription<TTarget, TSource> Bind<TTarget>(TTarget target) where TTarget : class
        {
            var description = new MvxFluentBindingDescription<TTarget, TSource>(owner, target);
            bindings.Add(description.Apply);
            return description;
        }

        public void Apply()
        {
            foreach (var binding in bindings) binding();
            bindings.Clear();
        }
    }

    public class MvxFluentBindingDescription<TTarget, TSource> where TTarget : class
    {
        private readonly IMvxBindingContextOwner owner;
        private readonly TTarget target;
        private readonly MvxBindingDescription description = new MvxBindingDescription();
        private bool applied;

        public MvxFluentBindingDescription(IMvxBindingContextOwner owner, TTarget target)
        {
            this.owner = owner;
            this.target = target;
        }

        /// <summary>
        /// Only For, To and WithConversion are offered. MvvmCross's fluent description also has a
        /// string To(path), mode calls such as TwoWay() and OneTime(), and WithFallback.
        /// </summary>
        public MvxFluentBindingDescription<TTarget, TSource> For<TValue>(Expression<Func<TTarget, TValue>> targetProperty) => Set(d => d.TargetName = Path(targetProperty.Body));
        public MvxFluentBindingDescription<TTarget, TSource> To<TValue>(Expression<Func<TSource, TValue>> sourceProperty) => Set(d => d.SourcePath = Path(sourceProperty.Body));
        public MvxFluentBindingDescription<TTarget, TSource> WithConversion(IMvxValueConverter converter, object parameter = null) => Set(d => { d.Converter = converter; d.ConverterParameter = parameter; });

        public void Apply()
        {
            if (applied) return;
            applied = true;
            owner.BindingContext.Bind(target, description);
        }

        private MvxFluentBindingDescription<TTarget, TSource> Set(Action<MvxBindingDescription> change)
        {
            change(description);
            return this;
        }

        private static string Path(Expression body) => body is MemberExpression member
            ? (member.Expression is MemberExpression ? Path(member.Expression) + "." : string.Empty) + member.Member.Name
            : string.Empty;
    }

    public static class MvxBindingContextOwnerExtensions
    {
        public static MvxFluentBindingDescriptionSet<TOwningTarget, TSource> CreateBindingSet<TOwningTarget, TSource>(this TOwningTarget owner)
            where TOwningTarget : class, IMvxBindingContextOwner => new MvxFluentBindingDescriptionSet<TOwningTarget, TSource>(owner);
    }
}

namespace MvvmCross.Platforms.Android.Binding.BindingContext
{
    /// <summary>A binding context whose layouts are inflated so that each view's local:MvxBind is bound to it.</summary>
    public class MvxAndroidBindingContext : MvxTaskBasedBindingContext
    {
        private readonly Func<Context> context;

        public MvxAndroidBindingContext(Func<Context> context, object dataContext = null) : base(dataContext) => this.context = context;

        public LayoutInflater CreateInflater()
        {
            var inflater = new LayoutInflater(context());
            inflater.Factory = new MvxBindingLayoutInflaterFactory(inflater, this);
            return inflater;
        }

        public View BindingInflate(int resourceId, ViewGroup viewGroup, bool attachToParent = false) => CreateInflater().Inflate(resourceId, viewGroup, attachToParent);
    }

    public sealed class MvxBindingLayoutInflaterFactory : Java.Lang.Object, LayoutInflater.IFactory
    {
        public const string BindAttribute = "MvxBind";
        private readonly LayoutInflater inflater;
        private readonly IMvxBindingContext bindingContext;

        public MvxBindingLayoutInflaterFactory(LayoutInflater inflater, IMvxBindingContext bindingContext)
        {
            this.inflater = inflater;
            this.bindingContext = bindingContext;
        }

        public View OnCreateView(View parent, string name, Context context, IAttributeSet attrs)
        {
            var view = inflater.CreateView(name, attrs);
            var bind = attrs.GetAttributeValue(null, BindAttribute);
            if (bind != null)
            {
                foreach (var description in MvxBindingDescription.Parse(bind)) bindingContext.Bind(view, description);
            }

            return view;
        }
    }

    public static class MvxBindingContextOwnerExtensions
    {
        public static View BindingInflate(this IMvxBindingContextOwner owner, int resourceId, ViewGroup viewGroup) =>
            ((MvxAndroidBindingContext)owner.BindingContext).BindingInflate(resourceId, viewGroup);
    }
}

namespace MvvmCross.Platforms.Android.Binding
{
    public static class MvxPreferenceSetupHelper
    {
        /// <summary>Adds "Click" on preferences: a tap on the preference executes the bound command.</summary>
        public static void FillTargetFactories(IMvxTargetBindingFactoryRegistry registry) =>
            registry.RegisterFactory(new MvxCustomBindingFactory<Preference>("Click", preference => new MvxPreferenceClickBinding(preference)));

        private sealed class MvxPreferenceClickBinding : MvxTargetBinding
        {
            private ICommand command;

            public MvxPreferenceClickBinding(Preference preference) : base(preference) => preference.PreferenceClick += (sender, args) =>
            {
                if (command?.CanExecute(null) == true) command.Execute(null);
            };

            public override Type TargetType => typeof(ICommand);
            public override void SetValue(object value) => command = value as ICommand;
        }
    }
}

namespace MvvmCross.Platforms.Android.Binding.Target
{
    /// <summary>A target binding whose value is set on the view on the UI thread.</summary>
    public abstract class MvxAndroidTargetBinding : MvxTargetBinding
    {
        protected MvxAndroidTargetBinding(object target) : base(target)
        {
        }

        public override void SetValue(object value)
        {
            var target = Target;
            if (target != null) global::Android.Host.UiThread(() => SetValueImpl(target, value));
        }

        protected abstract void SetValueImpl(object target, object value);
    }
}

namespace MvvmCross.Platforms.Android.Binding.Views
{
    public interface IMvxAdapter
    {
        IEnumerable ItemsSource { get; set; }
        int ItemTemplateId { get; set; }
    }

    /// <summary>
    /// Items of an ItemsSource, each shown by a layout inflated and bound with the item as its data
    /// context; the layout comes from the template selector, else from ItemTemplateId.
    /// </summary>
    public class MvxAdapter : Java.Lang.Object, IMvxAdapter, MvvmCross.DroidX.RecyclerView.IMvxRecyclerAdapter
    {
        private readonly Context context;
        private IEnumerable itemsSource;
        private int itemTemplateId;
        private IMvxTemplateSelector itemTemplateSelector;

        public MvxAdapter(Context context) => this.context = context;

        public event EventHandler DataSetChanged;

        public IEnumerable ItemsSource
        {
            get => itemsSource;
            set
            {
                if (itemsSource is INotifyCollectionChanged old) old.CollectionChanged -= OnCollectionChanged;
                itemsSource = value;
                if (itemsSource is INotifyCollectionChanged changing) changing.CollectionChanged += OnCollectionChanged;
                NotifyDataSetChanged();
            }
        }

        public int ItemTemplateId
        {
            get => itemTemplateId;
            set
            {
                itemTemplateId = value;
                NotifyDataSetChanged();
            }
        }

        public IMvxTemplateSelector ItemTemplateSelector
        {
            get => itemTemplateSelector;
            set
            {
                itemTemplateSelector = value;
                NotifyDataSetChanged();
            }
        }

        public IList<object> Items => itemsSource?.Cast<object>().ToList() ?? new List<object>();

        public View GetView(object item)
        {
            var layout = itemTemplateSelector != null ? itemTemplateSelector.GetItemLayoutId(itemTemplateSelector.GetItemViewType(item)) : itemTemplateId;
            if (layout == 0)
                return new TextView(context) { Text = item?.ToString() };
            return new MvxAndroidBindingContext(() => context, item).BindingInflate(layout, null);
        }

        public void NotifyDataSetChanged() => DataSetChanged?.Invoke(this, EventArgs.Empty);

        private void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e) => global::Android.Host.UiThread(NotifyDataSetChanged);

        /// <summary>The adapter of a list view: its item template from the layout, a child per item, a tap on a child clicks the item.</summary>
        internal static MvxAdapter For(AdapterView list, IAttributeSet attrs, IMvxAdapter given)
        {
            var adapter = (MvxAdapter)given;
            adapter.ItemTemplateId = Template(list.Context, attrs, "MvxItemTemplate");
            adapter.DataSetChanged += (sender, args) => Fill(list, adapter, i => list.PerformItemClick(i));
            return adapter;
        }

        /// <summary>Executes the command with the item at the position, when it can.</summary>
        internal bool Execute(ICommand command, int position)
        {
            var item = Items.ElementAtOrDefault(position);
            if (command?.CanExecute(item) != true) return false;
            command.Execute(item);
            return true;
        }

        /// <summary>Fills a list view with one child per item; a tap on a child clicks the item.</summary>
        internal static void Fill(ViewGroup list, MvxAdapter adapter, Action<int> clicked)
        {
            // Without a UI thread changes may come from several threads: one fill at a time.
            lock (list)
            {
                // On every data change each item gets a freshly inflated and bound child, all at
                // once. A real ListView, GridView or RecyclerView asks its adapter only for the
                // rows on screen and reuses their views.
                list.RemoveAllViews();
                var position = 0;
                foreach (var item in adapter.Items)
                {
                    var index = position++;
                    var view = adapter.GetView(item);
                    view.Click += (sender, args) => clicked(index);
                    list.AddView(view);
                }
            }
        }

        internal static int Template(Context context, IAttributeSet attrs, string name) =>
            attrs == null ? 0 : context.Resources.ResolveId(attrs.GetAttributeValue(null, name));
    }

    public class MvxListView : ListView
    {
        public MvxListView(Context context, IAttributeSet attrs) : this(context, attrs, new MvxAdapter(context))
        {
        }

        /// <summary>
        /// The given adapter must be an MvxAdapter because MvxAdapter.For casts it, and any other
        /// IMvxAdapter throws InvalidCastException. The MvvmCross list view takes any IMvxAdapter.
        /// </summary>
        public MvxListView(Context context, IAttributeSet attrs, IMvxAdapter adapter) : base(context, attrs) => Adapter = MvxAdapter.For(this, attrs, adapter);

        public IMvxAdapter Adapter { get; }
        public IEnumerable ItemsSource { get => Adapter.ItemsSource; set => Adapter.ItemsSource = value; }
        public int ItemTemplateId { get => Adapter.ItemTemplateId; set => Adapter.ItemTemplateId = value; }
        public new ICommand ItemClick { get; set; }

        public override bool PerformItemClick(int position) => ((MvxAdapter)Adapter).Execute(ItemClick, position) | base.PerformItemClick(position);
    }

    public class MvxGridView : GridView
    {
        public MvxGridView(Context context, IAttributeSet attrs) : this(context, attrs, new MvxAdapter(context))
        {
        }

        public MvxGridView(Context context, IAttributeSet attrs, IMvxAdapter adapter) : base(context, attrs) => Adapter = MvxAdapter.For(this, attrs, adapter);

        public MvxGridView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public IMvxAdapter Adapter { get; }
        public IEnumerable ItemsSource { get => Adapter.ItemsSource; set => Adapter.ItemsSource = value; }
        public int ItemTemplateId { get => Adapter.ItemTemplateId; set => Adapter.ItemTemplateId = value; }
        public new ICommand ItemClick { get; set; }

        public override bool PerformItemClick(int position) => ((MvxAdapter)Adapter).Execute(ItemClick, position) | base.PerformItemClick(position);
    }

    /// <summary>
    /// A drop-down list; choosing an item (a tap on it) makes it the SelectedItem. As a spinner always
    /// shows one of its items, its next layout after a change selects and reports the first item when
    /// none of its items is selected.
    /// </summary>
    public class MvxSpinner : Spinner
    {
        private object selectedItem;

        public MvxSpinner(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Adapter = MvxAdapter.For(this, attrs, new MvxAdapter(context));
            Adapter.DataSetChanged += (sender, args) => Layout();
        }

        public MvxAdapter Adapter { get; }
        public IEnumerable ItemsSource { get => Adapter.ItemsSource; set => Adapter.ItemsSource = value; }

        public object SelectedItem
        {
            get => selectedItem;
            set
            {
                if (Equals(value, selectedItem)) return;
                selectedItem = value;
                SelectedItemChanged?.Invoke(this, EventArgs.Empty);
                Layout();
            }
        }

        /// <summary>
        /// If the thread that changed the items or the selection has no SynchronizationContext,
        /// nothing is posted and no item is chosen. An Android spinner with items always has one
        /// selected.
        /// </summary>
        private void Layout() => System.Threading.SynchronizationContext.Current?.Post(_ =>
        {
            var items = Adapter.Items;
            if (items.Count > 0 && !items.Contains(selectedItem)) SelectedItem = items[0];
        }, null);

        public event EventHandler SelectedItemChanged;

        public override bool PerformItemClick(int position)
        {
            SelectedItem = Adapter.Items.ElementAtOrDefault(position);
            return base.PerformItemClick(position);
        }
    }

    /// <summary>An image view showing the image file at ImageUrl.</summary>
    public class MvxImageView : ImageView
    {
        private string imageUrl;

        public MvxImageView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public string ImageUrl
        {
            get => imageUrl;
            set
            {
                imageUrl = value;
                // ImageUrl is read only as a local file path and decoded at once on the calling
                // thread. MvvmCross's image view loads its url through an image helper instead.
                SetImageBitmap(value != null ? global::Android.Graphics.BitmapFactory.DecodeFile(value) : null);
            }
        }
    }
}

namespace MvvmCross.DroidX.RecyclerView.ItemTemplates
{
    public interface IMvxTemplateSelector
    {
        int ItemTemplateId { get; set; }
        int GetItemViewType(object forItemObject);
        int GetItemLayoutId(int fromViewType);
    }

    public abstract class MvxTemplateSelector<TItem> : IMvxTemplateSelector where TItem : class
    {
        public int ItemTemplateId { get; set; }
        public int GetItemViewType(object forItemObject) => SelectItemViewType(forItemObject as TItem);
        public abstract int GetItemLayoutId(int fromViewType);
        protected abstract int SelectItemViewType(TItem forItemObject);
    }

    public sealed class MvxDefaultTemplateSelector : IMvxTemplateSelector
    {
        public MvxDefaultTemplateSelector(int itemTemplateId) => ItemTemplateId = itemTemplateId;
        public int ItemTemplateId { get; set; }
        public int GetItemViewType(object forItemObject) => 0;
        public int GetItemLayoutId(int fromViewType) => ItemTemplateId;
    }
}

namespace MvvmCross.DroidX.RecyclerView
{
    public interface IMvxRecyclerAdapter
    {
        IEnumerable ItemsSource { get; set; }
        IMvxTemplateSelector ItemTemplateSelector { get; set; }
    }

    /// <summary>A list of bound item views; a tap on an item executes ItemClick with the item.</summary>
    public class MvxRecyclerView : AndroidX.RecyclerView.Widget.RecyclerView
    {
        private readonly MvxAdapter adapter;

        public MvxRecyclerView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            adapter = new MvxAdapter(context) { ItemTemplateSelector = new MvxDefaultTemplateSelector(MvxAdapter.Template(context, attrs, "MvxItemTemplate")) };
            adapter.DataSetChanged += (sender, args) => MvxAdapter.Fill(this, adapter, i => adapter.Execute(ItemClick, i));
        }

        public IMvxRecyclerAdapter Adapter => adapter;
        public IEnumerable ItemsSource { get => adapter.ItemsSource; set => adapter.ItemsSource = value; }
        public ICommand ItemClick { get; set; }

        public int ItemTemplateId
        {
            get => adapter.ItemTemplateSelector.ItemTemplateId;
            set => adapter.ItemTemplateSelector = new MvxDefaultTemplateSelector(value);
        }
    }
}
