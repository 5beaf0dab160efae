// Stand-in for the MahApps.Metro and MaterialDesignThemes controls that the program uses
// (MetroWindow, FlipView, ProgressRing, DialogHost). It is not the real libraries: it gives each
// control the plain behaviour the program relies on and nothing more.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://metro.mahapps.com/winfx/xaml/controls", "MahApps.Metro.Controls")]
[assembly: XmlnsDefinition("http://materialdesigninxaml.net/winfx/xaml/themes", "MaterialDesignThemes.Wpf")]

namespace MahApps.Metro.Controls
{
    /// <summary>A plain Window.</summary>
    public class MetroWindow : Window
    {
    }

    /// <summary>Shows only its selected item.</summary>
    public class FlipView : Selector
    {
        /// <summary>
        /// Unlike the MahApps.Metro FlipView, this stub draws no previous or next buttons and no
        /// banner. Its template is only a Grid hosting the items, so the shown item changes only
        /// when the selection is set.
        /// </summary>
        public FlipView()
        {
            Template = CreateTemplate();
            SelectionChanged += (s, e) => ShowSelected();
            Loaded += (s, e) =>
            {
                if (SelectedIndex < 0 && Items.Count > 0) SelectedIndex = 0;
                ShowSelected();
            };
        }

        private static ControlTemplate CreateTemplate()
        {
            var template = new ControlTemplate(typeof(FlipView));
            var panel = new FrameworkElementFactory(typeof(Grid));
            panel.SetValue(Panel.IsItemsHostProperty, true);
            template.VisualTree = panel;
            return template;
        }

        private void ShowSelected()
        {
            for (int i = 0; i < Items.Count; i++)
            {
                if (ItemContainerGenerator.ContainerFromIndex(i) is UIElement element)
                {
                    element.Visibility = i == SelectedIndex ? Visibility.Visible : Visibility.Collapsed;
                }
            }
        }

        protected override void OnItemsChanged(System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            base.OnItemsChanged(e);
            Dispatcher.BeginInvoke(ShowSelected);
        }
    }

    /// <summary>A busy indicator: visible while IsActive.</summary>
    public class ProgressRing : ProgressBar
    {
        public static readonly DependencyProperty IsActiveProperty = DependencyProperty.Register(
            nameof(IsActive), typeof(bool), typeof(ProgressRing),
            new PropertyMetadata(true, (d, e) => ((ProgressRing)d).Visibility = (bool)e.NewValue ? Visibility.Visible : Visibility.Collapsed));

        /// <summary>
        /// This stub draws an indeterminate 60 by 8 progress bar, not the animated ring of dots
        /// that the MahApps.Metro ProgressRing shows.
        /// </summary>
        public ProgressRing()
        {
            IsIndeterminate = true;
            Width = 60;
            Height = 8;
        }

        public bool IsActive
        {
            get => (bool)GetValue(IsActiveProperty);
            set => SetValue(IsActiveProperty, value);
        }
    }
}

namespace MaterialDesignThemes.Wpf
{
    /// <summary>
    /// Shows a dialog over its content. OpenDialogCommand shows the command parameter, or
    /// DialogContent when the parameter is null; CloseDialogCommand hides it.
    /// </summary>
    public class DialogHost : ContentControl
    {
        /// <summary>
        /// This stub has no IsOpen property, unlike the MaterialDesignThemes DialogHost, so the
        /// dialog is shown and hidden only through these two commands.
        /// </summary>
        public static readonly RoutedCommand OpenDialogCommand = new RoutedCommand(nameof(OpenDialogCommand), typeof(DialogHost));
        public static readonly RoutedCommand CloseDialogCommand = new RoutedCommand(nameof(CloseDialogCommand), typeof(DialogHost));

        public static readonly DependencyProperty DialogContentProperty = DependencyProperty.Register(
            nameof(DialogContent), typeof(object), typeof(DialogHost));

        private readonly ContentPresenter _dialog = new ContentPresenter();
        private readonly Grid _overlay = new Grid { Visibility = Visibility.Collapsed };

        static DialogHost()
        {
            CommandManager.RegisterClassCommandBinding(typeof(DialogHost), new CommandBinding(OpenDialogCommand, (s, e) => ((DialogHost)s).Open(e.Parameter)));
            CommandManager.RegisterClassCommandBinding(typeof(DialogHost), new CommandBinding(CloseDialogCommand, (s, e) => ((DialogHost)s).Close()));
        }

        public DialogHost()
        {
            _overlay.Children.Add(new Border { Background = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromArgb(0x80, 0, 0, 0)) });
            _dialog.HorizontalAlignment = HorizontalAlignment.Center;
            _dialog.VerticalAlignment = VerticalAlignment.Center;
            _overlay.Children.Add(new Border { Background = System.Windows.SystemColors.WindowBrush, HorizontalAlignment = HorizontalAlignment.Center, VerticalAlignment = VerticalAlignment.Center, Child = _dialog });
            var template = new ControlTemplate(typeof(DialogHost));
            var root = new FrameworkElementFactory(typeof(Grid));
            root.AppendChild(new FrameworkElementFactory(typeof(ContentPresenter)));
            template.VisualTree = root;
            Template = template;
        }

        public object? DialogContent
        {
            get => GetValue(DialogContentProperty);
            set => SetValue(DialogContentProperty, value);
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            if (System.Windows.Media.VisualTreeHelper.GetChildrenCount(this) > 0
                && System.Windows.Media.VisualTreeHelper.GetChild(this, 0) is Grid root && !root.Children.Contains(_overlay))
            {
                root.Children.Add(_overlay);
            }
        }

        private void Open(object? parameter)
        {
            _dialog.Content = parameter ?? DialogContent;
            _overlay.Visibility = Visibility.Visible;
        }

        private void Close()
        {
            _overlay.Visibility = Visibility.Collapsed;
            _dialog.Content = null;
        }
    }
}
