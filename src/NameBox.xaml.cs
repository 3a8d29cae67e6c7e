using System.Windows;

namespace Bradavex.Welrodor.Ruler
{
	/// <summary>Asks for the name the ruler is saved under.</summary>
	public partial class NameBox : Window
	{
		public NameBox()
		{
			InitializeComponent();
		}

		private void OnOkClick(object sender, RoutedEventArgs e)
		{
			DialogResult = true;
		}
	}
}
