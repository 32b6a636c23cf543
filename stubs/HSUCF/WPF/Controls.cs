// Stand-in for the framework's styled controls: the plain WPF controls, and WPF's message box.
using System.Windows;
using System.Windows.Controls;

namespace HSUCF.WPF.Controls
{
    public class HsCheckBox : CheckBox
    {
    }

    public class HsTextBox : TextBox
    {
    }

    public class HsButton : Button
    {
    }

    public static class HsMessageBox
    {
        public static MessageBoxResult Show(string text, string caption, MessageBoxButton button)
        {
            return MessageBox.Show(text, caption, button);
        }

        public static MessageBoxResult Show(Window owner, string text)
        {
            return MessageBox.Show(owner, text);
        }
    }
}
