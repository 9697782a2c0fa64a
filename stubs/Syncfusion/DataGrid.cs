// Stand-in for Syncfusion.SfDataGrid.XForms: SfDataGrid, Columns, GridTemplateColumn, DataGridStyle, GridLoadedEventArgs.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using Syncfusion.ListView.XForms.Control;
using Xamarin.Forms;

namespace Syncfusion.SfDataGrid.XForms
{
    public enum ColumnSizer
    {
        None, Star, Auto, LastColumnFill
    }

    public class GridColumn
    {
        public string MappingName { get; set; }
        public string HeaderText { get; set; }
        public double Width { get; set; } = double.NaN;
        public ColumnSizer ColumnSizer { get; set; }
        public Thickness Padding { get; set; }
    }

    public class GridTemplateColumn : GridColumn
    {
        public DataTemplate HeaderTemplate { get; set; }
        public DataTemplate CellTemplate { get; set; }
    }

    public class Columns : ObservableCollection<GridColumn>
    {
    }

    public class DataGridStyle
    {
        public Color AlternatingRowColor { get; set; }
    }

    public class GridLoadedEventArgs : EventArgs
    {
    }

    public class DataGridGestureHandler
    {
    }

    public class SfDataGrid : View
    {
        public static readonly BindableProperty ItemsSourceProperty = Sf.Prop<SfDataGrid, IEnumerable>(nameof(ItemsSource), null, (g, o, n) =>
        {
            Sf.Watch(o, n, g.OnCollectionChanged);
            g.Realise();
        });

        private List<StackLayout> _rows = new List<StackLayout>();
        private bool _loaded;

        public SfDataGrid()
        {
            Columns.CollectionChanged += OnCollectionChanged;
        }

        public event EventHandler<GridLoadedEventArgs> GridLoaded;

        public IEnumerable ItemsSource { get => (IEnumerable)GetValue(ItemsSourceProperty); set => SetValue(ItemsSourceProperty, value); }
        public Columns Columns { get; } = new Columns();
        /// <summary>
        /// Never read: rows are built only from Columns, so nothing is generated here, unlike the
        /// real SfDataGrid, which makes columns from item properties when this is true.
        /// </summary>
        public bool AutoGenerateColumns { get; set; } = true;
        /// <summary>
        /// Like GridStyle and each column's Width, ColumnSizer and Padding, this is never read, so
        /// the stub does no column sizing or row colouring.
        /// </summary>
        public double DefaultColumnWidth { get; set; } = 100d;
        public DataGridStyle GridStyle { get; set; } = new DataGridStyle();

        public override IEnumerable<Element> LogicalChildren
        {
            get
            {
                Sf.WhenOnScreen(this, ref _loaded, () => GridLoaded?.Invoke(this, new GridLoadedEventArgs()));
                return _rows;
            }
        }

        private void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            Realise();
        }

        private void Realise()
        {
            Sf.Drop(_rows);
            _rows = new List<StackLayout> { Row(null, Columns.Select(Header)) };
            foreach (var item in ItemsSource?.Cast<object>() ?? Enumerable.Empty<object>())
            {
                _rows.Add(Row(item, Columns.Select(Cell)));
            }
        }

        private StackLayout Row(object item, IEnumerable<View> cells)
        {
            var row = new StackLayout { Orientation = StackOrientation.Horizontal };
            if (item != null)
            {
                row.BindingContext = item;
            }
            row.Parent = this;
            foreach (var cell in cells.Where(c => c != null))
            {
                row.Children.Add(cell);
            }
            return row;
        }

        private View Header(GridColumn column)
        {
            return column is GridTemplateColumn t && t.HeaderTemplate != null
                ? Sf.Realise(t.HeaderTemplate, null)
                : new Label { Text = column.HeaderText ?? column.MappingName };
        }

        private View Cell(GridColumn column)
        {
            if (column is GridTemplateColumn t && t.CellTemplate != null)
            {
                return Sf.Realise(t.CellTemplate, null);
            }
            var label = new Label();
            label.SetBinding(Label.TextProperty, column.MappingName);
            return label;
        }
    }
}
