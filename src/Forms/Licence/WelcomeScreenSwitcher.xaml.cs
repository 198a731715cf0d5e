using System;
using System.Windows;
using System.Windows.Controls;
using MimeRo.Licensing;

namespace MimeRo.Forms.Licence
{
    /// <summary>
    /// Interaction logic for WelcomeScreenSwitcher.xaml. It opens on the first-run screen and
    /// shows the licence pages in its place.
    /// </summary>
    public partial class WelcomeScreenSwitcher
    {
        private readonly object welcomeScreen;

        public WelcomeScreenSwitcher()
        {
            InitializeComponent();

            welcomeScreen = Content;
            this.SetInteropHelperAndClosingEvent();
        }

        /// <summary>
        /// Shows the page instead of the current content and hands it the state when it is an
        /// ISwitchable page.
        /// </summary>
        public void Navigate(UserControl page, object state)
        {
            Content = page;

            if (page is ISwitchable switchable)
            {
                switchable.UtilizeState(state);
            }
        }

        /// <summary>
        /// Goes back to the first-run screen.
        /// </summary>
        public void NavigateToWelcomeScreen()
        {
            Content = welcomeScreen;
        }

        private void StartTrial_Click(object sender, RoutedEventArgs e)
        {
            AddinModule.CurrentInstance.license = LicenseHandler.StartTrial();
            Close();
        }

        private void Activate_Click(object sender, RoutedEventArgs e)
        {
            Navigate(new Activate(), false);
        }

        /// <summary>
        /// The first run reads the add-in's licence right after this window closes. When neither a
        /// trial was started nor a code activated, the stored licence is loaded as it is, and the
        /// licence check then turns the add-in off.
        /// </summary>
        private void Window_Closed(object sender, EventArgs e)
        {
            if (AddinModule.CurrentInstance.license == null)
            {
                AddinModule.CurrentInstance.license = LicenseHandler.GetActiveLicense();
            }
        }
    }
}
