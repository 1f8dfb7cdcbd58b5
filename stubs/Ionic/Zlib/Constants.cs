namespace Ionic.Zlib
{
    /// <summary>
    /// A enum to specify the compression level.
    /// </summary>
    public enum CompressionLevel
    {
        /// <summary>
        /// None means that the data will be simply stored, with no change at all.
        /// </summary>
        NONE   = 0,
        /// <summary> Same as None. </summary>
        LEVEL0_NONE = 0,
        /// <summary> The fastet compression. </summary>
        BEST_SPEED = 1,
        /// <summary> A synonym for BEST_SPEED </summary>
        LEVEL1_BEST_SPEED = 1,
        /// <summary>
        /// Levels 2 to 8 trade speed against size between BEST_SPEED and BEST_COMPRESSION; the
        /// aliases share values, so either name gives the same level.
        /// </summary>
        LEVEL2 = 2,
        LEVEL3 = 3,
        LEVEL4 = 4,
        LEVEL5 = 5,
        /// <summary>
        /// The default compression level, as tuned by the ZLIB library implementors.
        /// </summary>
        DEFAULT     = 6,
        /// <summary>
        /// Same value as DEFAULT; both names give level 6.
        /// </summary>
        LEVEL6_DEFAULT = 6,
        LEVEL7 = 7,
        LEVEL8 = 8,
        /// <summary>A synonym for BEST_COMPRESSION</summary>
        BEST_COMPRESSION = 9,
        /// <summary>A synonym for BEST_COMPRESSION</summary>
        LEVEL9_BEST_COMPRESSION = 9,
    }


    /// <summary>
    /// A enum to specify the compression mode .  
    /// </summary>
    public enum CompressionMode
    {
        /// <summary>
        /// Used to specify that the stream should compress data into the output stream. 
        /// </summary>
        Compress,

        /// <summary>
        /// Used to specify that the stream should decompress data into the output stream.  
        /// </summary>
        Decompress
    }


    /// <summary>
    /// A enum to specify the compression strategy.
    /// </summary>
    public enum CompressionStrategy
    {
        /// <summary>
        /// The default strategy, appropriate for most compression.
        /// </summary>
        DEFAULT = 0,

        /// <summary>
        /// This strategy will only allow longer string repetitions.  It is useful mostly for image data.
        /// </summary>
        FILTERED = 1,

        /// <summary>
        /// This strategy prevents string matching; useful for uncompressible files.
        /// </summary>
        HUFFMAN_ONLY = 2,
    }


    /// <summary>
    /// Constants used by the ZLIB classes.
    /// </summary>
    public static class ZlibConstants
    {
        /// <summary>The maximum number of window bits for the Deflate algorithm.</summary>
        public const int WINDOW_BITS_MAX = 15;

        /// <summary>The default number of window bits for the Deflate algorithm.</summary>
        public const int WINDOW_BITS_DEFAULT = WINDOW_BITS_MAX;

        /// <summary>indicates everything is A-OK</summary>
        public const int Z_OK = 0;

        /// <summary>Indicates that the last operation reached the end of the stream.</summary>
        public const int Z_STREAM_END = 1;

        /// <summary>The operation ended in need of a dictionary.</summary>
        public const int Z_NEED_DICT = 2;

        /// <summary>There was an error with the stream - not enough data, not open and readable, etc.</summary>
        public const int Z_STREAM_ERROR = -2;

        /// <summary>There was an error with the data - not enough data, bad data, etc.</summary>
        public const int Z_DATA_ERROR = -3;

        /// <summary>There was an error with the working buffer.</summary>
        public const int Z_BUF_ERROR = -5;

        /// <summary>No flush at all.</summary>
        public const int Z_NO_FLUSH = 0;

        /// <summary>Partial flush.</summary>
        public const int Z_PARTIAL_FLUSH = 1;

        /// <summary>Sync flush.</summary>
        public const int Z_SYNC_FLUSH = 2;

        /// <summary>Full flush.</summary>
        public const int Z_FULL_FLUSH = 3;

        /// <summary>Finish.</summary>
        public const int Z_FINISH = 4;
    }
}
