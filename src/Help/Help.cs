using System;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using MimeRo.Forms;
using MimeRo.Localizations;

namespace MimeRo.Help
{
    public class Help
    {
        public static void ShowTopic(string topic = null)
        {
            // CodeBase is a file URI, so LocalPath turns it into a plain path for the folder that
            // holds the help file.
            Uri _uri = new Uri(Assembly.GetExecutingAssembly().CodeBase);

            string path = Path.GetDirectoryName(_uri.LocalPath) + "\\RalteTra.chm";

            // A missing help file produces a message instead of an exception from ShowHelp.
            if (File.Exists(path))
            {
                // A null topic opens the help file at its default page.
                if (topic == null)
                {
                    System.Windows.Forms.Help.ShowHelp(null, path);
                }
                else
                {
                    System.Windows.Forms.Help.ShowHelp(null, path, HelpNavigator.Topic, topic);
                }
            }
            else
            {
                new Forms.MessageBox(Notifications.HelpFileNotFound, null).ShowDialog();
            }
        }
    }
}
