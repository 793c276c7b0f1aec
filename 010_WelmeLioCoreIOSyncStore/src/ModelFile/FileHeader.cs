namespace WelmeLio.Core.IO.SyncStore.ModelFile
{
    /// <summary>
    /// Header structure defining a file in the storage system.
    /// Binary serialiser is used for single read/write operations.
    /// </summary>
    public class FileHeader
	{
		/// <summary>
		/// Version of Contract Specification.
		/// </summary>
		public uint FileVersion { get; set; }

        /// <summary>
        /// Flags for special purpose
        /// </summary>
        public ulong FileFlags { get; set; }

        /// <summary>
        /// The maximum version that data files help.
        /// This is used to help pull data files for syncronisation.
        /// </summary>
        public ulong RecordVersion { get; set; }
        
        /// <summary>
        /// Production count of records in data file.
        /// </summary>
        public ulong RecordCount { get; set; }

        /// <summary>
        /// Name of associated data file
        /// </summary>
        public string DataFileName { get; set; }
   }
}
