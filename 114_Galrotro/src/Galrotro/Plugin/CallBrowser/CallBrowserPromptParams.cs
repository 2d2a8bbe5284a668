/*
 * Holds the texts CallBrowserPrompt shows: its heading, message, two checkbox labels and two
 * button captions.
 */
namespace Galrotro.Plugin.CallBrowser
{
    public struct CallBrowserPromptParams
    {
        public string HeaderText { get; set; }
        public string MessageText { get; set; }
        public string CheckBox1Text { get; set; }
        public string CheckBox2Text { get; set; }
        public string ViewButtonText { get; set; }
        public string SkipButtonText { get; set; }
    }
}
