/*
 * A window that lists third-party license texts. On construction it reads nine text files bundled
 * as application resources. Each file goes whole into the element of the same name, and a button
 * handler closes the window.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;

namespace DTDR_Next.view.page
{
	/// <summary>
	/// OssInfo.xaml の相互作用ロジック
	/// </summary>
	public partial class OssInfo : Window
	{
        public OssInfo()
		{
			this.InitializeComponent();
			// InitializeComponent must run first because it creates the named elements assigned
			// below. The relative URI is resolved against the application's resources. Each using
			// block disposes its reader, and with it the resource stream, before the next file is
			// opened.
			using (StreamReader sr = new StreamReader(Application.GetResourceStream(new Uri("/Licenses/FOSS/DotNet6.txt", UriKind.Relative)).Stream))
			{
                this.DotNet6.Text = sr.ReadToEnd();
			}
			// Same pattern as above. Adding a license means adding a resource file, a matching
			// named element and one more block like this.
			using (StreamReader sr = new StreamReader(Application.GetResourceStream(new Uri("/Licenses/FOSS/DotNetZip.txt", UriKind.Relative)).Stream))
			{
				this.DotNetZip.Text = sr.ReadToEnd();
			}
			using (StreamReader sr = new StreamReader(Application.GetResourceStream(new Uri("/Licenses/FOSS/MahAppsMetro.txt", UriKind.Relative)).Stream))
			{
				this.MahAppsMetro.Text = sr.ReadToEnd();
			}
			using (StreamReader sr = new StreamReader(Application.GetResourceStream(new Uri("/Licenses/FOSS/MaterialDesignColors.txt", UriKind.Relative)).Stream))
			{
				this.MaterialDesignColors.Text = sr.ReadToEnd();
			}
			using (StreamReader sr = new StreamReader(Application.GetResourceStream(new Uri("/Licenses/FOSS/MaterialDesignThemes.txt", UriKind.Relative)).Stream))
			{
				this.MaterialDesignThemes.Text = sr.ReadToEnd();
			}
			using (StreamReader sr = new StreamReader(Application.GetResourceStream(new Uri("/Licenses/FOSS/MaterialDesignThemesMahApps.txt", UriKind.Relative)).Stream))
			{
				this.MaterialDesignThemesMahApps.Text = sr.ReadToEnd();
			}
			using (StreamReader sr = new StreamReader(Application.GetResourceStream(new Uri("/Licenses/FOSS/NAudio.txt", UriKind.Relative)).Stream))
			{
				this.NAudio.Text = sr.ReadToEnd();
			}
			using (StreamReader sr = new StreamReader(Application.GetResourceStream(new Uri("/Licenses/FOSS/PDFsharp.txt", UriKind.Relative)).Stream))
			{
				this.PDFsharp.Text = sr.ReadToEnd();
			}
			using (StreamReader sr = new StreamReader(Application.GetResourceStream(new Uri("/Licenses/FOSS/WpfAnimatedGif.txt", UriKind.Relative)).Stream))
			{
				this.WpfAnimatedGif.Text = sr.ReadToEnd();
			}
		}

		/// <summary>
		/// Closes only this window, not the application.
		/// </summary>
		private void CloseBtn_Click(object sender, RoutedEventArgs e)
		{
			this.Close();
		}
	}
}
