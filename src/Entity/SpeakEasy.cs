using System;

namespace PriviZo.Functions.Record.Entity
{
    /// <summary>
    /// A SpeakEasy recording: a row of a SpeakEasy database's recordings table.
    /// </summary>
    public class SpeakEasy
    {
        /// <summary>
        /// Where the SpeakEasy app that holds the recording was installed from.
        /// </summary>
        public enum InstallType
        {
            PXL,
            IPA
        }

        public int Pk { get; set; }
        public string Title { get; set; }
        public string AudioFileName { get; set; }
        public string Size { get; set; }
        public string Category { get; set; }
        public string Comments { get; set; }
        public double Length { get; set; }
        public int PlayCount { get; set; }
        public DateTime CreateDate { get; set; }
        public int Location { get; set; }
        public byte[] Image { get; set; }
        /// <summary>
        /// The phone path of the audio file.
        /// </summary>
        public string Path { get; set; }
        public InstallType CurrentInstallType { get; set; }
    }
}
