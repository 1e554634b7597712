/*
 * Adjusts the layout once at initialization: fixed row heights in gd10 with row 8 collapsed, the
 * security grid moved up, the current meter date hidden, and fMandortGrid folded into column 1.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace G3Configurator
{
    partial class MainWindow : Window
    {
        void Window_Initialized(object sender, EventArgs e)
        {
            for (var index = 1; index < 13; index++)
            {
                gd10.RowDefinitions[index].Height = new GridLength(index == 8 ? 0 : 24.7);
            }
            // Thickness is a struct, so the margin is copied, changed and assigned back.
            Thickness margin = fSecurityGrid.Margin;
            margin.Top = -13.5;
            fSecurityGrid.Margin = margin;
            fMandortGrid.Visibility = Visibility.Hidden;
            gdMonitorSetting.ColumnDefinitions[1].Width = new GridLength(1.03, GridUnitType.Star);
            fMandortGrid.SetValue(Grid.ColumnProperty, 1);
            gdMonitorSetting.ColumnDefinitions.RemoveAt(2);
            textCurrentDateMeter.Visibility = Visibility.Hidden;
            textNextDateMeter.Visibility = Visibility.Visible;

            gridDetail2_First.RowDefinitions[1].Height = new GridLength(0);
        }
    }
}
