using System.Windows;

namespace ZalbeZo;

/// <summary>
/// Interaction logic for App.xaml
/// </summary>
public partial class App : Application
{
}
