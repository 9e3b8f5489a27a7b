/*
 * Fills a WPF ComboBox with choices and selects index 0. The choices are either the numbers 1 to
 * maxEntry or a given item list, with an optional "All" entry first. The count overload hides the
 * box when there is at most one entry, and otherwise passes the numbers as strings to the list
 * overload. Metric type enum items are shown by their description rather than their raw value.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using InterOp.Logic.Utils;

namespace VelocityAnalysisPanelWPF
{

    class ComboBoxLogic
    {
        public static void AddOptionsToComboBox(ComboBox myComboBox, int maxEntry, bool addAggregateOptions = true)
        {
            // With maxEntry of 1 or less there is nothing to choose, so the box is collapsed and
            // its existing items are left unchanged.
            if (maxEntry <= 1)
            {
                myComboBox.SelectedIndex = 0;
                myComboBox.Visibility = Visibility.Collapsed;
                return;
            }
            myComboBox.Visibility = Visibility.Visible;
            // For example, maxEntry 3 gives "1", "2", "3", and the invariant culture keeps the
            // digits independent of the user's locale.
            var values = Enumerable.Range(1, maxEntry).Select(n => n.ToString(System.Globalization.CultureInfo.InvariantCulture)).ToArray();
            AddOptionsToComboBox(myComboBox, values, addAggregateOptions);
        }

        public static void AddOptionsToComboBox(ComboBox myComboBox, object[] items, bool addAggregateOptions = true)
        {
            myComboBox.Items.Clear();

            if (addAggregateOptions)
                myComboBox.Items.Add("All");
            foreach (var item in items)
            {
                if (item is InterOp.Model.Enums.MetricType)
                    myComboBox.Items.Add(((InterOp.Model.Enums.MetricType)item).GetDescription());
                else
                    myComboBox.Items.Add(item);
            }
            myComboBox.SelectedIndex = 0;
        }
    }
}
