using System;

namespace FFMpegI
{
    /// <summary>
    /// Marked serializable, but the presets file is written field by field in MainWindow, not
    /// through a serializer.
    /// </summary>
    [Serializable()]
    public class Preset
    {
        public string PresetName { get; set; }
        public string CommandLine { get; set; }
        public string FileExt { get; set; }

        // Override ToString() for get the value for diplay in the ComboBox
        public override string ToString()
        {
            return PresetName;
        }
    }
}
