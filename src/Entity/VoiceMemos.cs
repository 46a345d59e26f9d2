using System;
using System.Globalization;

namespace PriviZo.Functions.Record.Entity
{
    /// <summary>
    /// A voice memo: a row of the phone's ZRECORDING table.
    /// </summary>
    public class VoiceMemos
    {
        public int Pk { get; set; }
        public int LabelPreset { get; set; }
        public string LabelPresetText { get; set; }
        public double Duration { get; set; }
        /// <summary>
        /// The phone path of the audio file.
        /// </summary>
        public string Path { get; set; }
        public string CustomLabel { get; set; }
        public string FileSize { get; set; }

        /// <summary>
        /// The file name in Path, e.g. "20261214 093000.m4a".
        /// </summary>
        public string FileName
        {
            get { return System.IO.Path.GetFileName(this.Path); }
        }

        /// <summary>
        /// The time the phone named the file after, as yyyyMMdd HHmmss.
        /// </summary>
        public DateTime CreateDate
        {
            get
            {
                DateTime date;
                DateTime.TryParseExact(System.IO.Path.GetFileNameWithoutExtension(this.Path), "yyyyMMdd HHmmss", CultureInfo.InvariantCulture, DateTimeStyles.None, out date);
                return date;
            }
        }

        /// <summary>
        /// The custom label where one is set, else the preset's text.
        /// </summary>
        public string GetLabelText()
        {
            return string.IsNullOrEmpty(this.CustomLabel) ? this.LabelPresetText ?? string.Empty : this.CustomLabel;
        }
    }
}
