using System.Windows;

namespace BrataVan.Utils.UI;

/// <summary>
/// A question with Continue and Cancel. The caller sets Title and the text of textBox, shows it
/// with ShowDialog and then reads ContinueClicked.
/// </summary>
public partial class BH_InfoDialog : Window
{
	/// <summary>
	/// True only after Continue; Cancel or closing the window leaves it false.
	/// </summary>
	public bool ContinueClicked { get; private set; }

	public BH_InfoDialog()
	{
		InitializeComponent();
	}

	private void ContinueButton_Click(object sender, RoutedEventArgs e)
	{
		ContinueClicked = true;
		Close();
	}

	private void CancelButton_Click(object sender, RoutedEventArgs e) => Close();
}
