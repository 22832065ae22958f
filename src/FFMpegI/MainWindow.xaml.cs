/*
 * Drives a window that turns an input file, an output path and a chosen preset into an ffmpeg
 * command line, and keeps the presets in a binary file next to the executable. Presets are read
 * into the combo box when the window loads and written back from it when the window closes, so the
 * combo box items are the working copy in between. Adding and editing go through a WindowPresets
 * dialog owned by this window. Start runs ffmpeg directly, while preview pipes ffmpeg into ffplay
 * through cmd. Missing inputs are signalled by playing storyboards from the window's resources
 * rather than by message boxes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Diagnostics;
using System.IO;
using System.Threading;

namespace FFMpegI
{
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Created once in the constructor, so the same dialog instances serve every browse click.
        /// </summary>
        System.Windows.Forms.OpenFileDialog openFileDialog;
        System.Windows.Forms.SaveFileDialog saveFileDialog;
        /// <summary>
        /// Full path of the presets file: the startup folder plus presets.dat. Window_Loaded reads
        /// it and Window_Closed overwrites it.
        /// </summary>
        string ppath;

        // Construct
        public MainWindow()
        {
            // Builds the XAML-defined controls (TextBoxInput, ComboBoxPresets and the rest) that
            // every handler below reads.
            InitializeComponent();

            // Initialize file dialog controls
            openFileDialog = new System.Windows.Forms.OpenFileDialog();
            saveFileDialog = new System.Windows.Forms.SaveFileDialog();
            // Initialize full path of presets file
            ppath = System.Windows.Forms.Application.StartupPath + @"\presets.dat";
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Get presets from file
            try
            {
                // FileMode.Open throws if the file does not exist yet, for example on a first run;
                // the catch below then reports it and the combo box starts empty.
                using (FileStream stream = new FileStream(ppath, FileMode.Open))
                {
                    BinaryReader br = new BinaryReader(stream);
                    // Each record is three length-prefixed strings in the order name, command
                    // line, extension, matching the write order in Window_Closed. Reading goes on
                    // until the stream is exhausted, so an empty file yields no presets.
                    while (stream.Position < stream.Length)
                    {
                        // If the last record is cut short, ReadString throws; presets already
                        // added stay in the combo box, and the error is shown.
                        Preset aux = new Preset();
                        aux.PresetName = br.ReadString();
                        aux.CommandLine = br.ReadString();
                        aux.FileExt = br.ReadString();
                        ComboBoxPresets.Items.Add(aux);
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Error!", MessageBoxButton.OK, MessageBoxImage.Error);
            }

            // Check Version
            new Thread(() =>
            {
				// The version lookup runs on a separate thread so the download does not hold up
				// the window, and every failure is swallowed by the empty catch.
				try
				{
                // getVersionByProgramName throws when no matching line or version is found; that
                // exception ends here silently.
                string programVersion = (new Updater.CheckUpdate()).getVersionByProgramName(System.Windows.Forms.Application.ProductName);
                if (!programVersion.Equals(System.Windows.Forms.Application.ProductVersion))
                {
                    MessageBox.Show("An update is available for this program.\nGo to http://pelnorixcastro.example/\nto download the new version: v" + programVersion,
						"Warning!", MessageBoxButton.OK, MessageBoxImage.Warning);
                }
				} catch (Exception){ }
            }).Start();
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            // Save presets to file
            try
            {
                // FileMode.Create creates or truncates the file, so what is saved is exactly the
                // combo box contents at close, in display order.
                FileStream stream = new FileStream(ppath, FileMode.Create);
                BinaryWriter bw = new BinaryWriter(stream);
                foreach (Preset aux in ComboBoxPresets.Items)
                {
                    // Null properties are written as empty strings because
                    // BinaryWriter.Write(string) throws on null. After a reload they come back as
                    // empty strings, not null.
                    bw.Write(aux.PresetName ?? "");
                    bw.Write(aux.CommandLine ?? "");
                    bw.Write(aux.FileExt ?? "");
                }
                // Flushing pushes the writer's buffered bytes into the stream before it is closed.
                bw.Flush();
                stream.Close();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Error!", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private void MenuItemExit_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void MenuItemAbout_Click(object sender, RoutedEventArgs e)
        {
            // Show information about the current version
            MessageBox.Show("Software realized by Pelnorix Fenrevan\n" +
                            "http://pelnorixcastro.example/" +
                            "\n\nProgram: " + System.Windows.Forms.Application.ProductName +
                            "\nVersion: " + System.Windows.Forms.Application.ProductVersion +
                            "\n\nThis work is released under the terms of the Creative Commons license:\n" +
                            "Attribution-Noncommercial-No Derivative Works 3.0 Unported.\n" +
                            "Full text: http://creativecommons.org/licenses/by-nc-nd/3.0/legalcode" +
                            "\n\nThis program uses precompiled binaries of ffmpeg." +
                            "\nFor information about ffmpeg's license, go to web site: http://ffmpeg.org.",
                            "About...", MessageBoxButton.OK, MessageBoxImage.Information);
        }

        private void ButtonBrowseInput_Click(object sender, RoutedEventArgs e)
        {
            // Get the input file
            if (openFileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                // Only the path is stored; nothing checks here that the file exists.
                TextBoxInput.Text = openFileDialog.FileName;
            }
        }

        private void ButtonBrowseOutput_Click(object sender, RoutedEventArgs e)
        {
            // Get the output file
            if (saveFileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                // ButtonStart_Click appends the preset's FileExt to this text, so it acts as a
                // base name: "out" with ".avi" becomes "out.avi".
                TextBoxOutput.Text = saveFileDialog.FileName;
            }
        }

        private void ButtonAddPreset_Click(object sender, RoutedEventArgs e)
        {
            // Open WindowPresets as a dialog for add new preset
            WindowPresets wp = new WindowPresets();
            wp.Owner = this;
            // A null result adds nothing to the list.
            Preset aux = wp.showAddNew();
            if (aux != null)
            {
                ComboBoxPresets.Items.Add(aux);
            }
        }

        private void ButtonEditPreset_Click(object sender, RoutedEventArgs e)
        {
            // Open WindowPresets as a dialog for edit the current preset
            if (ComboBoxPresets.SelectedItem != null)
            {
                WindowPresets wp = new WindowPresets();
                wp.Owner = this;
                Preset aux = (Preset)(ComboBoxPresets.SelectedItem);
                // The edited copy comes back as a separate object and is added at the end of the
                // list rather than in the old item's place.
                Preset aux2 = wp.showEdit(aux);
                if (aux2 != null)
                {
                    ComboBoxPresets.Items.Add(aux2);
                    // The old item is removed only when the name is unchanged. Renaming "HQ" to
                    // "HQ2" therefore leaves both HQ and HQ2 in the list.
                    if (aux2.PresetName.Equals(aux.PresetName))
                    {
                        ComboBoxPresets.Items.Remove(aux);
                    }
                }
            }
            else
            {
                // Play the storyboard anim3 defined in Resources of Window
                Storyboard sb = this.Resources["anim3"] as Storyboard;
                // anim3 is the cue for "no preset selected", and edit, delete, start and preview
                // all play it.
                sb.Begin();
            }
        }

        private void ButtonDeletePreset_Click(object sender, RoutedEventArgs e)
        {
            // Delete the curretn preset
            if (ComboBoxPresets.SelectedItem != null)
            {
                // This changes only the combo box; the file reflects it once Window_Closed
                // rewrites it.
                ComboBoxPresets.Items.Remove(ComboBoxPresets.SelectedItem);
            }
            else
            {
                // Play the storyboard anim3 defined in Resources of Window
                Storyboard sb = this.Resources["anim3"] as Storyboard;
                sb.Begin();
            }
        }

        private void ButtonStart_Click(object sender, RoutedEventArgs e)
        {
            // The checks run in the order input, output, preset, and only the first missing one
            // plays its storyboard: anim1 for input, anim2 for output, anim3 for preset.
            if (TextBoxInput.Text.Length == 0)
            {
                // Play the storyboard anim1 defined in Resources of Window
                Storyboard sb = this.Resources["anim1"] as Storyboard;
                sb.Begin();
            }
            else if (TextBoxOutput.Text.Length == 0)
            {
                // Play the storyboard anim2 defined in Resources of Window
                Storyboard sb = this.Resources["anim2"] as Storyboard;
                sb.Begin();
            }
            else if (ComboBoxPresets.SelectedItem == null)
            {
                // Play the storyboard anim3 defined in Resources of Window
                Storyboard sb = this.Resources["anim3"] as Storyboard;
                sb.Begin();
            }
            else
            {
                try
                {
                    // Start ffmpeg with the parameter passed
                    Process pr = new Process();
                    // Only the bare name is given, so ffmpeg.exe must be found through the working
                    // directory or PATH. Start does not wait, so the conversion runs on its own
                    // and its exit code is never checked.
                    pr.StartInfo.FileName = "ffmpeg.exe";
                    // Builds -i "input" followed by the preset options and "output+ext". For
                    // example, input C:\a.mp4, preset "-vcodec mpeg4" with ext ".avi", and output
                    // C:\b give -i "C:\a.mp4" -vcodec mpeg4 "C:\b.avi". The preset text is
                    // inserted as is.
                    pr.StartInfo.Arguments = "-i \"" + TextBoxInput.Text + "\" "
                                           + ((Preset)(ComboBoxPresets.SelectedItem)).CommandLine
                                           + " \"" + TextBoxOutput.Text + ((Preset)(ComboBoxPresets.SelectedItem)).FileExt + "\"";
                    pr.Start();
                }
                catch (Exception ex)
                {
                    // Only failures to launch, such as ffmpeg.exe not being found, reach this
                    // message; errors inside ffmpeg are not seen here.
                    MessageBox.Show(ex.Message, "Error!", MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
        }

        private void ButtonPreview_Click(object sender, RoutedEventArgs e)
        {
            // Preview writes no file, so only the input and the preset are checked, not the output
            // path.
            if (TextBoxInput.Text.Length == 0)
            {
                // Play the storyboard anim1 defined in Resources of the Window
                Storyboard sb = this.Resources["anim1"] as Storyboard;
                sb.Begin();
            }
            else if (ComboBoxPresets.SelectedItem == null)
            {
                // Play the storyboard anim3 defined in Resources of Window
                Storyboard sb = this.Resources["anim3"] as Storyboard;
                sb.Begin();
            }
            else
            {
                try
                {
                    // Start ffmpeg and ffplay connected with a pipe
                    Process pr = new Process();
                    // cmd /C is needed because the pipe between the two programs requires a shell.
                    // ffmpeg writes AVI to standard output (the "-" target), and ffplay reads it
                    // from standard input.
                    pr.StartInfo.FileName = "cmd";
                    // For example, input C:\a.mp4 with preset "-vcodec mpeg4" gives /C ffmpeg.exe
                    // -i "C:\a.mp4" -vcodec mpeg4 -f avi - | ffplay.exe -. The preset's FileExt is
                    // not used here.
                    pr.StartInfo.Arguments = "/C ffmpeg.exe -i \"" + TextBoxInput.Text + "\" "
                                           + ((Preset)(ComboBoxPresets.SelectedItem)).CommandLine
                                           + " -f avi - | ffplay.exe -";
                    pr.Start();
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message, "Error!", MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
        }
    }
}
