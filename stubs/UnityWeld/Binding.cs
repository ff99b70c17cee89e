// Stand-in for Unity-Weld (UnityWeld.Binding): the parts of the data-binding library
// that the game's own UnityWeld files (BindingAttribute, ObservableList, ViewModelEventBinding,
// EventWatcher, MethodFinder) and their users lack: the binding base class with its end-point
// lookup, one-way and two-way property bindings, the member descriptor, the collection-change
// event types and the Template component.
using System;
using System.Collections;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Component = UnityEngine.Component;

namespace UnityWeld.Binding
{
    public enum NotifyCollectionChangedAction { Add, Remove, Reset }

    public class NotifyCollectionChangedEventArgs : EventArgs
    {
        NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction action, IList newItems, int newIndex, IList oldItems, int oldIndex)
        {
            Action = action;
            NewItems = newItems;
            NewStartingIndex = newIndex;
            OldItems = oldItems;
            OldStartingIndex = oldIndex;
        }

        public NotifyCollectionChangedAction Action { get; private set; }
        public IList NewItems { get; private set; }
        public int NewStartingIndex { get; private set; }
        public IList OldItems { get; private set; }
        public int OldStartingIndex { get; private set; }

        public static NotifyCollectionChangedEventArgs ItemAdded(object item, int index)
        {
            return new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, new[] { item }, index, null, -1);
        }

        public static NotifyCollectionChangedEventArgs ItemRemoved(object item, int index)
        {
            return new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, null, -1, new[] { item }, index);
        }

        public static NotifyCollectionChangedEventArgs Reset(object[] oldItems)
        {
            return new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset, null, -1, oldItems, 0);
        }
    }

    public interface INotifyCollectionChanged
    {
        event EventHandler<NotifyCollectionChangedEventArgs> CollectionChanged;
    }

    /// <summary>A member of a view model type that can be bound.</summary>
    public class BindableMember<MemberType> where MemberType : MemberInfo
    {
        public BindableMember(MemberType member, Type viewModelType)
        {
            Member = member;
            ViewModelType = viewModelType;
        }

        public MemberType Member { get; private set; }
        public Type ViewModelType { get; private set; }
        public string MemberName { get { return Member.Name; } }
        public string ViewModelTypeName { get { return ViewModelType.Name; } }

        public override string ToString() { return ViewModelType + "." + Member.Name; }
    }

    /// <summary>
    /// Base of the bindings: connected from Start until destroyed. End points are written "TypeName.MemberName";
    /// the view model is the nearest component of that type on this object or a parent, the view
    /// the component of that type on this object.
    /// </summary>
    public abstract class AbstractMemberBinding : MonoBehaviour
    {
        public abstract void Connect();
        public abstract void Disconnect();

        // Connected in Start, so a binding made in code can have its end points set after
        // AddComponent, and kept while its object is inactive, until it is destroyed (a pop-up's
        // binding shows it again after its own close deactivated it).
        protected virtual void Start() { Connect(); }
        /// <summary>
        /// Unity-Weld connects a binding in OnEnable and disconnects it in OnDisable. This stub
        /// disconnects only here, so a disabled object's bindings keep updating it until it is
        /// destroyed.
        /// </summary>
        protected virtual void OnDestroy() { Disconnect(); }

        protected void ParseViewModelEndPointReference(string endPointReference, out string memberName, out object viewModel)
        {
            string typeName;
            Split(endPointReference, out typeName, out memberName);
            for (var t = transform; t != null; t = t.parent)
            {
                var found = t.GetComponents<Component>().FirstOrDefault(c => c != null && IsOfType(c.GetType(), typeName));
                if (found != null) { viewModel = found; return; }
            }
            throw new InvalidOperationException("Failed to find view model " + typeName + " for binding " + endPointReference + " on " + gameObject.name + ".");
        }

        protected void ParseViewEndPointReference(string endPointReference, out string memberName, out Component view)
        {
            string typeName;
            Split(endPointReference, out typeName, out memberName);
            view = GetComponents<Component>().FirstOrDefault(c => c != null && IsOfType(c.GetType(), typeName));
            if (view == null)
                throw new InvalidOperationException("Failed to find view component " + typeName + " for binding " + endPointReference + " on " + gameObject.name + ".");
        }

        static void Split(string endPointReference, out string typeName, out string memberName)
        {
            int dot = endPointReference == null ? -1 : endPointReference.LastIndexOf('.');
            if (dot <= 0) throw new FormatException("End point reference '" + endPointReference + "' is not of the form TypeName.MemberName.");
            typeName = endPointReference.Substring(0, dot);
            memberName = endPointReference.Substring(dot + 1);
        }

        static bool IsOfType(Type type, string typeName)
        {
            for (var t = type; t != null; t = t.BaseType)
                if (t.FullName == typeName || t.Name == typeName) return true;
            return type.GetInterfaces().Any(i => i.FullName == typeName || i.Name == typeName);
        }

        /// <summary>Sets a property or field, converting the value when the types differ.</summary>
        internal static void SetMember(object target, string name, object value)
        {
            var type = target.GetType();
            var p = type.GetProperty(name, BindingFlags.Instance | BindingFlags.Public);
            if (p != null) { p.SetValue(target, Convert(value, p.PropertyType)); return; }
            var f = type.GetField(name, BindingFlags.Instance | BindingFlags.Public);
            if (f != null) { f.SetValue(target, Convert(value, f.FieldType)); return; }
            throw new MissingMemberException(type.Name, name);
        }

        internal static object GetMember(object target, string name)
        {
            var type = target.GetType();
            var p = type.GetProperty(name, BindingFlags.Instance | BindingFlags.Public);
            if (p != null) return p.GetValue(target);
            var f = type.GetField(name, BindingFlags.Instance | BindingFlags.Public);
            if (f != null) return f.GetValue(target);
            throw new MissingMemberException(type.Name, name);
        }

        /// <summary>
        /// Unity-Weld passes a value to the member unchanged unless an adapter converts it, so a
        /// type mismatch fails there. This stub converts values itself, so a binding that works
        /// here can fail with Unity-Weld.
        /// </summary>
        static object Convert(object value, Type to)
        {
            if (value == null) return to.IsValueType ? Activator.CreateInstance(to) : null;
            if (to.IsInstanceOfType(value)) return value;
            if (to == typeof(string)) return System.Convert.ToString(value, CultureInfo.CurrentCulture);
            if (to.IsEnum) return Enum.ToObject(to, value);
            return System.Convert.ChangeType(value, to, CultureInfo.CurrentCulture);
        }
    }

    /// <summary>Copies a view model property to a view property, now and on every PropertyChanged.</summary>
    public class OneWayPropertyBinding : AbstractMemberBinding
    {
        public string viewModelPropertyName;
        public string uiPropertyName;

        object viewModel;
        string viewModelProperty;
        Component view;
        string viewProperty;

        public override void Connect()
        {
            Disconnect();
            ParseViewModelEndPointReference(viewModelPropertyName, out viewModelProperty, out viewModel);
            ParseViewEndPointReference(uiPropertyName, out viewProperty, out view);
            var notify = viewModel as INotifyPropertyChanged;
            if (notify != null) notify.PropertyChanged += OnViewModelPropertyChanged;
            UpdateView();
        }

        public override void Disconnect()
        {
            var notify = viewModel as INotifyPropertyChanged;
            if (notify != null) notify.PropertyChanged -= OnViewModelPropertyChanged;
            viewModel = null;
            view = null;
        }

        void OnViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (string.IsNullOrEmpty(e.PropertyName) || e.PropertyName == viewModelProperty) UpdateView();
        }

        void UpdateView()
        {
            if (viewModel == null || view == null) return;
            SetMember(view, viewProperty, GetMember(viewModel, viewModelProperty));
        }
    }

    /// <summary>
    /// A one-way binding that also writes the view property back to the view model whenever the
    /// view's event (a UnityEvent field or property named by uiEventName) is invoked.
    /// </summary>
    public class TwoWayPropertyBinding : AbstractMemberBinding
    {
        /// <summary>
        /// Unity-Weld's two-way binding also takes adapters and an exception end point. This stub
        /// has neither, so values pass only through SetMember's own conversion.
        /// </summary>
        public string viewModelPropertyName;
        public string uiPropertyName;
        public string uiEventName;

        object viewModel;
        string viewModelProperty;
        Component view;
        string viewProperty;
        object viewEvent;
        Delegate listener;

        public override void Connect()
        {
            Disconnect();
            ParseViewModelEndPointReference(viewModelPropertyName, out viewModelProperty, out viewModel);
            ParseViewEndPointReference(uiPropertyName, out viewProperty, out view);
            var notify = viewModel as INotifyPropertyChanged;
            if (notify != null) notify.PropertyChanged += OnViewModelPropertyChanged;
            UpdateView();

            if (!string.IsNullOrEmpty(uiEventName))
            {
                string eventName;
                Component eventOwner;
                ParseViewEndPointReference(uiEventName, out eventName, out eventOwner);
                viewEvent = GetMember(eventOwner, eventName);
                var add = viewEvent.GetType().GetMethods().FirstOrDefault(m => m.Name == "AddListener" && m.GetParameters().Length == 1);
                if (add == null) throw new InvalidOperationException(uiEventName + " is not an event with AddListener.");
                var delegateType = add.GetParameters()[0].ParameterType;
                var args = delegateType.IsGenericType ? delegateType.GetGenericArguments() : Type.EmptyTypes;
                MethodInfo handler = args.Length == 0
                    ? GetType().GetMethod(nameof(OnViewChanged0), BindingFlags.Instance | BindingFlags.NonPublic)
                    : GetType().GetMethod(nameof(OnViewChanged1), BindingFlags.Instance | BindingFlags.NonPublic).MakeGenericMethod(args[0]);
                listener = Delegate.CreateDelegate(delegateType, this, handler);
                add.Invoke(viewEvent, new object[] { listener });
            }
        }

        public override void Disconnect()
        {
            var notify = viewModel as INotifyPropertyChanged;
            if (notify != null) notify.PropertyChanged -= OnViewModelPropertyChanged;
            if (viewEvent != null && listener != null)
            {
                var remove = viewEvent.GetType().GetMethods().FirstOrDefault(m => m.Name == "RemoveListener" && m.GetParameters().Length == 1);
                if (remove != null) remove.Invoke(viewEvent, new object[] { listener });
            }
            viewEvent = null;
            listener = null;
            viewModel = null;
            view = null;
        }

        void OnViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (string.IsNullOrEmpty(e.PropertyName) || e.PropertyName == viewModelProperty) UpdateView();
        }

        void UpdateView()
        {
            if (viewModel == null || view == null) return;
            SetMember(view, viewProperty, GetMember(viewModel, viewModelProperty));
        }

        void OnViewChanged0() { UpdateViewModel(); }
        void OnViewChanged1<T>(T value) { UpdateViewModel(); }

        void UpdateViewModel()
        {
            if (viewModel == null || view == null) return;
            SetMember(viewModel, viewModelProperty, GetMember(view, viewProperty));
        }
    }

    /// <summary>A view instantiated for a view model of the named type.</summary>
    public class Template : MonoBehaviour
    {
        public string viewModelTypeName = string.Empty;

        public string ViewModelTypeName
        {
            get { return viewModelTypeName; }
            set { viewModelTypeName = value; }
        }
    }
}
