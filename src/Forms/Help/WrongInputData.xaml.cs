using System.Text.RegularExpressions;
using System.Windows;

namespace MimeRo.Forms.Help
{
    /// <summary>
    /// Interaction logic for WrongInputData.xaml
    /// </summary>
    public partial class WrongInputData
    {
        private readonly HelpTopic topic;

        /// <summary>
        /// Names the help topic in words, for example PartWholeAnalysis as "Part Whole Analysis".
        /// </summary>
        public WrongInputData(HelpTopic topic)
        {
            InitializeComponent();

            this.topic = topic;
            TopicName.Text = Regex.Replace(topic.ToString(), "(\\B[A-Z])", " $1");
            this.SetInteropHelperAndClosingEvent();
        }

        /// <summary>
        /// Each topic is the help file page named after the enum member.
        /// </summary>
        private void OpenHelp_Click(object sender, RoutedEventArgs e)
        {
            Close();
            MimeRo.Help.Help.ShowTopic(topic + ".htm");
        }

        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
