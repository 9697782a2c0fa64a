// Stand-in for Syncfusion.SfListView.XForms and Syncfusion.DataSource.Portable: SfListView, DataSource, GroupDescriptor, GroupResult, FunctionalExtensions.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using Syncfusion.DataSource;
using Syncfusion.DataSource.Extensions;
using Syncfusion.ListView.XForms.Control;
using Xamarin.Forms;

namespace Syncfusion.ListView.XForms.Control
{
    internal static class Sf
    {
        internal static BindableProperty Prop<TOwner, T>(string name, T value = default, Action<TOwner, object, object> changed = null, bool twoWay = false)
            where TOwner : BindableObject
        {
            BindableProperty.BindingPropertyChangedDelegate callback = null;
            if (changed != null)
            {
                callback = (b, o, n) => changed((TOwner)b, o, n);
            }
            return BindableProperty.Create(name, typeof(T), typeof(TOwner), value, twoWay ? BindingMode.TwoWay : BindingMode.OneWay, propertyChanged: callback);
        }

        internal static void Inherit(BindableObject target, object context)
        {
            if (target != null)
            {
                BindableObject.SetInheritedBindingContext(target, context);
            }
        }

        internal static View Realise(DataTemplate template, Element parent, object context = null)
        {
            var content = template?.CreateContent();
            var view = content as View ?? (content as ViewCell)?.View;
            if (view != null)
            {
                if (context != null)
                {
                    view.BindingContext = context;
                }
                view.Parent = parent;
            }
            return view;
        }

        internal static void Drop(IEnumerable<Element> views)
        {
            foreach (var view in views.Where(v => v != null).ToList())
            {
                view.Parent = null;
            }
        }

        internal static bool OnScreen(Element element)
        {
            var main = Application.Current?.MainPage;
            for (var e = element; e != null; e = e.Parent)
            {
                if (e is VisualElement v && !v.IsVisible
                    || e is Page && e.Parent is NavigationPage n && e != n.CurrentPage
                    || e.Parent is Syncfusion.XForms.TabView.SfTabView t && t.Items.IndexOf(e as Syncfusion.XForms.TabView.SfTabItem) != t.SelectedIndex)
                {
                    return false;
                }
                if (e == main || main is NavigationPage nav && e == nav.CurrentPage)
                {
                    return true;
                }
            }
            return false;
        }

        internal static void WhenOnScreen(Element element, ref bool loaded, Action load)
        {
            if (!loaded && OnScreen(element))
            {
                loaded = true;
                Device.BeginInvokeOnMainThread(load);
            }
        }

        internal static void Watch(object oldSource, object newSource, NotifyCollectionChangedEventHandler handler)
        {
            if (oldSource is INotifyCollectionChanged o)
            {
                o.CollectionChanged -= handler;
            }
            if (newSource is INotifyCollectionChanged n)
            {
                n.CollectionChanged += handler;
            }
        }
    }
}

namespace Syncfusion.ListView.XForms
{
    public enum ItemType
    {
        Record, GroupHeader
    }

    public enum SelectionMode
    {
        None, Single, SingleDeselect, Multiple
    }

    public enum AutoFitMode
    {
        None, Height, DynamicHeight
    }

    public enum ScrollToPosition
    {
        MakeVisible, Start, Center, End
    }

    public enum ScrollState
    {
        Idle, Dragging, Fling, Programmatic
    }

    public class ItemTappedEventArgs : EventArgs
    {
        public object ItemData { get; internal set; }
        public ItemType ItemType { get; internal set; }
    }

    public class ItemAppearingEventArgs : EventArgs
    {
        public object ItemData { get; internal set; }
    }

    public class ListViewLoadedEventArgs : EventArgs
    {
    }

    public class QueryItemSizeEventArgs : EventArgs
    {
        public int ItemIndex { get; internal set; }
        public object ItemData { get; internal set; }
        public ItemType ItemType { get; internal set; }
        public double ItemSize { get; set; }
        public bool Handled { get; set; }
    }

    public class ItemSelectionChangedEventArgs : EventArgs
    {
        public IList<object> AddedItems { get; internal set; }
        public IList<object> RemovedItems { get; internal set; }
    }

    public class GroupExpandCollapseChangingEventArgs : CancelEventArgs
    {
        public IList<GroupResult> Groups { get; internal set; }
    }

    public class ScrollStateChangedEventArgs : EventArgs
    {
        public ScrollState ScrollState { get; internal set; }
    }

    public class SfListView : View
    {
        public static readonly BindableProperty ItemsSourceProperty = Sf.Prop<SfListView, IEnumerable>(nameof(ItemsSource), null, (l, o, n) =>
        {
            Sf.Watch(o, n, l.OnCollectionChanged);
            l.Refresh();
        });
        public static readonly BindableProperty SelectedItemProperty = Sf.Prop<SfListView, object>(nameof(SelectedItem), null, (l, o, n) =>
        {
            if (l.SelectionMode != SelectionMode.Multiple || n == null)
            {
                l.SelectedItems.Clear();
            }
            if (n != null && !l.SelectedItems.Contains(n))
            {
                l.SelectedItems.Add(n);
            }
            l.Realise();
        }, true);

        private readonly Dictionary<object, (DataTemplate Template, View View)> _views = new Dictionary<object, (DataTemplate, View)>(ReferenceEqualityComparer.Instance);
        private List<View> _rows = new List<View>();
        private DataTemplate _itemTemplate;
        private DataTemplate _groupHeaderTemplate;
        private DataTemplate _selectedItemTemplate;
        private bool _loaded;

        public SfListView()
        {
            DataSource = new DataSource.DataSource();
            DataSource.GroupDescriptors.CollectionChanged += (s, e) => Refresh();
        }

        public event EventHandler<ItemTappedEventArgs> ItemTapped;
        public event EventHandler<ListViewLoadedEventArgs> Loaded;
        public event EventHandler<QueryItemSizeEventArgs> QueryItemSize;
        public event EventHandler<ItemSelectionChangedEventArgs> SelectionChanged;
        public event EventHandler<GroupExpandCollapseChangingEventArgs> GroupExpanding;
        public event EventHandler<ScrollStateChangedEventArgs> ScrollStateChanged;
        public event EventHandler<ItemAppearingEventArgs> ItemAppearing;

        public IEnumerable ItemsSource { get => (IEnumerable)GetValue(ItemsSourceProperty); set => SetValue(ItemsSourceProperty, value); }
        public object SelectedItem { get => GetValue(SelectedItemProperty); set => SetValue(SelectedItemProperty, value); }
        public ObservableCollection<object> SelectedItems { get; } = new ObservableCollection<object>();
        public DataSource.DataSource DataSource { get; }
        public SelectionMode SelectionMode { get; set; } = SelectionMode.Single;
        /// <summary>
        /// AutoFitMode, IsStickyGroupHeader, IsScrollingEnabled and SelectionBackgroundColor are
        /// stored but never read in this stub, so setting them changes nothing, unlike the real
        /// control.
        /// </summary>
        public AutoFitMode AutoFitMode { get; set; }
        /// <summary>
        /// Only used as the starting ItemSize passed to QueryItemSize; this stub gives no row a
        /// height, whereas the real control uses it as the item height.
        /// </summary>
        public double ItemSize { get; set; } = 48d;
        public bool IsStickyGroupHeader { get; set; }
        public bool AllowGroupExpandCollapse { get; set; }
        public bool IsScrollingEnabled { get; set; } = true;
        public Color SelectionBackgroundColor { get; set; }
        public DataTemplate ItemTemplate { get => _itemTemplate; set { _itemTemplate = value; Realise(); } }
        public DataTemplate GroupHeaderTemplate { get => _groupHeaderTemplate; set { _groupHeaderTemplate = value; Realise(); } }
        public DataTemplate SelectedItemTemplate { get => _selectedItemTemplate; set { _selectedItemTemplate = value; Realise(); } }

        public override IEnumerable<Element> LogicalChildren
        {
            get
            {
                if (ItemsSource != null)
                {
                    // In this stub Loaded fires once, posted to the main thread, the first time
                    // LogicalChildren is read while ItemsSource is set and the list is on screen.
                    Sf.WhenOnScreen(this, ref _loaded, () => Loaded?.Invoke(this, new ListViewLoadedEventArgs()));
                }
                return _rows;
            }
        }

        public void TapItem(object item)
        {
            var group = item as GroupResult;
            ItemTapped?.Invoke(this, new ItemTappedEventArgs { ItemData = item, ItemType = group != null ? ItemType.GroupHeader : ItemType.Record });
            if (group != null)
            {
                if (AllowGroupExpandCollapse)
                {
                    var expand = !group.IsExpand;
                    var args = new GroupExpandCollapseChangingEventArgs { Groups = new List<GroupResult> { group } };
                    if (expand)
                    {
                        // Only expanding raises an event here, and a tap that collapses a group
                        // cannot be cancelled, since the real control's GroupCollapsing event has
                        // no counterpart in this stub.
                        GroupExpanding?.Invoke(this, args);
                    }
                    if (!args.Cancel)
                    {
                        SetExpand(expand, group);
                    }
                }
                return;
            }
            if (SelectionMode == SelectionMode.None)
            {
                return;
            }
            var removed = SelectedItems.ToList();
            if (SelectionMode == SelectionMode.Multiple || SelectionMode == SelectionMode.SingleDeselect && SelectedItems.Contains(item))
            {
                if (!SelectedItems.Remove(item))
                {
                    SelectedItems.Add(item);
                }
                removed = removed.Except(SelectedItems).ToList();
                SetValue(SelectedItemProperty, SelectedItems.LastOrDefault());
            }
            else
            {
                SelectedItem = item;
                removed.Remove(item);
            }
            var added = SelectedItems.Contains(item) ? new List<object> { item } : new List<object>();
            SelectionChanged?.Invoke(this, new ItemSelectionChangedEventArgs { AddedItems = added, RemovedItems = removed });
        }

        public void CollapseAll()
        {
            SetExpand(false, DataSource.Groups.ToArray());
        }

        public void CollapseGroup(GroupResult group)
        {
            SetExpand(false, group);
        }

        public void ExpandGroup(GroupResult group)
        {
            SetExpand(true, group);
        }

        public void ScrollTo(object item, ScrollToPosition position, bool animated)
        {
            // No scrolling happens: item, position and animated are ignored and only a
            // Programmatic then an Idle state change is raised, while the real ScrollTo brings the
            // item into view.
            ScrollStateChanged?.Invoke(this, new ScrollStateChangedEventArgs { ScrollState = ScrollState.Programmatic });
            ScrollStateChanged?.Invoke(this, new ScrollStateChangedEventArgs { ScrollState = ScrollState.Idle });
        }

        public void RefreshView()
        {
            Sf.Drop(_views.Values.Select(v => v.View));
            _views.Clear();
            Realise();
        }

        private void SetExpand(bool expand, params GroupResult[] groups)
        {
            foreach (var group in groups)
            {
                group.IsExpand = expand;
            }
            Realise();
        }

        private void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            Refresh();
        }

        private void Refresh()
        {
            DataSource.Build(ItemsSource);
            Realise();
        }

        private void Realise()
        {
            var rows = new List<View>();
            var used = new HashSet<object>(ReferenceEqualityComparer.Instance);
            GroupResult group = null;
            var index = 0;
            foreach (var item in DataSource.DisplayItems)
            {
                var isGroup = item is GroupResult;
                group = item as GroupResult ?? group;
                var args = new QueryItemSizeEventArgs { ItemIndex = index++, ItemData = item, ItemType = isGroup ? ItemType.GroupHeader : ItemType.Record, ItemSize = ItemSize };
                QueryItemSize?.Invoke(this, args);
                if (!isGroup && group?.IsExpand == false || args.Handled && args.ItemSize <= 0)
                {
                    continue;
                }
                var template = isGroup ? GroupHeaderTemplate : SelectedItemTemplate != null && SelectedItems.Contains(item) ? SelectedItemTemplate : ItemTemplate;
                if (!_views.TryGetValue(item, out var realised) || realised.Template != template)
                {
                    if (realised.View != null)
                    {
                        realised.View.Parent = null;
                    }
                    realised = (template, Sf.Realise(template, this, item));
                    _views[item] = realised;
                    if (!isGroup && realised.View != null)
                    {
                        // Every displayed item gets a view at once, with no virtualisation, so
                        // ItemAppearing fires when a view is first made or its template changes,
                        // not when the row scrolls into view as in the real control.
                        ItemAppearing?.Invoke(this, new ItemAppearingEventArgs { ItemData = item });
                    }
                }
                used.Add(item);
                if (realised.View != null)
                {
                    rows.Add(realised.View);
                }
            }
            foreach (var stale in _views.Keys.Where(k => !used.Contains(k)).ToList())
            {
                if (_views[stale].View != null)
                {
                    _views[stale].View.Parent = null;
                }
                _views.Remove(stale);
            }
            _rows = rows;
        }
    }
}

namespace Syncfusion.DataSource
{
    public class GroupDescriptor
    {
        public string PropertyName { get; set; }
        public Func<object, object> KeySelector { get; set; }
    }

    public class DataSource
    {
        public ObservableCollection<GroupDescriptor> GroupDescriptors { get; } = new ObservableCollection<GroupDescriptor>();
        public List<GroupResult> Groups { get; private set; } = new List<GroupResult>();
        public List<object> DisplayItems { get; private set; } = new List<object>();

        internal void Build(IEnumerable source)
        {
            var items = source?.Cast<object>().ToList() ?? new List<object>();
            // Only the first descriptor is used, so the real control's nested grouping by several
            // descriptors becomes a single level here, and there is no sorting or filtering.
            var descriptor = GroupDescriptors.FirstOrDefault();
            if (descriptor == null)
            {
                Groups = new List<GroupResult>();
                DisplayItems = items;
                return;
            }
            var groups = new List<GroupResult>();
            foreach (var item in items)
            {
                var key = descriptor.KeySelector != null ? descriptor.KeySelector(item) : item?.GetType().GetProperty(descriptor.PropertyName)?.GetValue(item);
                var group = groups.FirstOrDefault(g => Equals(g.Key, key));
                if (group == null)
                {
                    group = Groups.FirstOrDefault(g => Equals(g.Key, key)) ?? new GroupResult { Key = key };
                    group.Records.Clear();
                    groups.Add(group);
                }
                group.Records.Add(item);
            }
            Groups = groups;
            DisplayItems = groups.SelectMany(g => g.Records.Prepend(g)).ToList();
        }
    }
}

namespace Syncfusion.DataSource.Extensions
{
    public class GroupResult : INotifyPropertyChanged
    {
        private bool _isExpand = true;

        public event PropertyChangedEventHandler PropertyChanged;

        public object Key { get; internal set; }
        public IEnumerable Items => Records;
        internal List<object> Records { get; } = new List<object>();

        public bool IsExpand
        {
            get => _isExpand;
            set
            {
                if (_isExpand != value)
                {
                    _isExpand = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsExpand)));
                }
            }
        }
    }
}

namespace Syncfusion.Data.Extensions
{
    public static class FunctionalExtensions
    {
        public static List<T> ToList<T>(IEnumerable source)
        {
            return source?.Cast<T>().ToList();
        }
    }
}
