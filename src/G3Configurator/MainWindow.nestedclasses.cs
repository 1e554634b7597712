/*
 * Two helpers that carry one configuration key between the worker thread and the UI thread; each
 * is filled in and its Execute is run through Dispatcher.Invoke. ConfigInfo reads the control
 * registered for the key in Owner._configFields into Value, the text sent to the device.
 * ConfigUpdate writes a received Value into that control. Both apply the same per-key rules, so
 * the two directions must change together: wait-time combos use the Owner's lookup tables, some
 * combos use the plain selected position, and a CONFIG13_02 combo always uses
 * Constants.DEFAULT_VALUE.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace G3Configurator
{
    partial class MainWindow
    {
        /// <summary>
        /// Read direction. The caller must set Value beforehand, because an unregistered key, or a
        /// control that is neither a TextBox nor a ComboBox, leaves it unchanged.
        /// </summary>
        sealed class ConfigInfo
        {
            public string Index;
            public string Value;
            public MainWindow Owner;

            public void Execute()
            {
                if (Owner._configFields.ContainsKey(Index))
                {
                    FrameworkElement obj = Owner._configFields[Index];
                    if (obj is TextBox)
                    {
                        Value = (obj as TextBox).Text;
                    }
                    else if (obj is ComboBox)
                    {
                        ComboBox comboObj = obj as ComboBox;
                        if (Index.Equals(Fields.CONFIG10_05) || Index.Equals(Fields.CONFIG10_09))
                        {
                            // The combo position indexes the table, so position 2 sends "1000"
                            // from REALTIME_WAIT_INDEX; the item text is not used.
                            Value = Owner.REALTIME_WAIT_INDEX[comboObj.SelectedIndex].ToString();
                        }
                        else if (Index.Equals(Fields.CONFIG11_06) || Index.Equals(Fields.CONFIG12_06))
                        {
                            Value = Owner.LCSATT_WAIT_INDEX[comboObj.SelectedIndex].ToString();
                        }
                        else if (Index.Equals(Fields.CONFIG11_05) || Index.Equals(Fields.CONFIG12_05))
                        {
                            // Sends the position itself, formatted with FORMAT_NUMBER, so
                            // ConfigUpdate can restore it by parsing.
                            Value = String.Format(Constants.FORMAT_NUMBER, comboObj.SelectedIndex);
                        }
                        else if (Index.Equals(Fields.CONFIG10_08) || Index.Equals(Fields.CONFIG10_12) || Index.Equals(Fields.CONFIG10_13))
                        {
                            Value = String.Format(Constants.FORMAT_NUMBER, comboObj.SelectedIndex);
                        }
                        else if (Index.Equals(Fields.CONFIG13_02))
                        {
                            Value = Constants.DEFAULT_VALUE;
                        }
                        else
                        {
                            Value = comboObj.Text;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Write direction, used for each key=value reply. Unlike ConfigInfo it looks the key up
        /// with the indexer, so a key missing from _configFields raises KeyNotFoundException.
        /// TextBlock targets are also handled here.
        /// </summary>
        sealed class ConfigUpdate
        {
            public string Index;
            public string Value;
            public MainWindow Owner;

            public void Execute()
            {
                FrameworkElement obj = Owner._configFields[Index];
                if (obj is TextBox)
                {
                    (obj as TextBox).Text = Value;
                }
                else if (obj is TextBlock)
                {
                    (obj as TextBlock).Text = Value;
                }
                else if (obj is ComboBox)
                {
                    ComboBox comboObj = obj as ComboBox;
                    if (Index.Equals(Fields.CONFIG10_05) || Index.Equals(Fields.CONFIG10_09))
                    {
                        int index = 0;
                        int result;
                        // A non-numeric Value leaves position 0. A number picks the first table
                        // entry not smaller than it, and anything above the last entry picks the
                        // last: "3000" gives position 4 (5000), "0" gives 0 and "999999" gives 7.
                        // The search needs the table in ascending order.
                        if (Int32.TryParse(Value, out result))
                        {
                            index = Owner.REALTIME_WAIT_INDEX.Length - 1;
                            for (int j = 0; j < Owner.REALTIME_WAIT_INDEX.Length; j++)
                            {
                                if (result <= Owner.REALTIME_WAIT_INDEX[j])
                                {
                                    index = j;
                                    break;
                                }
                            }
                        }
                        comboObj.SelectedIndex = index;
                    }
                    else if (Index.Equals(Fields.CONFIG11_06) || Index.Equals(Fields.CONFIG12_06))
                    {
                        // Same search over LCSATT_WAIT_INDEX: "45000" gives position 2 (60000),
                        // "0" gives 0, and values beyond the last entry give position 9.
                        int index = 0;
                        int result;
                        if (Int32.TryParse(Value, out result))
                        {
                            index = Owner.LCSATT_WAIT_INDEX.Length - 1;
                            for (int j = 0; j < Owner.LCSATT_WAIT_INDEX.Length; j++)
                            {
                                if (result <= Owner.LCSATT_WAIT_INDEX[j])
                                {
                                    index = j;
                                    break;
                                }
                            }
                        }
                        comboObj.SelectedIndex = index;
                    }
                    else if (Index.Equals(Fields.CONFIG11_05) || Index.Equals(Fields.CONFIG12_05))
                    {
                        int index = 0;
                        // TryParse writes 0 on failure, so bad text selects the first item; the
                        // number is not range-checked here.
                        Int32.TryParse(Value, out index);
                        comboObj.SelectedIndex = index;
                    }
                    else if (Index.Equals(Fields.CONFIG10_08) || Index.Equals(Fields.CONFIG10_12) || Index.Equals(Fields.CONFIG10_13))
                    {
                        int index = 0;
                        Int32.TryParse(Value, out index);
                        // Clamped to positions 0–2: "5" gives 2 and "-1" gives 0.
                        comboObj.SelectedIndex = Math.Max(Math.Min(index, 2), 0);
                    }
                    else if (Index.Equals(Fields.CONFIG13_02))
                    {
                        // The received value is ignored for this key.
                        comboObj.Text = Constants.DEFAULT_VALUE;
                    }
                    else
                    {
                        comboObj.Text = Value;
                    }
                }
            }
        }
    }
}
