using System.Windows;

namespace Bradavex.Welrodor.Ruler
{
	/// <summary>Edits a ruler's configuration directly; the caller restores it when the result is not true.</summary>
	public partial class ConfigurationWindow : Window
	{
		public ConfigurationWindow()
		{
			InitializeComponent();
		}

		public bool? ShowDialog(ConfigurationViewModel configuration)
		{
			DataContext = configuration;
			return ShowDialog();
		}

		private void OnOkClick(object sender, RoutedEventArgs e)
		{
			DialogResult = true;
		}
	}
}
