using System.Windows;
using MimeRo.Licensing;

namespace MimeRo.Forms.Licence
{
    /// <summary>
    /// Interaction logic for Activate.xaml
    /// </summary>
    public partial class Activate : ISwitchable
    {
        public Activate()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The state is true when the page is opened on its own (from the ribbon) and false when it
        /// is reached from the first-run screen, which the Back button then returns to.
        /// </summary>
        public void UtilizeState(object state)
        {
            BackButton.Visibility = Equals(state, false) ? Visibility.Visible : Visibility.Collapsed;
        }

        /// <summary>
        /// LicenseHandler saves and applies the code only when it is valid; the page shows either
        /// way how it went.
        /// </summary>
        private void ActivateButton_Click(object sender, RoutedEventArgs e)
        {
            var license = LicenseHandler.Activate(LicenseCode.Text.Trim());

            Result.Text = LicenseHandler.IsValidLicense(license)
                ? "RalteTra Viewer is activated."
                : "Activation failed: " + license.Status;
        }

        private void BackButton_Click(object sender, RoutedEventArgs e)
        {
            (Window.GetWindow(this) as WelcomeScreenSwitcher)?.NavigateToWelcomeScreen();
        }
    }
}
