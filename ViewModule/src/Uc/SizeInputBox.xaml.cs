/*
 * Size entry box that keeps a numeric text field and an integer Value in sync, with a unit chosen
 * from the SizeUnit values. Text typed into ValueText is parsed into Value. A change to Value,
 * from a binding or from code, rewrites the text and raises PropertyChanged for ValueText. Input
 * is limited to digits.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using ViewModule.Models;

namespace ViewModule.Uc
{
    public partial class SizeInputBox : UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// Binds two-way by default, so a parsed number typed in the box is written back to the
        /// bound source.
        /// </summary>
        public static readonly DependencyProperty ValueProperty =
            DependencyProperty.Register(
                nameof(Value),
                typeof(int),
                typeof(SizeInputBox),
                new FrameworkPropertyMetadata(
                    0,
                    FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                    OnValueChanged));

        public static readonly DependencyProperty SelectedUnitProperty =
            DependencyProperty.Register(
                nameof(SelectedUnit),
                typeof(SizeUnit),
                typeof(SizeInputBox),
                new FrameworkPropertyMetadata(
                    SizeUnit.MB,
                    FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public int Value
        {
            get => (int)GetValue(ValueProperty);
            set => SetValue(ValueProperty, value);
        }

        public SizeUnit SelectedUnit
        {
            get => (SizeUnit)GetValue(SelectedUnitProperty);
            set => SetValue(SelectedUnitProperty, value);
        }

        /// <summary>
        /// Lists every SizeUnit value, for a unit picker to bind to.
        /// </summary>
        public Array Units => Enum.GetValues(typeof(SizeUnit));


        private string _valueText;

        public string ValueText
        {
            get => _valueText;
            set
            {
                if (_valueText != value)
                {
                    _valueText = value;
                    OnPropertyChanged();

                    // Text that does not parse, including an empty box or a number too large for
                    // int, leaves Value at its last valid number.
                    if (int.TryParse(value, out var intValue)) Value = intValue;
                }
            }
        }

        public SizeInputBox()
        {
            InitializeComponent();
        }

        private static void OnValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var control = (SizeInputBox)d;
            // Writing the field directly instead of through ValueText keeps the new text from
            // being parsed and written back to Value a second time.
            control._valueText = control.Value.ToString("G");
            control.OnPropertyChanged(nameof(ValueText));
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        private void TextBox_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Any typed text with a non-digit character is rejected, so a minus sign or a decimal
            // point cannot be entered by typing.
            e.Handled = new Regex("[^0-9]+").IsMatch(e.Text);
        }
    }
}
