using System.Windows;
using System.Windows.Controls;

namespace S_Report
{
}
