using System.Windows;

namespace S_Report
{
	/// <summary>
	/// Interaction logic for frmTest.xaml
	/// </summary>
	public partial class frmTest : Window
	{
		/// <summary>
		/// Test window with an empty layout grid.
		/// </summary>
		public frmTest()
		{
			InitializeComponent();
		}
	}
}
