using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Markup;
using Res = CloudStoragePicker.Properties.Resources;

namespace CloudStoragePicker
{
    /// <summary>
    /// The looks of a pane's file list, for the list controls of every pane version: the view
    /// (their ViewPropertyName: 0 tall rows, 1 table, 2 icons) and the table's columns (their
    /// TableViewColumnsPropertyName flags: 1 check box, 2 name, 4 type, 8 date modified, 16 size).
    /// The rows are the version's entries; the templates bind their Name, Icon, JumboIcon, Type,
    /// Time, Size and IsEditingNameMode (a row being renamed shows a text box, named
    /// "EditNameTextBox", over its name; what is typed goes to the row's Name at once).
    /// </summary>
    public static class CloudListViewLayout
    {
        const int Table = 1, Icon = 2;
        const int CheckBoxColumn = 1, NameColumn = 2, TypeColumn = 4, ModifiedColumn = 8, SizeColumn = 16;

        const string Xmlns = "xmlns='http://schemas.microsoft.com/winfx/2006/xaml/presentation' xmlns:x='http://schemas.microsoft.com/winfx/2006/xaml'";
        const string NameCell =
            "<Grid><TextBlock Text='{Binding Name}' VerticalAlignment='Center' TextTrimming='CharacterEllipsis'/>" +
            "<TextBox x:Name='EditNameTextBox' Text='{Binding Name, UpdateSourceTrigger=PropertyChanged}' Visibility='{Binding IsEditingNameMode, Converter={StaticResource Visible}}'/></Grid>";
        const string Resources = "<DataTemplate.Resources><BooleanToVisibilityConverter x:Key='Visible'/></DataTemplate.Resources>";

        /// <summary>
        /// Shows the list in the view; the table gets the columns whose flags are set.
        /// </summary>
        public static void ChangeView(ListView list, int view, int columns)
        {
            if (view == Table)
            {
                var grid = new GridView();
                SetColumns(grid, columns);
                list.ItemTemplate = null;
                list.ItemsPanel = Panel("VirtualizingStackPanel");
                list.View = grid;
                return;
            }
            list.View = null;
            if (view == Icon)
            {
                list.ItemsPanel = Panel("WrapPanel");
                list.ItemTemplate = Template("<StackPanel Width='96'><Image Source='{Binding JumboIcon}' Width='64' Height='64'/>" + NameCell + "</StackPanel>");
                ScrollViewer.SetHorizontalScrollBarVisibility(list, ScrollBarVisibility.Disabled);
            }
            else
            {
                list.ItemsPanel = Panel("VirtualizingStackPanel");
                list.ItemTemplate = Template("<DockPanel><Image Source='{Binding Icon}' Width='32' Height='32' Margin='2'/>" +
                    "<StackPanel VerticalAlignment='Center'>" + NameCell + "<TextBlock Text='{Binding Type}' Opacity='0.7'/></StackPanel></DockPanel>");
            }
        }

        /// <summary>
        /// Adds or removes the table's column of the flag (the table is rebuilt in flag order).
        /// </summary>
        public static int ShowColumn(ListView list, int columns, int column, bool isShow)
        {
            columns = isShow ? columns | column : columns & ~column;
            var grid = list.View as GridView;
            if (grid != null)
                SetColumns(grid, columns);
            return columns;
        }

        static void SetColumns(GridView grid, int columns)
        {
            grid.Columns.Clear();
            if ((columns & CheckBoxColumn) != 0)
                grid.Columns.Add(new GridViewColumn { CellTemplate = Template("<CheckBox IsChecked='{Binding IsSelected, RelativeSource={RelativeSource AncestorType=ListViewItem}}'/>") });
            if ((columns & NameColumn) != 0)
                grid.Columns.Add(new GridViewColumn { Header = Res.COLUMN_NAME, Width = 200, CellTemplate = Template("<DockPanel><Image Source='{Binding SmallIcon}' Width='16' Height='16' Margin='0,0,4,0'/>" + NameCell + "</DockPanel>") });
            if ((columns & TypeColumn) != 0)
                grid.Columns.Add(new GridViewColumn { Header = Res.COLUMN_TYPE, DisplayMemberBinding = new Binding("Type") });
            if ((columns & ModifiedColumn) != 0)
                grid.Columns.Add(new GridViewColumn { Header = Res.COLUMN_MODIFIED, DisplayMemberBinding = new Binding("Time") });
            if ((columns & SizeColumn) != 0)
                grid.Columns.Add(new GridViewColumn { Header = Res.COLUMN_SIZE, DisplayMemberBinding = new Binding("Size") });
        }

        static DataTemplate Template(string content)
        {
            return (DataTemplate)XamlReader.Parse("<DataTemplate " + Xmlns + ">" + Resources + content + "</DataTemplate>");
        }

        static ItemsPanelTemplate Panel(string panel)
        {
            return (ItemsPanelTemplate)XamlReader.Parse("<ItemsPanelTemplate " + Xmlns + "><" + panel + "/></ItemsPanelTemplate>");
        }
    }
}

namespace CloudStoragePicker.Properties
{
    internal static partial class Resources
    {
        internal static string COLUMN_NAME { get { return "Name"; } }
        internal static string COLUMN_TYPE { get { return "Type"; } }
        internal static string COLUMN_MODIFIED { get { return "Date modified"; } }
        internal static string COLUMN_SIZE { get { return "Size"; } }
    }
}
