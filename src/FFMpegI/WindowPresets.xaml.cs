/*
 * A modal dialog collects a preset's name, command line and file extension. showAddNew and
 * showEdit set the caption, optionally prefill the fields, block on ShowDialog, then return what
 * AddOrEdit stored.
 */
using System.Windows;
using System.Windows.Input;

namespace FFMpegI {

    public partial class WindowPresets : Window {
	
        /// <summary>
        /// Stays null unless AddOrEdit accepts the input, so closing the window any other way
        /// returns null.
        /// </summary>
        private Preset preset = null;
	
        public WindowPresets() {
            this.InitializeComponent();
        }

        public Preset showAddNew() {
            this.Title = "Add new Preset";
            this.ButtonAddOrEdit.Content = "Add";
            this.ShowDialog();
            return this.preset;
        }

        public Preset showEdit(Preset p) {
            this.Title = "Edit preset";
            this.ButtonAddOrEdit.Content = "Edit";
            this.TextBoxPresetName.Text = p.PresetName;
            this.TextBoxCommandLine.Text = p.CommandLine;
            this.TextBoxFileExt.Text = p.FileExt;
            // Returns a new Preset built from the fields; p itself is never modified.
            this.ShowDialog();
            return this.preset;
        }

        private void ButtonAddOrEdit_Click(object sender, RoutedEventArgs e) {
            this.AddOrEdit();
        }

        private void TextBox_KeyUp(object sender, KeyEventArgs e) {
            // Enter submits the same way as clicking the button.
            if (e.Key.Equals(Key.Return)) {
                this.AddOrEdit();
            }
        }

        private void AddOrEdit() {
            // Name and command line are required; when one is empty, its storyboard plays and the
            // window stays open. The extension may be empty.
            if (this.TextBoxPresetName.Text.Length == 0) {
                (this.Resources["anim1"] as System.Windows.Media.Animation.Storyboard).Begin();
            } else if (this.TextBoxCommandLine.Text.Length == 0) {
                (this.Resources["anim2"] as System.Windows.Media.Animation.Storyboard).Begin();
            } else {
                this.preset = new Preset();
                this.preset.PresetName = this.TextBoxPresetName.Text;
                this.preset.CommandLine = this.TextBoxCommandLine.Text;
                this.preset.FileExt = this.TextBoxFileExt.Text;
                this.Close();
            }
        }
    }
}
