/*
 * Shows gray hint text in an empty TextBox by replacing its Background with a VisualBrush that
 * draws the hint over the BackgroundColor brush. When the box has text or focus, the plain
 * BackgroundColor brush is put back. The Placeholder change callback wires TextChanged, LostFocus
 * and GotFocus handlers and keeps the first two per text box in a ConditionalWeakTable, so a later
 * change can unhook them. BackgroundColor is the real fill: these handlers overwrite Background,
 * so a brush set directly on Background is replaced at the next focus or text event.
 */
using System;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace DTDR_Next.Control
{

    /// <summary>
    /// PlaceholderTextBox.xaml の相互作用ロジック
    /// </summary>
    public partial class PlaceholderTextBox : TextBox
    {
        // BackgroundColorプロパティの依存関係プロパティ
        /// <summary>
        /// This CLR wrapper reads and writes BackgroundColorProperty, so setting it from code
        /// fires the same change callback as XAML.
        /// </summary>
        public Brush BackgroundColor
        {
            get { return (Brush)GetValue(BackgroundColorProperty); }
            set
            {
                SetValue(BackgroundColorProperty, value);
            }
        }
        public static readonly DependencyProperty BackgroundColorProperty =
            DependencyProperty.Register("BackgroundColor", typeof(Brush), typeof(PlaceholderTextBox), new PropertyMetadata(null, OnBackgroundColorChanged));
        private static void OnBackgroundColorChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            if ((sender as System.Windows.Controls.TextBox) is not { } textbox)
                return;
            Brush newColor = e.NewValue as Brush;
            string placeHolder = GetPlaceHolderText(textbox);

            // 追加された背景色
            if (string.IsNullOrEmpty(placeHolder))
            {
                textbox.Background = newColor;
            }
            else
            {
                // With a hint set, an empty box keeps the hint brush, whatever its focus.
                // CreateVisualBrush reads the newly stored BackgroundColor as its fill, so the
                // color change still shows behind the hint.
                if (string.IsNullOrEmpty(textbox.Text))
                {
                    textbox.Background = CreateVisualBrush(placeHolder, textbox);
                }
                else
                {
                    textbox.Background = newColor;
                }
            }
        }

        // Placeholderプロパティの依存関係プロパティ
        public string Placeholder
        {
            get { return (string)GetValue(PlaceholderProperty); }
            set
            {
                SetValue(PlaceholderProperty, value);
            }
        }
        public static readonly DependencyProperty PlaceholderProperty =
            DependencyProperty.Register("Placeholder", typeof(string), typeof(PlaceholderTextBox), new PropertyMetadata(null, OnPlaceHolderChanged));
        /// <summary>
        /// Keys on the text box without keeping it alive. The value holds the TextChanged handler
        /// first and the LostFocus handler second, and the removal casts depend on that order.
        /// </summary>
        private static readonly ConditionalWeakTable<TextBox, Delegate[]> _placeHolderHandlers = new();
        /// <summary>
        /// The handlers added by an earlier call are kept per text box and removed before new
        /// ones are added, so only the current hint is painted.
        /// </summary>
        private static void OnPlaceHolderChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            if ((sender as TextBox) is not { } textbox)
                return;

            string newPlaceHolder = e.NewValue as string;
            // The old closures captured the previous hint text, so they must be unhooked or they
            // would keep painting the old hint.
            if (_placeHolderHandlers.TryGetValue(textbox, out var oldHandlers))
            {
                textbox.TextChanged -= (TextChangedEventHandler)oldHandlers[0];
                textbox.LostFocus -= (RoutedEventHandler)oldHandlers[1];
                _placeHolderHandlers.Remove(textbox);
            }
            // Both closures capture this hint text. For an empty hint they are created but never
            // attached or stored.
            var eventHandler = CreateEventHandler(newPlaceHolder);
            var lostFocusHandler = CreateLostFocusEventHandler(newPlaceHolder);

            if (string.IsNullOrEmpty(newPlaceHolder))
            {
                // TextBox_GotFocus is one static method, so removing it by identity works no
                // matter how often it was added.
                textbox.GotFocus -= TextBox_GotFocus;

                // BackgroundColor defaults to null, so a box with no BackgroundColor set ends with
                // a null Background.
                textbox.Background = GetBackgroundColorBrush(textbox);
                return;
            }

            // Every non-empty value adds one set of handlers; the earlier set was removed above.
            textbox.TextChanged += eventHandler;
            textbox.LostFocus += lostFocusHandler;
            // Removing before adding keeps exactly one GotFocus subscription across repeated hint
            // changes, because removing an absent handler does nothing.
            textbox.GotFocus -= TextBox_GotFocus;
            textbox.GotFocus += TextBox_GotFocus;
            // ConditionalWeakTable.Add throws if the key is already present; the Remove above
            // guarantees it is absent.
            _placeHolderHandlers.Add(textbox, new Delegate[] { eventHandler, lostFocusHandler });

            if (string.IsNullOrEmpty(textbox.Text))
            {
                textbox.Background = CreateVisualBrush(newPlaceHolder, textbox);
            }
            else
            {
                textbox.Background = GetBackgroundColorBrush(textbox);
            }
        }
        /// <summary>
        /// On focus the plain background is restored, so the hint disappears while the user types.
        /// </summary>
        private static void TextBox_GotFocus(object sender, RoutedEventArgs e)
        {
            if ((sender as TextBox) is not { } textbox)
                return;

            textbox.Background = GetBackgroundColorBrush(textbox);
        }

        private static TextChangedEventHandler CreateEventHandler(string placeHolder)
        {
            return (sender, e) =>
            {
                if ((sender as TextBox) is not { } textbox)
                    return;

                // The hint returns only when the box is empty and unfocused. Clearing the text
                // from code on an unfocused box shows it. Deleting the last character while typing
                // keeps the plain background until focus is lost.
                if (string.IsNullOrEmpty(textbox.Text) && !textbox.IsFocused)
                {
                    textbox.Background = CreateVisualBrush(placeHolder, textbox);
                }
                else
                {
                    textbox.Background = GetBackgroundColorBrush(textbox);
                }

            };
        }
        private static RoutedEventHandler CreateLostFocusEventHandler(string placeHolder)
        {
            return (sender, e) =>
            {
                if ((sender as TextBox) is not { } textbox)
                    return;

                // Leaving an empty box shows the hint again; leaving one with text keeps the plain
                // fill.
                if (string.IsNullOrEmpty(textbox.Text))
                {
                    textbox.Background = CreateVisualBrush(placeHolder, textbox);
                }
                else
                {
                    textbox.Background = GetBackgroundColorBrush(textbox);
                }
            };
        }
        private static VisualBrush CreateVisualBrush(string placeHolder, TextBox textBox)
        {
            // Left padding follows the box's own padding plus 5. With the constructor's left
            // padding of 3, the label starts at 8.
            TextBlock placeHolderLabel = new()
            {
                Text = placeHolder,
                Padding = new Thickness(textBox.Padding.Left + 5, textBox.Padding.Top, 500, textBox.Padding.Bottom),
                Foreground = new SolidColorBrush(Colors.Gray),
                HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch,
                VerticalAlignment = System.Windows.VerticalAlignment.Center,
                FontSize = textBox.FontSize,
                FontFamily = textBox.FontFamily,
            };

            // When the box's Width and Height are not set explicitly they are NaN, and the border
            // then sizes to the label.
            Border border = new()
            {
                Child = placeHolderLabel,
                Width = textBox.Width,
                Height = textBox.Height,
                Background = GetBackgroundColorBrush(textBox)
            };

            VisualBrush visualBrush = new(border);
            // With Stretch None the label is drawn at natural size and not scaled to the box. The
            // alignments put it at the left and centered vertically.
            visualBrush.Stretch = Stretch.None;
            visualBrush.TileMode = TileMode.None;
            visualBrush.AlignmentX = AlignmentX.Left;
            visualBrush.AlignmentY = AlignmentY.Center;
            return visualBrush;
        }

        private static void SetPlaceHolderText(TextBox textbox, string placeHolder)
        {
            textbox.SetValue(PlaceholderProperty, placeHolder);
        }
        /// <summary>
        /// Both getters use an as cast, so they return null when the value is unset.
        /// </summary>
        public static string GetPlaceHolderText(TextBox textBox)
        {
            return textBox.GetValue(PlaceholderProperty) as string;
        }
        private static void SetBackgroundColorBrush(TextBox textbox, Brush backgroundColor)
        {
            textbox.SetValue(BackgroundColorProperty, backgroundColor);
        }
        public static Brush GetBackgroundColorBrush(TextBox textBox)
        {
            return textBox.GetValue(BackgroundColorProperty) as Brush;
        }
        /// <summary>
        /// Values set in markup where the box is used are applied after this constructor, so they
        /// override these defaults.
        /// </summary>
        public PlaceholderTextBox()
        {
            this.Padding = new Thickness(3, 0, 0, 0);
            this.BorderThickness = new Thickness(0);
            this.VerticalContentAlignment = System.Windows.VerticalAlignment.Center;
        }
    }
}
