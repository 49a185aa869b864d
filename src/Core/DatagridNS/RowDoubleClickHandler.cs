/*
 * Attached property that makes a DataGrid call a named public method on its DataContext when a
 * selected row is double-clicked. The first time MethodName is set on a grid, a handler is created
 * that subscribes each row as it loads and unsubscribes it as it unloads. The method is looked up
 * by reflection on every click and invoked with no arguments.
 */
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Indbo.Core.DatagridNS
{
    public sealed class RowDoubleClickHandler : FrameworkElement
    {
        public RowDoubleClickHandler(DataGrid dataGrid)
        {
            MouseButtonEventHandler doubleClickHandler = (sender, args) =>
            {
                // Double-clicks on rows that are not selected are ignored.
                if (sender is DataGridRow row && row.IsSelected)
                {
                    string methodName = GetMethodName(dataGrid);
                    // GetMethod finds public methods only, and it throws AmbiguousMatchException
                    // if the name is overloaded. Invoking with null arguments requires a
                    // parameterless method.
                    var mInfo = dataGrid.DataContext.GetType().GetMethod(methodName);
                    if (mInfo == null)
                    {
                        throw new MissingMethodException(methodName);
                    }
                    mInfo.Invoke(dataGrid.DataContext, null);
                }
            };

            dataGrid.LoadingRow += (s, e) =>
            {
                e.Row.MouseDoubleClick += doubleClickHandler;
            };

            // Removing the handler stops a recycled row container from collecting a second
            // subscription when it loads again, which would call the method twice per
            // double-click.
            dataGrid.UnloadingRow += (s, e) =>
            {
                e.Row.MouseDoubleClick -= doubleClickHandler;
            };
        }

        public static readonly DependencyProperty MethodNameProperty =
            DependencyProperty.RegisterAttached("MethodName", typeof(string), typeof(RowDoubleClickHandler), new PropertyMetadata((o, e) =>
            {
                // The row handlers are hooked once per grid; a later name is read at click time.
                if (o is DataGrid dataGrid && e.OldValue == null)
                {
                    // The instance is not kept; only the closures subscribed to the grid's events
                    // stay alive.
                    new RowDoubleClickHandler(dataGrid);
                }
            }));

        public static string GetMethodName(DataGrid dataGrid)
        {
            return (string)dataGrid.GetValue(MethodNameProperty);
        }
        public static void SetMethodName(DataGrid dataGrid, string value)
        {
            dataGrid.SetValue(MethodNameProperty, value);
        }
    }
}
