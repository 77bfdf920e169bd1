/*
 * Code-behind with no logic; the panel's controls are declared in XAML.
 */
using System.Windows.Controls;

namespace AudioConverter.Control
{
	/// <summary>
	/// CompressionControl.xaml 的交互逻辑
	/// </summary>
	public partial class CompressionControl : UserControl
	{
		public CompressionControl()
		{
			InitializeComponent();
		}
	}
}
