/*
 * Converter for a TreeViewItem's ItemsPresenter: items whose container belongs directly to a
 * TreeView get a vertical panel, deeper ones a horizontal one.
 */
using System;
using System.Windows.Data;
using System.Windows.Controls;
using System.Windows;
using System.Globalization;

namespace XSpliteS.GUII
{
    public class ItemsPanelOrientationConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            ItemsPresenter presenter = value as ItemsPresenter;
            if (presenter == null)
                return Binding.DoNothing;

            TreeViewItem treeViewItem = presenter.TemplatedParent as TreeViewItem;
            if (treeViewItem == null)
                return Binding.DoNothing;

            // Finds the ItemsControl that owns this item; only top-level items are owned by the
            // TreeView itself.
            bool isTreeControl = (ItemsControl.ItemsControlFromItemContainer(treeViewItem)) is TreeView;

            return isTreeControl ? Orientation.Vertical : Orientation.Horizontal;
        }

        /// <summary>
        /// Only one-way binding is supported.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException("Cannot convert back.");
        }
    }
}
