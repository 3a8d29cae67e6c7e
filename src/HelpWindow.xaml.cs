using System.Windows;

namespace Bradavex.Welrodor.Ruler
{
	/// <summary>A short help on using the ruler.</summary>
	public partial class HelpWindow : Window
	{
		public HelpWindow()
		{
			InitializeComponent();
		}
	}
}
