using System.IO.MemoryMappedFiles;
using System.Windows;

namespace Bradavex.Welrodor.Ruler
{
	/// <summary>Interaction logic for App.xaml</summary>
	public partial class App : Application
	{
		// Every running ruler is its own process; they share this small named memory-mapped file.
		private static readonly MemoryMappedFile LastActiveProcessFile = MemoryMappedFile.CreateOrOpen("Bradavex.Welrodor.Ruler.LastActiveProcessNumber", sizeof(int));
		private static readonly MemoryMappedViewAccessor LastActiveProcessView = LastActiveProcessFile.CreateViewAccessor();

		/// <summary>The process id of the ruler that was activated last, shared by all running rulers.</summary>
		public static int LastActiveProcessNumber
		{
			get { return LastActiveProcessView.ReadInt32(0); }
			set { LastActiveProcessView.Write(0, value); }
		}
	}
}
